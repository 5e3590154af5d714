/*
 * Runs a store panel for head items worn by two character slots, using an item list loaded from
 * ItemManager on Start. On Start, items saved under the "Customizable 0" and "Customizable 1"
 * preference keys are re-equipped. Shared state ties the methods together: customItems is the
 * ordered list, equippedIndex maps each slot to a position in it, itemIterator marks the first
 * item on the current page, and updateItems requests a redraw on the next frame. Purchases spend
 * gold or time gems, log analytics events and tell SquadPanel to refresh currency. Equipping moves
 * helmet objects under a character's HeadSlot transform.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CustomizePanelManager : SquadPanelManager
{
	/// <summary>
	/// Positions in this list are what equippedIndex and the store items refer to, so any
	/// reordering must be followed by renumbering equippedIndex, as ShiftOrder does.
	/// </summary>
	public List<CustomizeItem> customItems = new List<CustomizeItem>();
	
	void Start()
	{
		// This must run before PopulatePreviousGear, which matches saved IDs against this list.
		customItems = ItemManager.Instance.GetCustomItems();
		
		PopulatePreviousGear();
	}
	
	void Update()
	{
		// Redraws happen at most once per frame; SetUpdateItems or ShiftOrder set the flag, and it
		// is cleared after the refresh.
		if(updateItems)
		{
			UpdateStoreItems();
			updateItems = false;
		}	
	}
	
	#region Main Methods
	
	void Awake()
	{
		base.Awake();
	}
	
	/// <summary>
	/// Compares each item's itemID with the saved string for each slot; a missing key leaves that
	/// slot's string empty. The loop counter i is the item's position in customItems, which
	/// EquipItem expects. GameObjects named "NinjaSlot_0" and "NinjaSlot_1" must exist when a match
	/// is found.
	/// </summary>
	void PopulatePreviousGear()
	{
		Debug.Log("Equipping default custom. " + PlayerPrefs.HasKey("Customizable 0") + " | " + PlayerPrefs.HasKey("Customizable 1"));
		string string0 = string.Empty;
		string string1 = string.Empty;
		
		if(PlayerPrefs.HasKey("Customizable 0"))
			string0 = PlayerPrefs.GetString("Customizable 0");
		if(PlayerPrefs.HasKey("Customizable 1"))
			string1 = PlayerPrefs.GetString("Customizable 1");
		
		int i = 0;
		
		foreach(CustomizeItem item in customItems)
		{
			if(item.itemID == string0)
			{
				EquipItem(i, GameObject.Find("NinjaSlot_0").transform);
			}
			if(item.itemID == string1)
			{
				EquipItem(i, GameObject.Find("NinjaSlot_1").transform);
			}		
			i++;
		}
	}
	
	#endregion
	
	#region Helper Methods
	
	/// <summary>
	/// Performs a linear search on itemName. For names [A, B, C], "C" returns 2, and a name that is
	/// not in the list returns -1.
	/// </summary>
	protected int GetIndexByName(string name)
	{
		int countIndex = 0;
		foreach(CustomizeItem item in customItems)
		{
			if(item.itemName == name)
			{
				return countIndex;
			}
			
			countIndex++;
		}
		
		return -1;
	}
	
	public void SetUpdateItems(bool status)
	{
		this.updateItems = status;
	}
	
	/// <summary>
	/// The price is taken from the item rather than from the arguments. SendMessage needs a
	/// GameObject named "SquadPanel" in the scene.
	/// </summary>
	public void PurchaseItem(int index, int cost, bool isPremium)
	{
		customItems[index].isOwned = true;
		UpdateStoreItems();
		
		if(isPremium)
		{
			ItemManager.Instance.SpendTimeGem(customItems[index].price);
			GA.API.Design.NewEvent("Purchase: " + customItems[index].prefabName + ": Initial");
			FlurryBinding.logEvent("Purchase: " + customItems[index].prefabName + ": Initial", false);
		}
		else
		{
			ItemManager.Instance.SpendGold(customItems[index].price);
			GA.API.Design.NewEvent("Purchase: " + customItems[index].prefabName + ": Initial");
			FlurryBinding.logEvent("Purchase: " + customItems[index].prefabName + ": Initial", false);
		}		
		
		GameObject SquadPanel = GameObject.Find("SquadPanel");
		SquadPanel.SendMessage("UpdateCurrency");
		Debug.Log("Setting string for " + customItems[index].itemName);
	}	
	
	/// <summary>
	/// Acts on the inherited purchasingIndex. An owned item has its level raised and saved, and an
	/// unowned item becomes owned at level 1. The event text reports curLevel+1 read after saving,
	/// and the Flurry event is sent only when that value is 2.
	/// </summary>
	public void PurchaseUpgrade(bool isPremium)
	{
		if(customItems[purchasingIndex].isOwned)
		{
			customItems[purchasingIndex].curLevel++;			
			ItemManager.Instance.SaveItemLevel(customItems[purchasingIndex], customItems[purchasingIndex].curLevel++);
		}
		else
		{
			customItems[purchasingIndex].isOwned = true;
			ItemManager.Instance.SaveItemLevel(customItems[purchasingIndex], 1);
		}
		UpdateStoreItems();
		
		if(isPremium)
		{
			ItemManager.Instance.SpendTimeGem(customItems[purchasingIndex].price);
			GA.API.Design.NewEvent("Purchase: " + customItems[purchasingIndex].prefabName + ": Upgrade: " + (customItems[purchasingIndex].curLevel+1));
			if(customItems[purchasingIndex].curLevel + 1 == 2)
				FlurryBinding.logEvent("Purchase: " + customItems[purchasingIndex].prefabName + ": Upgrade: " + (customItems[purchasingIndex].curLevel+1), false);
		}
		else
		{
			ItemManager.Instance.SpendGold(customItems[purchasingIndex].price);
			GA.API.Design.NewEvent("Purchase: " + customItems[purchasingIndex].prefabName + ": Upgrade: " + (customItems[purchasingIndex].curLevel+1));
			if(customItems[purchasingIndex].curLevel + 1 == 2)
				FlurryBinding.logEvent("Purchase: " + customItems[purchasingIndex].prefabName + ": Upgrade: " + (customItems[purchasingIndex].curLevel+1), false);
		}			
		
		GameObject SquadPanel = GameObject.Find("SquadPanel");
		SquadPanel.SendMessage("UpdateCurrency");
	}
	
	/// <summary>
	/// Returns true when the current mission is at or past the item's "sector-mission" unlock. For
	/// unlock "2-3", mission "Level 2-4" gives sector 2 == 2 and 4 &gt;= 3, so it returns true,
	/// while "Level 1-9" returns false. The mission name needs a second space-separated word, and
	/// both parts must parse as Int16, otherwise Convert throws.
	/// </summary>
	public bool CheckLock(int index)
	{
		string mission = string.Empty;
	
		if(missionCon != null)
		{
			mission = missionCon.levelToLoad;
		}
		// Battle and time raid modes check against the next mission instead of levelToLoad.
		if(missionCon != null && (missionCon.m_bBattleMode || missionCon.m_bTimeRaid))
		{
			mission = missionCon.GetNextMission();
		}
		
		if(mission == string.Empty)
			mission = "Level 1-1";
		
		string[] unlocks = customItems[index].unlock.Split('-');
		
		int unlockSector = System.Convert.ToInt16(unlocks[0]);
		int unlockMission = System.Convert.ToInt16(unlocks[1]);
		
		string[] splitString = mission.Split(' ')[1].Split('-');
		
		int sector = System.Convert.ToInt16(splitString[0]);
		int curMission = System.Convert.ToInt16(splitString[1]);
		
		if(sector > unlockSector)
		{
			return true;
		}
		
		if(sector == unlockSector && curMission >= unlockMission)
		{
			return true;
		}
		
		return false;
	}
	
	#endregion
	
	#region Panel Handlers
	
	/// <summary>
	/// Paging is ignored during the tutorial's shotgun steps. ShiftOrder runs first so equipped
	/// items stay at the front before the page moves.
	/// </summary>
	protected void HandleClick(string name)
	{
		GameObject tutorialManagerInst = GameObject.FindGameObjectWithTag("Tutorial");
		if(tutorialManagerInst != null)
		{
			TutorialManager tutManager = tutorialManagerInst.GetComponent<TutorialManager>();

			if(tutManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun ||
			   tutManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun ||
			   tutManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun)
			{
				return;
			}
		}
		switch(name)
		{
		case "Back":
			ShiftOrder();
			if(itemIterator > 0)
			{
				itemIterator -= storeItems.Length;
				UpdateStoreItems();
			}
			break;
		case "Next":
			ShiftOrder();
			// With 4 store items and 10 custom items, an iterator of 4 gives 8 > 9, which is
			// false, so paging advances to 8. At 8 the test gives 12 > 9, so paging stops.
			if(itemIterator + storeItems.Length > customItems.Count - 1)
				break;
			itemIterator += storeItems.Length;
			UpdateStoreItems();
			break;
		}
	}

	/// <summary>
	/// Marks the first item whose prefabName matches and records its position for the slot. If
	/// nothing matches, no state changes.
	/// </summary>
	public void SetItemEquipped(string itemName, int slotIndex)
	{
		int itemIndex = 0;
		foreach(CustomizeItem item in customItems)
		{
			if(item.prefabName == itemName)
			{
				item.isEquipped = true;
				equippedIndex[slotIndex] = itemIndex;
				break;									
			}	

			itemIndex++;
		}		
	}
	
	public int[] GetEquippedItems()
	{
		// Collects up to four positions of equipped items in list order, and unfilled entries stay
		// -1.
		int[] equippedIndexer = new int[4]{-1,-1,-1,-1};
		int count = 0;
		for(int i=0; i < customItems.Count; i++)
		{
			if(customItems[i].isEquipped)
			{
				equippedIndexer[count] = i;
				count++;
				if(count >= equippedIndexer.Length)
				{
					break;
				}
			}
		}
		
		return equippedIndexer;
	}
	/// <summary>
	/// Returns the isEquipped flag of the first prefabName match, or true when no item matches.
	/// </summary>
	public bool isItemEquipped(string itemName)
	{
		foreach(CustomizeItem item in customItems)
		{
			if(item.prefabName == itemName)
			{
				return item.isEquipped;
			}	
		}		
		return true;
	}
	
	#endregion
		
	/// <summary>
	/// Shows one page, where storeItems[i] displays customItems[itemIterator+i] along with that
	/// absolute position. With 3 items left and 4 store items, the last store item is hidden.
	/// </summary>
	public void UpdateStoreItems()
	{
		for(int i = 0; i < storeItems.Length; i++)
		{
			if(itemIterator+i < customItems.Count)
			{
				storeItems[i].gameObject.SetActive(true);								
				storeItems[i].UpdateItem(customItems[itemIterator+i], itemIterator+i);												
			} else 
			{
				storeItems[i].gameObject.SetActive(false);
			}
		}
		
	}
	
	#region Protected Methods
	
	protected virtual void ShiftOrder()
	{
		// Moves equipped items to the front in slot order and sorts the rest. For example,
		// equippedIndex {5,-1,2} places items 5 and 2 at positions 0 and 1, and the slots become
		// {0,-1,1}.
		List<CustomizeItem> equippedItems = new List<CustomizeItem>();
		
		for(int i = 0; i < equippedIndex.Length; i++)
		{
			if(equippedIndex[i] >= 0)
			{
				equippedItems.Add(customItems[equippedIndex[i]]);
			}
		}
		
		foreach(CustomizeItem item in equippedItems)
		{
			for(int j = 0; j < customItems.Count; j++)
			{
				if(item.itemID == customItems[j].itemID)
				{
					// Removes list entries with the same itemID so the equipped item is not listed
					// twice after reinsertion.
					customItems.RemoveAt(j);
				}
			}
		}
		
		// Sorts by the itemID string, so IDs compare as text and "10" comes before "2".
		customItems = customItems.OrderBy(StoreItem => StoreItem.itemID).ToList();
		
		for(int j = equippedItems.Count-1; j >= 0; j--)
		{
			// Inserting at 0 from the last item back to the first keeps slot order at the front.
			customItems.Insert(0, equippedItems[j]);
		}
		
		// Because equipped items now sit at the front in slot order, occupied slots point at
		// consecutive indices from zero; empty slots stay -1.
		int packedIndex = 0;
		for(int k = 0; k < equippedIndex.Length; k++)
		{
			if(equippedIndex[k] != -1)
			{
				equippedIndex[k] = packedIndex++;
			}
			else
			{
				equippedIndex[k] = -1;
			}
		}
		
		SetUpdateItems(true);
		
		// Loop through the custom items to find the ones that are equipped.
		// Remove from storelist
		// Sort the remainder
		// Insert the ones that are equipped into the list.
		// Update equip list.
	}
	
	#endregion
	
	public void RemoveHelmet(Transform characterSlot)
	{
		// Reads the slot number from the text after '_' in the transform name, so "NinjaSlot_1"
		// gives 1. The slot must currently hold an item, because its index is used to read
		// customItems.
		int slot = System.Convert.ToInt32(characterSlot.name.Split('_')[1]);
		
		Transform[] characterTransform = characterSlot.GetComponentsInChildren<Transform>();
		
		foreach(Transform component in characterTransform)
		{
			if(component.tag == "HeadSlot" && component.childCount > 0)
			{
				foreach(Transform child in component)
				{
					Debug.Log(child.name + customItems[equippedIndex[slot]].prefabName);
					if(child.name == customItems[equippedIndex[slot]].prefabName)
					{
						// Parks the removed helmet under WeaponStorage with a reset pose instead
						// of destroying it.
						child.parent = GameObject.Find("WeaponStorage").transform;
						child.localPosition = Vector3.zero;
						child.rotation = Quaternion.identity;
					}
				}
			}
		}
		customItems[equippedIndex[slot]].isEquipped = false;
		equippedIndex[slot] = -1;
		UpdateStoreItems();
	}
	
	/// <summary>
	/// Any HeadSlot child whose name contains "Retro" is parked in WeaponStorage. The helmet then
	/// goes under the last HeadSlot found, rotated 90 degrees about z and placed at a fixed local
	/// offset. If no HeadSlot exists, weaponSlot stays null and the helmet becomes a root object.
	/// </summary>
	private void SwapHelmet(Transform characterSlot, GameObject helmet)
	{
		Transform weaponSlot = null;
		int slot = System.Convert.ToInt32(characterSlot.name.Split('_')[1]);
		Transform[] characterTransform = characterSlot.GetComponentsInChildren<Transform>();
		
		foreach(Transform component in characterTransform)
		{
			if(component.tag == "HeadSlot")
			{
				if(component.childCount > 0)
				{
					foreach(Transform child in component)
					{
						if(child.name.Contains("Retro"))
						{
							child.parent = GameObject.Find("WeaponStorage").transform;
							child.localPosition = Vector3.zero;
							child.rotation = Quaternion.identity;
						}	
					}
				}
				weaponSlot = component;
			}
		}
		
		helmet.transform.parent = weaponSlot;
		helmet.transform.rotation = Quaternion.identity;
		helmet.transform.localRotation = Quaternion.identity;
		helmet.transform.Rotate(new Vector3(0,0,1), 90);
		helmet.transform.localPosition = new Vector3(5.3f, 0.0f, 0.6f);
	}	
	
	/// <summary>
	/// Clears the previous item's flag before recording the new one, so each slot has at most one
	/// equipped item. Here index is a position in the current customItems order. The prefab is
	/// looked up by name together with the first store item's itemType.
	/// </summary>
	public override void EquipItem(int index, Transform characterSlot)
	{
		int slot = System.Convert.ToInt32(characterSlot.name.Split('_')[1]);
		
		if(equippedIndex[slot] >= 0)
		{
			customItems[equippedIndex[slot]].isEquipped = false;
		}
		
		equippedIndex[slot] = index;
		customItems[index].isEquipped = true;
	
		GameObject itemToEquip = GetItem(customItems[index].prefabName, storeItems[0].itemType);		
	
		SwapHelmet(characterSlot, itemToEquip);			
	
		UpdateStoreItems();
	}
}
