/*
 * Runs a boosts store panel: Awake builds seven fixed BoostItem entries, Start hands entry i to
 * the i-th BoostsStoreItem child, and a selected child calls UpdateAbility to show its entry's
 * boostInfo. Back and Close both hide the panel, broadcast OpenMainNav through the parent's
 * hierarchy and ask the parent to refresh its currency.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BoostsStore : MonoBehaviour {
	public BoostsStoreItem[] itemHandlers;
	public UILabel abilityLabel;
	public UISprite currentSelected;
	
	
	private List<BoostItem> items = new List<BoostsStore.BoostItem>();
	
	void HandleClick(string name)
	{
		switch(name)
		{
		case "Back":
			{
				gameObject.SetActive(false);
				transform.parent.BroadcastMessage("OpenMainNav", SendMessageOptions.DontRequireReceiver);
				transform.parent.SendMessage("UpdateCurrency");
			}
			break;
		case "Close":
			{
				gameObject.SetActive(false);
				transform.parent.BroadcastMessage("OpenMainNav", SendMessageOptions.DontRequireReceiver);
				transform.parent.SendMessage("UpdateCurrency");
				
			}
			break;
		default:
			Debug.Log("AW YEAH BOI");
			break;
		}
	}
	
	void UpdateCurrency()
	{
		transform.parent.SendMessage("UpdateCurrency");
	}
	
	void Awake()
	{
		itemHandlers = GetComponentsInChildren<BoostsStoreItem>();
		itemHandlers.OrderBy(name=>name);
		
		// List order is the index that UpdateItems and UpdateAbility use: 0 is Health Pack and 6
		// is Magnet.
		items.Add(new BoostItem("Health Pack", "healthPack","100","money"));
		items.Add(new BoostItem("Invincibility", "armor","100","money"));
		items.Add(new BoostItem("2x Armor", "armor","100","money"));
		items.Add(new BoostItem("2x Coins", "doubleCoin","100","money"));
		items.Add(new BoostItem("Speed", "speed","100","money"));
		items.Add(new BoostItem("Marksmen", "accuracy","100","money"));
		items.Add(new BoostItem("Magnet", "magnet","100","money"));
	}
		
	
	void Start () {
		UpdateItems();
	}
	
	void Update()
	{
	}
	
	void UpdateItems()
	{
		// Handler i shows items[i], so the child handlers must not outnumber the seven entries.
		int i = 0;
		foreach(BoostsStoreItem handler in itemHandlers)
		{
			handler.UpdateItem(items[i]);
			i+=1;
		}
	}
	
	public void UpdateAbility(string itemID)
	{
		int i = 0;
		// For a slot named "Item_3", SelectItem passes "3", and the label shows the boostInfo of
		// "2x Coins".
		i = System.Convert.ToInt16(itemID);			
		abilityLabel.text = items[i].boostInfo;
	}
	
	public class BoostItem
	{
		public string itemName;
		public string spriteName;
		public string cost;
		public string boostInfo;
		
		public BoostItem(string _itemName, string _spriteName, string _cost, string _boostInfo)
		{
			itemName = _itemName;
			spriteName = _spriteName;
			cost = _cost;
			boostInfo = _boostInfo;
		}
	}
}
