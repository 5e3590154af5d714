/*
 * Drives one specials entry: its name, sprite, cost and owned marker, its selection highlight, and
 * the Buy click that opens the shared purchase window. UpdateItem fills the UI from a SpecialsItem
 * and SelectItem moves the store's single highlight to this entry. AwardItems records ownership in
 * PlayerPrefs, spends Time Gems and refreshes the store currency.
 */
using UnityEngine;

/// <summary>
/// Handles single store item UI
/// </summary>
public class SpecialsStoreItem : MonoBehaviour {

    IAPManager m_IAP;

    public UILabel nameLabel;
    public UISprite specialsSprite;
    public UILabel costLabel;
    public UISprite selectBG;
    public UISprite cTypeSprite;
    public SpecialsStore specialsPanel;
    public GameObject ownedGO;

    //Internal Stuff
    SpecialsStore.SpecialsItem itemInfo;
    MainStorePurchaseWindow purchasePanel;

    string awardString;

    void HandleClick(string name) {
        switch (name) {
            case "Buy":
                // Passes this object so the window can message it back; the currency argument is
                // fixed to timeGem.
                purchasePanel.UpdateWindow(nameLabel.text, specialsSprite.spriteName, costLabel.text, gameObject, "timeGem");
                break;
            case "Select":
                SelectItem();
                break;
            default:
                break;
        }
    }
	

    void Start() {
        // Found by name in Start, so a MainStorePurchaseWindow object has to exist by then.
        purchasePanel = GameObject.Find("MainStorePurchaseWindow").GetComponent<MainStorePurchaseWindow>();

    }

    void Update() {

    }

    /// <summary>
    /// Magnet is recorded under its own name and Remove Ads under BoughtNoAds, which is why
    /// UpdateItem checks both keys. Magnet spends the parsed cost label; Remove Ads spends a fixed
    /// 200.
    /// </summary>
    void AwardItems() { // no inventory for items so its set via player prefs
        
        switch (nameLabel.text) {
            case "Magnet":
                PlayerPrefs.SetInt("Magnet",1);
                PlayerPrefs.Save();
                ItemManager.Instance.SpendTimeGem(System.Convert.ToInt32(costLabel.text));
                GameObject.Find("StorePanel").SendMessage("UpdateCurrency");
                break;
            case "Remove Magnet":
                PlayerPrefs.DeleteKey("Magnet");
                break;
            case "Remove Ads":
                Debug.Log("Bought remove ads");
                ItemManager.Instance.SpendTimeGem(200);
                PlayerPrefs.SetInt("BoughtNoAds", 1);
                PlayerPrefs.Save();
                GameObject.Find("StorePanel").SendMessage("UpdateCurrency");
                break;
            default:
                break;
        }

        // Redraws with the stored item so the owned marker appears right after the award.
        UpdateItem(itemInfo);
        
    }

    public void SelectItem() {
        // A name with no underscore makes the [1] index throw IndexOutOfRangeException.
        specialsPanel.UpdateAbility(gameObject.name.Split('_')[1]);

        // Keeps a single highlight: the previous one is hidden before this entry's becomes
        // currentSelected.
        if (specialsPanel.currentSelected != null) {
			specialsPanel.currentSelected.gameObject.SetActive(false);
		}
		
		this.selectBG.gameObject.SetActive(true);
		specialsPanel.currentSelected = selectBG;
    }

    public void UpdateItem(SpecialsStore.SpecialsItem item) {
        itemInfo = item;
        // An owned item shows ownedGO and hides the group that holds the cost label.
        if (PlayerPrefs.HasKey(item.itemName)) {
            ownedGO.SetActive(true);
            costLabel.transform.parent.gameObject.SetActive(false);
        }else if (item.itemName == "Remove Ads" && PlayerPrefs.HasKey("BoughtNoAds")) {
            ownedGO.SetActive(true);
            costLabel.transform.parent.gameObject.SetActive(false);
        }
        else {
            ownedGO.SetActive(false);
        }
        specialsSprite.spriteName = item.spriteName;
        specialsSprite.MakePixelPerfect();
        costLabel.text = item.cost;
        nameLabel.text = item.itemName;
    }
}
