/*
 * One store slot: UpdateItem copies a BoostItem's sprite, cost and name into this slot's widgets,
 * and SelectItem reports the slot's index to the store and moves the store's single visible
 * selection background here.
 */
using UnityEngine;

public class BoostsStoreItem : MonoBehaviour {
	public UILabel nameLabel;
	public UISprite boostSprite;
	public UILabel costLabel;
	public UISprite selectBG;
	public BoostsStore boostPanel;
	
	
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void UpdateItem(BoostsStore.BoostItem item)
	{
		Debug.Log(item.spriteName);
		boostSprite.spriteName = item.spriteName;
		costLabel.text = item.cost;
		nameLabel.text = item.itemName;
	}
	
	public void SelectItem()
	{
		boostPanel.UpdateAbility(name.Split('_')[1]);
		if(boostPanel.currentSelected != null)
		{
			boostPanel.currentSelected.gameObject.SetActive(false);
		}
		selectBG.gameObject.SetActive(true);
		boostPanel.currentSelected = selectBG;
	}
		
}
