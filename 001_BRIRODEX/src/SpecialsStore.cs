/*
 * Builds a fixed list of two specials and fills the child SpecialsStoreItem handlers from it in
 * order. It also shows the description of whichever item is selected. Awake collects the handlers
 * and builds the list, and Start selects the first handler and fills all of them. Handlers call
 * UpdateAbility back with an index parsed from their object name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Specials store manager script.
/// </summary>
public class SpecialsStore : MonoBehaviour {

	/// <summary>
	/// cost stays a string and is parsed by the buyer; the constructor sets cType to timeGem for
	/// every item.
	/// </summary>
	public class SpecialsItem
	{
		public string itemName;
		public string spriteName;
		public string cost;
		public string specialInfo;
        public string cType;

		public SpecialsItem(string _itemName, string _spriteName, string _cost, string _specialInfo)
		{
			itemName = _itemName;
			spriteName = _spriteName;
			cost = _cost;
			specialInfo = _specialInfo;
            cType = "timeGem";
		}
	}

    public SpecialsStoreItem[] itemHandlers;
    public UILabel abilityLabel;
    public UISprite currentSelected;

    List<SpecialsItem> items = new List<SpecialsItem>();

    /// <summary>
    /// Back and Close act the same: hide the store, ask the parent to reopen main navigation and
    /// refresh its currency display.
    /// </summary>
    void HandleClick(string name) {
        switch (name) {
            case "Back":
                gameObject.SetActive(false);
                transform.parent.BroadcastMessage("OpenMainNav", SendMessageOptions.DontRequireReceiver);
                transform.parent.SendMessage("UpdateCurrency");
                break;
            case "Close":
                gameObject.SetActive(false);
                transform.parent.BroadcastMessage("OpenMainNav", SendMessageOptions.DontRequireReceiver);
                transform.parent.SendMessage("UpdateCurrency");
                break;
            default: //item clicked
                Debug.Log("AW YEAH BOI");
                break;
        }
    }

    void UpdateCurrency() {
        transform.parent.SendMessage("UpdateCurrency");
    }

    void Awake() {	//item id's for specials store

        itemHandlers = GetComponentsInChildren<SpecialsStoreItem>();
        itemHandlers.OrderBy(name => name);


        items.Add(new SpecialsItem("Magnet", "magnet", "200", "No more running to pick up rewards. Dark Matter and Gold will come to you!"));
        items.Add(new SpecialsItem("Remove Ads","removeAds","200","Remove Ads from Displaying"));
    }

    void Start() {
        // Start runs after Awake, so items exists before the first handler is selected;
        // itemHandlers must not be empty.
        itemHandlers[0].SelectItem();
        UpdateItems();
    }

    void Update() {

    }

    /// <summary>
    /// Pairs handlers with items by position and hides the extra handlers. With two items and three
    /// handlers, the third is deactivated.
    /// </summary>
    void UpdateItems() {
        int counter = 0;
        foreach (SpecialsStoreItem item in itemHandlers) {
			if (counter < items.Count)
            {
                item.UpdateItem(items[counter]);
                counter++;
            }else
            	item.gameObject.SetActive(false);

        }
    }

    public void UpdateAbility(string itemID) {

        // itemID is the text after the underscore in a handler's name, so a name ending in _1
        // shows the Remove Ads text. Non-numeric text throws FormatException, and an index past
        // the list throws.
        int selectedID = System.Convert.ToInt16(itemID);
        abilityLabel.text = items[selectedID].specialInfo;

    }
}
