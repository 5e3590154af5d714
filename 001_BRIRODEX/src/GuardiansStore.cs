/*
 * Runs a guardian store screen. On Start it takes the character list from ItemManager, gives one
 * CharacterItem to each child GuardiansStoreItem by position, and selects the first child.
 * Children call back into UpdateAbility and GetDefaultWeapon. They pass the numeric suffix of
 * their own object name, which is used as the index into the shared guardians list.
 */
using UnityEngine;
using System.Xml;
using System.Linq;
using System.Collections.Generic;



public class GuardiansStore : MonoBehaviour 
{
	
		
	public UILabel abilityLabel;
	public UISprite abilityIcon;
	
	/// <summary>
	/// Filled by UpdateItems. Any index a child passes must be below its count.
	/// </summary>
	List<CharacterItem> guardians = new List<CharacterItem>();
	public UISprite currentSelected;
	
	public UIDraggablePanel panel;

	
	public GuardiansStoreItem[] itemHandlers;
	
	XmlNodeList charactersList;
	XmlNodeList weaponsList;
	
	bool loadedWeapons = false;

	public GuardiansStore ()
	{
	}

	/// <summary>
	/// Returns the name of the weapon whose prefabName equals the defaultWeapon of guardian
	/// index, or an empty string when no weapon matches.
	/// </summary>
	public string GetDefaultWeapon(int index)
	{
		// When the flag is unset, the weapons XML is read from Resources at itemXML/weapons and
		// its item elements are cached in weaponsList.
		if(!loadedWeapons)
		{
			XmlDocument weapons = new XmlDocument();
			TextAsset textAsset = (TextAsset)Resources.Load("itemXML/weapons", typeof(TextAsset));
			weapons.LoadXml(textAsset.text);
			weaponsList = weapons.GetElementsByTagName("item");
		}
			
		foreach(XmlNode weapon in weaponsList)
		{
			// Compares each item's prefabName child with the guardian's defaultWeapon and returns
			// the name text of the first match.
			if(weapon.SelectSingleNode("prefabName").InnerText == guardians[index].defaultWeapon)
			{
				return weapon.SelectSingleNode("name").InnerText;
			
			}
		}
			
			
		return string.Empty;
	}
	
	// Use this for initialization
	void Awake () 
	{
		// Collects every GuardiansStoreItem under this object, in hierarchy order.
		itemHandlers = gameObject.GetComponentsInChildren<GuardiansStoreItem>();
		itemHandlers.OrderBy(name=> name);
		
	}
	
	void Start () 
	{
		UpdateItems();
		
		// Needs at least one child handler. Selecting it fills the ability panel for guardian 0.
		itemHandlers[0].SelectItem();
		

	}
	
	
	
	
	// Update is called once per frame
	void Update () 
	{

	
	}
	
	
	#region Callable Methods

	

		
	/// <summary>
	/// Close and Back behave the same: both hide the store and ask the parent hierarchy to reopen
	/// the main navigation.
	/// </summary>
	private void HandleClick(string name)
	{
		switch(name)
		{
		
		
			case "Close":
				
				gameObject.SetActive(false);
				transform.parent.BroadcastMessage("OpenMainNav",SendMessageOptions.DontRequireReceiver);
				break;
			case "Back":
				
				gameObject.SetActive(false);
				transform.parent.BroadcastMessage("OpenMainNav",SendMessageOptions.DontRequireReceiver);
				
				break;
			default:
				
				break;
		}
			
		
	}

	
	public void UpdateItems()
	{

		guardians = ItemManager.Instance.GetCharacters();
		
		int count = 0;
		foreach(GuardiansStoreItem item in itemHandlers)
		{
			// Handler i gets guardian i, so the list must have at least as many entries as there
			// are handlers, or the indexer throws.
			item.UpdateItem(guardians[count]);
			
			count++;
		}
		panel.ResetPosition();
	}
	
	
	public void UpdateAbility(string itemIndex)
	{
		// The argument is the suffix after the underscore in an item's object name; for example,
		// "Item_2" gives 2. Non-numeric text throws.
		int convertedIndex = System.Convert.ToInt16(itemIndex);
		
		// Resolves the ability by the guardian's abilityName to an ID, then looks up the
		// AbilityItem by that ID.
		AbilityItem ability = ItemManager.Instance.GetAbilityByID(ItemManager.Instance.GetAbilityIDByName(guardians[(convertedIndex)].abilityName));
		abilityIcon.spriteName =  ability.spriteName + "_store";
		abilityLabel.text = 	guardians[(convertedIndex)].characterInfo;
	}
		
	
	#endregion
}
