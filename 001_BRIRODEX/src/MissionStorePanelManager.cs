using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

///CLASS DESCRIPTION
///This is a container for the mission store items.
///When the mission store panel is filled out with items, this is used
///To lay them out one page at a time.
///IMPORTANT: Make sure the information wants to be filled
///Before the store is shown or else nothing will happen

public class MissionStorePanelManager : MonoBehaviour {

	public MissionStoreItem[] storeSlots;
	int itemIterator; //Iterating over storeSlots
	private List<MissionItem> catalog;

	public GameObject nextBtn;
	public GameObject backBtn;
	
    
    void HandleClick(string name) {
		switch(name) {
			case "PrevList":
				// itemIterator moves in whole pages, starting at 0 from SetCatalog, so it stays a
				// multiple of storeSlots.Length and never goes below 0.
				if (itemIterator != 0) {
					itemIterator -= storeSlots.Length;
					nextBtn.SetActive(true);
					UpdateStoreItems();
				}

				break;
			case "NextList":
				// A next page opens only if it holds at least one item. With 4 slots and 10 items,
				// pages start at 0, 4 and 8; at 8, 12 < 10 fails.
				if (itemIterator + storeSlots.Length < catalog.Count) {
					itemIterator += storeSlots.Length;
					backBtn.SetActive(true);
					UpdateStoreItems();
				}

				break;
			default:
				break;
		}

    }

	///<summary>
	///Updates the current list of store items
	///So just call necessary functions before this one
	///</summary>
	public void UpdateStoreItems() {
		UIDraggablePanel pnl = GetComponentInChildren<UIDraggablePanel>();


		//Update/Initialize the list of items to grab
		for (int i = 0; i < storeSlots.Length; i++) {
			// Every slot is hidden first so slots past the end of a short last page stay hidden.
			// At offset 8 with 10 items, only 2 show.
			storeSlots[i].gameObject.SetActive(false);
		
			if (itemIterator + i < catalog.Count) {
				storeSlots[i].gameObject.SetActive(true);
				PopulateStoreItem(catalog[itemIterator + i], storeSlots[i]);
			}
		}
	}


	private void PopulateStoreItem(MissionItem itemInfo, MissionStoreItem item) {
		item.m_Item = itemInfo;
		item.UpdateItem();
	}

	public List<MissionItem> GetItems() {
		return catalog;
	}

	/// <summary>
	/// Setter function for initial catalog
	/// </summary>
	public void SetCatalog(List<MissionItem> itemList) {
		// A new catalog goes back to the first page, since the old offset may lie past its end.
		itemIterator = 0;
		catalog = itemList;
		Debug.Log(name + " Catalog: " + catalog.Count);
		UpdateStoreItems();
	}

	void Update() {
	}
}
