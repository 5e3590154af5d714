using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Character list of the squad store: ownership, chapter unlocks, paging, purchases and
/// upgrades, and the character standing in each squad slot (with a weapon from the weapons
/// panel). On opening, the leader takes slot 0 and the saved companions the other open slots.
/// </summary>
public class CharacterPanelManager : SquadPanelManager
{
	public List<CharacterItem> characters = new List<CharacterItem>();

	protected new void Awake()
	{
		base.Awake();
		RefreshItems();
	}

	void Start()
	{
		for(int slot = 0; slot < missionCon.squadSize && slot < equippedIndex.Length; slot++)
		{
			GameObject slotObj = GameObject.Find("CharacterSlot_" + slot);
			if(slotObj == null)
				continue;
			int index = slot == 0 ? 0 : -1;
			if(slot > 0 && PlayerPrefs.HasKey("Companion " + slot))
				index = GetIndexByID(PlayerPrefs.GetString("Companion " + slot));
			if(index >= 0 && index < characters.Count && characters[index].isOwned && !characters[index].isEquipped)
				EquipItem(index, slotObj.transform);
		}
	}

	void Update()
	{
		// Refresh is deferred to the next frame; ShiftOrder sets this flag.
		if(updateItems)
		{
			UpdateStoreItems();
			updateItems = false;
		}
	}

	private void RefreshItems()
	{
		characters = ItemManager.Instance.GetCharacters();
		foreach(CharacterItem character in characters)
			character.isEquipped = false;
	}

	public void SetUpdateItems(bool status)
	{
		updateItems = status;
	}

	/// <summary>
	/// Returns -1 when no name matches.
	/// </summary>
	public int GetIndexByName(string name)
	{
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].itemName == name)
				return i;
		}
		return -1;
	}

	private int GetIndexByID(string itemID)
	{
		for(int i = 0; i < characters.Count; i++)
		{
			if(characters[i].itemID == itemID)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Unlock codes are "chapter-mission", as for weapons: the character is available once the
	/// chosen level or the furthest progress is past it. Only Retro and Blackbeard
	/// come owned; the others are then bought.
	/// </summary>
	public bool CheckLock(int index)
	{
		string levelOver = missionCon.levelToLoad;
		if(missionCon.m_bBattleMode || missionCon.m_bTimeRaid)
			levelOver = missionCon.GetNextMission();
		if(string.IsNullOrEmpty(levelOver))
			levelOver = "Level 1-1";
		if(string.IsNullOrEmpty(characters[index].unlock))
			return true;

		string[] unlock = characters[index].unlock.Split('-');
		int unlockChapter = System.Convert.ToInt16(unlock[0]);
		int unlockMission = System.Convert.ToInt16(unlock[1]);
		string[] compare = levelOver.Split(' ')[1].Split('-');
		int currentChapter = System.Convert.ToInt16(compare[0]);
		int currentMission = System.Convert.ToInt16(compare[1]);

		return currentChapter > unlockChapter || missionCon.furthestChapter > unlockChapter ||
			(currentChapter == unlockChapter && currentMission > unlockMission) ||
			(unlockChapter == missionCon.furthestChapter && unlockMission <= missionCon.furthestMission);
	}

	/// <summary>
	/// Up to four equipped list indices in list order; -1 marks an empty entry.
	/// </summary>
	public int[] GetEquippedItems()
	{
		int[] equippedItems = new int[4] { -1, -1, -1, -1 };
		int slotIndex = 0;
		for(int i = 0; i < characters.Count && slotIndex < equippedItems.Length; i++)
		{
			if(characters[i].isEquipped)
			{
				equippedItems[slotIndex] = i;
				slotIndex++;
			}
		}
		return equippedItems;
	}

	/// <summary>
	/// Buys the character in gold (time gems when premium), or upgrades an owned one a level.
	/// </summary>
	public void PurchaseUpgrade(bool isPremium)
	{
		CharacterItem character = characters[purchasingIndex];
		if(isPremium)
			ItemManager.Instance.SpendTimeGem(character.price);
		else
			ItemManager.Instance.SpendGold(character.price);

		if(character.isOwned)
		{
			character.curLevel++;
			ItemManager.Instance.SaveItemLevel(character, character.curLevel);
		}
		else
		{
			character.isOwned = true;
			ItemManager.Instance.SaveItemLevel(character, 1);
		}
		character.UpdateLevelValues();
		GA.API.Design.NewEvent("Purchase: " + character.prefabName + ": Level " + character.curLevel);

		UpdateStoreItems();
		GameObject.Find("SquadPanel").SendMessage("UpdateCurrency");
	}

	public void UpdateStoreItems()
	{
		for(int i = 0; i < storeItems.Length; i++)
		{
			if((itemIterator + i) < characters.Count)
			{
				storeItems[i].gameObject.SetActive(true);
				storeItems[i].UpdateItem(characters[itemIterator + i], itemIterator + i);
			}
			else
			{
				storeItems[i].gameObject.SetActive(false);
			}
		}
	}

	protected void HandleClick(string name)
	{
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
				if((itemIterator + storeItems.Length) <= (characters.Count - 1))
				{
					itemIterator += storeItems.Length;
					UpdateStoreItems();
				}
				break;
		}
	}

	/// <summary>
	/// Equipped characters go first, in slot order; the rest are ordered by sortIndex.
	/// </summary>
	protected override void ShiftOrder()
	{
		List<CharacterItem> equippedItems = new List<CharacterItem>();
		for(int i = 0; i < equippedIndex.Length; i++)
		{
			if(equippedIndex[i] >= 0)
				equippedItems.Add(characters[equippedIndex[i]]);
		}
		List<CharacterItem> rest = characters.Where(c => !equippedItems.Contains(c)).OrderBy(c => c.sortIndex).ToList();
		characters = equippedItems.Concat(rest).ToList();

		int next = 0;
		for(int i = 0; i < equippedIndex.Length; i++)
		{
			if(equippedIndex[i] >= 0)
			{
				equippedIndex[i] = next;
				next++;
			}
		}
		SetUpdateItems(true);
	}

	/// <summary>
	/// Puts the character in the slot named "CharacterSlot_N" (the one standing there goes back to
	/// CharacterStorage) and gives it a weapon if the slot has none.
	/// </summary>
	public override void EquipItem(int index, Transform characterSlot)
	{
		int slot = System.Convert.ToInt32(characterSlot.name.Split('_')[1]);
		if(equippedIndex[slot] == index)
			return;
		// A character already standing in another slot leaves it.
		for(int i = 0; i < equippedIndex.Length; i++)
		{
			if(equippedIndex[i] == index)
				equippedIndex[i] = -1;
		}
		if(equippedIndex[slot] >= 0)
			characters[equippedIndex[slot]].isEquipped = false;
		equippedIndex[slot] = index;
		characters[index].isEquipped = true;

		GameObject character = GetItem(characters[index].prefabName, "Characters");
		GameObject storage = GameObject.Find("CharacterStorage");
		foreach(Transform child in characterSlot)
		{
			if(child.name != "Spotlight" && storage != null)
			{
				child.parent = storage.transform;
				child.localPosition = Vector3.zero;
			}
		}
		character.transform.parent = characterSlot;
		character.transform.localPosition = Vector3.zero;
		character.transform.localRotation = Quaternion.identity;
		Animation anim = character.GetComponentInChildren<Animation>();
		if(anim != null)
			anim.Play(anim.GetClip("SquadIdle") != null ? "SquadIdle" : "Idle2");

		EquipDefaultWeapon(characters[index].defaultWeapon, characterSlot, slot);
		UpdateStoreItems();
	}

	/// <summary>
	/// The weapons panel gives the slot the character's default weapon, or the next free owned
	/// one when that is taken; a slot that already holds a weapon keeps it.
	/// </summary>
	private void EquipDefaultWeapon(string defaultWeapon, Transform characterSlot, int slot)
	{
		GameObject panel = GameObject.Find("WeaponsPanel");
		if(panel == null)
			return;
		WeaponPanelManager weaponsPanel = panel.GetComponent<WeaponPanelManager>();
		if(weaponsPanel.equippedIndex[slot] >= 0)
			return;
		// The tiles mark the unlocked default weapons owned; on a first visit they have not yet.
		weaponsPanel.UpdateStoreItems();
		int weaponIndex = weaponsPanel.weapons.FindIndex(w => w.prefabName == defaultWeapon);
		if(weaponIndex < 0 || !weaponsPanel.weapons[weaponIndex].isOwned || weaponsPanel.weapons[weaponIndex].isEquipped)
		{
			defaultWeapon = weaponsPanel.GetNextAvailableWeapon();
			weaponIndex = weaponsPanel.weapons.FindIndex(w => w.prefabName == defaultWeapon);
		}
		if(weaponIndex >= 0)
			weaponsPanel.EquipItem(weaponIndex, characterSlot);
	}
}
