/*
 * Keeps the list of weapons for the squad screen and shows it a page at a time through the
 * inherited storeItems slots, with itemIterator as the index of the first weapon on the page. The
 * list is rebuilt from ItemManager on Awake and reordered by ShiftOrder so equipped weapons come
 * first. equippedIndex maps each character slot to a position in that list, so every reorder must
 * rewrite it. Purchases, upgrades and unlocks change ownership and levels on the WeaponItem
 * objects, save them through ItemManager and redraw the page. Equipping moves the weapon model
 * into the character's tagged weapon slot.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class WeaponPanelManager : SquadPanelManager
{
    public List<WeaponItem> weapons = new List<WeaponItem>();

    public bool debugWeaponEquip = false;
    public bool debugWeaponsOwned = false;

	// Use this for initialization
	void Start ()
    {

	}

	// Update is called once per frame
	void Update ()
    {
        // Deferred redraw: set through SetUpdateItems, e.g. by ShiftOrder, and consumed once here
        // on the next frame.
        if (updateItems)
        {
            UpdateStoreItems();
            updateItems = false;
        }

        // One-shot debug toggles: each logs the state of every weapon once and then clears itself.
        if (debugWeaponEquip)
        {
            foreach (WeaponItem item in weapons)
            {
                Debug.Log(item.itemName + " is Equipped: " + item.isEquipped);
            }

            debugWeaponEquip = false;
        }

        if (debugWeaponsOwned)
        {
            foreach (WeaponItem item in weapons)
            {
                Debug.Log(item.itemName + " is Owned: " + item.isOwned);
            }

            debugWeaponsOwned = false;
        }
	}

    /// <summary>
    /// Hides the base Awake but calls it first, then loads the weapon list.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();

        RefreshItems();
    }

    /// <summary>
    /// Clears ItemManager's equipped state before fetching, then replaces the field with whatever
    /// GetWeapons returns.
    /// </summary>
    public void RefreshItems()
    {
        weapons.Clear();
        ItemManager.Instance.UnequipAllWeapons();
        weapons = ItemManager.Instance.GetWeapons();
    }

    public void SetUpdateItems(bool status)
    {
        updateItems = status;
    }

    /// <summary>
    /// Linear search on itemName in the current, possibly reordered list; it returns -1 when no
    /// weapon matches, and any index it returns is only valid until the next ShiftOrder.
    /// </summary>
    public int GetIndexByName(string name)
    {
        int index = 0;
        foreach (WeaponItem weapon in weapons)
        {
            if (weapon.itemName == name)
            {
                return index;
            }

            index++;
        }

        return -1;
    }

    /// <summary>
    /// Marks the weapon owned and redraws before spending. The amount is the weapon's own price, in
    /// time gems when isPremium is set and gold otherwise. SquadPanel is then told to refresh its
    /// currency display.
    /// </summary>
    public void PurchaseItem(int index, int cost, bool isPremium)
    {
        weapons[index].isOwned = true;
        
        UpdateStoreItems();

        if (isPremium)
        {
            ItemManager.Instance.SpendTimeGem(weapons[index].price);

            GA.API.Design.NewEvent("Purchase: " + weapons[index].prefabName + "Purchase: Initial");
            FlurryBinding.logEvent("Purchase: " + weapons[index].prefabName + ": Initial", false);
        }
        else
        {
            ItemManager.Instance.SpendGold(weapons[index].price);

            GA.API.Design.NewEvent("Purchase: " + weapons[index].prefabName + "Purchase: Initial");
            FlurryBinding.logEvent("Purchase: " + weapons[index].prefabName + ": Initial", false);
        }


        GameObject.Find("SquadPanel").SendMessage("UpdateCurrency");

        Debug.Log("Setting string for " + weapons[index].itemName);
    }

    // Purchase Upgraded
    public void PurchaseUpgrade(bool isPremium)
    {
        if (isPremium)
        {
            ItemManager.Instance.SpendTimeGem(weapons[purchasingIndex].price);

            // Events report the target level curLevel + 1; Flurry logs only the first upgrade, to
            // level 2.
            GA.API.Design.NewEvent("Purchase: " + weapons[purchasingIndex].prefabName + ": Upgrade: " + (weapons[purchasingIndex].curLevel + 1));

            if (weapons[purchasingIndex].curLevel + 1 == 2)
            {
                FlurryBinding.logEvent("Purchase: " + weapons[purchasingIndex].prefabName + ": Upgrade: " + (weapons[purchasingIndex].curLevel + 1), false);
            }
        }
        else
        {
            ItemManager.Instance.SpendDarkMatter(weapons[purchasingIndex].price);

            GA.API.Design.NewEvent("Purchase: " + weapons[purchasingIndex].prefabName + ": Upgrade: " + (weapons[purchasingIndex].curLevel + 1));

            if (weapons[purchasingIndex].curLevel + 1 == 2)
            {
                FlurryBinding.logEvent("Purchase: " + weapons[purchasingIndex].prefabName + ": Upgrade: " + (weapons[purchasingIndex].curLevel + 1), false);
            }
        }

        // An owned weapon goes up one level; an unowned one becomes owned and is saved at level 1
        // without curLevel being changed here.
        if (weapons[purchasingIndex].isOwned)
        {
            weapons[purchasingIndex].curLevel++;
            ItemManager.Instance.SaveItemLevel(weapons[purchasingIndex], weapons[purchasingIndex].curLevel);
            weapons[purchasingIndex].UpdateLevelValues();
        }
        else
        {
            weapons[purchasingIndex].isOwned = true;
            ItemManager.Instance.SaveItemLevel(weapons[purchasingIndex], 1);
            weapons[purchasingIndex].UpdateLevelValues();
        }

        // Checked after the level change, so reaching level 15 reports the achievement, and so
        // does every later upgrade.
        if (weapons[purchasingIndex].curLevel >= 15)
        {
            AchievementManager.Instance.ReportWeaponUpgradeUnlock();
        }

        UpdateStoreItems();
        GameObject.Find("SquadPanel").SendMessage("UpdateCurrency");
    }

    /// <summary>
    /// Does not stop at the first match: every weapon with that itemID is marked owned.
    /// </summary>
    public void SetItemToOwned(string itemID)
    {
        foreach (WeaponItem item in weapons)
        {
            if (item.itemID == itemID)
            {
                item.isOwned = true;
                item.UpdateLevelValues();
            }
        }
    }

    /// <summary>
    /// Compares the weapon's unlock string "chapter-mission" with the current level name and the
    /// furthest progress on missionCon. When unlocked, a weapon with no saved PlayerPrefs entry and
    /// a defaultWeapon other than "false" is also saved at level 1 and marked owned.
    /// </summary>
    public bool CheckLock(int index)
    {
        string levelOver = string.Empty;

        if (missionCon != null)
        {
            levelOver = missionCon.levelToLoad;
        }

        // Battle and time-raid modes measure from the next mission instead of levelToLoad.
        if (missionCon.m_bBattleMode || missionCon.m_bTimeRaid)
        {
            levelOver = missionCon.GetNextMission();
        }

        // With no level name, progress is measured from "Level 1-1".
        if (levelOver == string.Empty)
        {
            levelOver = "Level 1-1";
        }

        string[] unlock = weapons[index].unlock.Split('-');
        int unlockChapter = System.Convert.ToInt16(unlock[0]);
        int unlockMission = System.Convert.ToInt16(unlock[1]);

        // Takes the token after the first space, so "Level 2-5" gives chapter 2, mission 5;
        // Convert.ToInt16 throws FormatException if either part is not a number.
        string[] compare = levelOver.Split(' ')[1].Split('-');
        int currentChapter = System.Convert.ToInt16(compare[0]);
        int currentMission = System.Convert.ToInt16(compare[1]);

        // A later chapter, current or furthest, unlocks outright. Within the unlock chapter the
        // current mission must be strictly past the unlock mission, so "Level 2-5" unlocks "2-3"
        // and "Level 2-3" does not. Furthest progress in that chapter counts from the unlock
        // mission itself.
        if (currentChapter > unlockChapter || missionCon.furthestChapter > unlockChapter)
        {
            if (!PlayerPrefs.HasKey(weapons[index].itemID) && weapons[index].defaultWeapon != "false")
            {
                ItemManager.Instance.SaveItemLevel(weapons[index], 1);
                weapons[index].isOwned = true;
                UpdateStoreItems();
            }

            return true;
        }
        else if ((currentChapter == unlockChapter && currentMission > unlockMission) ||
            ((unlockChapter == missionCon.furthestChapter) && unlockMission <= missionCon.furthestMission))
        {
            if (!PlayerPrefs.HasKey(weapons[index].itemID) && weapons[index].defaultWeapon != "false")
            {
                ItemManager.Instance.SaveItemLevel(weapons[index], 1);
                weapons[index].isOwned = true;
                UpdateStoreItems();
            }

            return true;
        }
            

        return false;
    }

    /// <summary>
    /// Collects, in list order, the indices of up to four weapons flagged equipped and pads the
    /// rest with -1, so with weapons 1 and 5 equipped the result is {1, 5, -1, -1}. Positions
    /// follow list order, not equippedIndex.
    /// </summary>
    public int[] GetEquippedItems()
    {
        int[] equippedItems = new int[4] { -1, -1, -1, -1 };
        int slotIndex = 0;

        for (int i = 0; i < weapons.Count; i++)
        {
            if (weapons[i].isEquipped)
            {
                equippedItems[slotIndex] = i;
                slotIndex++;

                if (slotIndex >= equippedItems.Length)
                {
                    return equippedItems;
                }
            }
        }

        return equippedItems;
    }

    /// <summary>
    /// Matches on prefabName; an unknown name reports true, so it is treated as equipped.
    /// </summary>
    public bool isItemEquipped(string itemName)
    {
        foreach (WeaponItem item in weapons)
        {
            if (item.prefabName == itemName)
            {
                return item.isEquipped;
            }
        }
        Debug.Log("Couldn't find item, returning true");
        return true;
    }

    /// <summary>
    /// Paging is ignored while the tutorial is on a shotgun buy, equip or prompt step.
    /// </summary>
    protected void HandleClick(string name)
    {
        GameObject tutorialObj = GameObject.FindGameObjectWithTag("Tutorial");

        if (tutorialObj != null)
        {
            TutorialManager tutorial = tutorialObj.GetComponent<TutorialManager>();

            if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun ||
                tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun ||
                tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun)
            {
                return;
            }
        }

        switch (name)
        {
            case "Back":
                {
                    // Both buttons reorder first, which also flags a redraw for the next Update.
                    ShiftOrder();

                    // Steps back one page of storeItems.Length weapons unless already on the first
                    // page.
                    if (itemIterator > 0)
                    {
                        itemIterator -= storeItems.Length;

                        UpdateStoreItems();
                    }

                    break;
                }

            case "Next":
                {
                    ShiftOrder();

                    // Advances only if the next page would contain at least one weapon. With 3
                    // slots and 7 weapons, iterator 3 moves to 6 (6 > 6 is false) and shows one
                    // weapon, while iterator 6 stays put since 9 > 6.
                    if ((itemIterator + storeItems.Length) > (weapons.Count - 1))
                    {
                        break;
                    }
                    else
                    {
                        itemIterator += storeItems.Length;

                        UpdateStoreItems();
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Flags the first weapon with that prefabName and records its list index for the slot; a
    /// weapon previously recorded in the slot keeps its equipped flag.
    /// </summary>
    public void SetItemEquipped(string itemName, int slotIndex)
    {
        int index = 0;
        foreach (WeaponItem item in weapons)
        {
            if (item.prefabName == itemName)
            {
                item.isEquipped = true;
                equippedIndex[slotIndex] = index;
                break;
            }
            index++;
        }
    }

    /// <summary>
    /// Slot i shows weapons[itemIterator + i] along with that list index; slots past the end of the
    /// list are hidden.
    /// </summary>
    public void UpdateStoreItems()
    {
        for (int i = 0; i < storeItems.Length; i++)
        {
           
            if ((itemIterator + i) < weapons.Count)
            {
                storeItems[i].gameObject.SetActive(true);
                storeItems[i].UpdateItem(weapons[itemIterator + i], (itemIterator + i));
            }
            else
            {
                storeItems[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Moves equipped weapons to the front in slot order and sorts the rest by sortIndex.
    /// </summary>
    protected virtual void ShiftOrder()
    {
        List<WeaponItem> equippedItems = new List<WeaponItem>();
        // Save the equipped weapons so they can be reemplaced at the top of the list

        for (int i = 0; i < equippedIndex.Length; i++)
        {
            if (equippedIndex[i] >= 0)
            {
                equippedItems.Add(weapons[equippedIndex[i]]);
            }
        }

        // Now remove them from the list so that they dont get resorted while its sorting

        foreach (WeaponItem weapon in equippedItems)
        {
            for (int i = 0; i < weapons.Count; i++)
            {
                if (weapon.itemID == weapons[i].itemID)
                {
                    weapons.RemoveAt(i);
                }
                else
                {
                    continue;
                }
            }
        }

        // Sorted the remaining list of weapons
        weapons = weapons.OrderBy(WeaponItem => WeaponItem.sortIndex).ToList();


        // Add in the equipped weapons to the front of the list
        for (int i = equippedItems.Count - 1; i >= 0; i--)
        {
            // Inserting at 0 from the last item backwards keeps slot order, so [w5, w2] ends up as
            // weapons[0] = w5 and weapons[1] = w2.
            weapons.Insert(0, equippedItems[i]);
        }

        // Now that they are at the front we reset the equipedIndex
        // So that the equipped weapons are now the first weapons in the list
        int packedIndex = 0;
        // Occupied slots get consecutive indices in slot order, matching the insert order:
        // equippedIndex {5, -1, 2, -1} becomes {0, -1, 1, -1}.
        for (int i = 0; i < equippedIndex.Length; i++)
        {
            if (equippedIndex[i] != -1)
            {
                equippedIndex[i] = packedIndex++;
            }
            else
            {
                equippedIndex[i] = -1;
            }
        }
        // Unowned Laser weapons at positions 3 and 2 are moved to the end. Position 3 is handled
        // first so that removing it does not shift the entry at 2. The list needs at least four
        // weapons here.
        if (!weapons[3].isOwned && weapons[3].itemName.Contains("Laser"))
        {
            WeaponItem shiftItem = weapons[3];
            weapons.RemoveAt(3);
            weapons.Add(shiftItem);
        }
        if (!weapons[2].isOwned && weapons[2].itemName.Contains("Laser"))
        {
            WeaponItem shiftItem = weapons[2];
            weapons.RemoveAt(2);
            weapons.Add(shiftItem);
        }
        // The page is redrawn on the next Update.
        SetUpdateItems(true);
    }

    /// <summary>
    /// Empties every WeaponSlot-tagged child under the character, parking its models under
    /// WeaponStorage, and uses the last such child as the target.
    /// </summary>
    public void SwapWeapon(Transform characterSlot, GameObject weapon)
    {
        Transform weaponSlot = null;

        Transform[] childList = characterSlot.GetComponentsInChildren<Transform>();
        foreach (Transform child in childList)
        {
            if (child.tag == "WeaponSlot")
            {
                if (child.childCount > 0)
                {
                    foreach (Transform item in child)
                    {
                        item.parent = GameObject.Find("WeaponStorage").transform;
                        item.localPosition = Vector3.zero;
                        item.rotation = Quaternion.identity;
                    }
                }

                weaponSlot = child;
            }
        }

        // Characters with a SquadIdle clip also get the slot's own position and rotation reset.
        if (characterSlot.GetComponentInChildren<Animation>().GetClip("SquadIdle") != null)
        {
            weaponSlot.transform.localPosition = Vector3.zero;
            weaponSlot.transform.rotation = Quaternion.identity;
            weaponSlot.transform.localRotation = Quaternion.identity;
        }

        weapon.transform.parent = weaponSlot;
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.rotation = Quaternion.identity;
        weapon.transform.localRotation = Quaternion.identity;
        // The weapon is zeroed in the slot and then turned 90° about its local X axis.
        weapon.transform.Rotate(new Vector3(1.0f, 0.0f, 0.0f), 90.0f);
    }

    /// <summary>
    /// Returns the first owned, unequipped weapon in the current list order, or an empty string if
    /// there is none.
    /// </summary>
    public string GetNextAvailableWeapon()
    {
        foreach (WeaponItem item in weapons)
        {
            if (item.isOwned && !item.isEquipped)
            {
                return item.prefabName;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// The character slot number is the second '_'-separated part of the slot's name, so a name
    /// ending in "_2" uses equippedIndex[2]. Nothing happens when the slot has no children.
    /// </summary>
    public override void EquipItem(int index, Transform characterSlot)
    {
        int characterSlotIndex = System.Convert.ToInt32(characterSlot.name.Split('_')[1]);

        if (characterSlot.childCount <= 0)
        {
            return;
        }

       

        // The weapon previously in this slot loses its equipped flag before the new index is
        // stored.
        if (equippedIndex[characterSlotIndex] >= 0)
        {
            weapons[equippedIndex[characterSlotIndex]].isEquipped = false;
        }
        
        equippedIndex[characterSlotIndex] = index;

        weapons[index].isEquipped = true;

        // Gets the model through the inherited GetItem with the "Weapons/Mission" path and places
        // it in the slot.
        GameObject weapon = GetItem(weapons[index].prefabName, "Weapons/Mission");

        SwapWeapon(characterSlot, weapon);

        // Tutorial

        GameObject tutorialObj = GameObject.FindGameObjectWithTag("Tutorial");

        // Equipping the Shotgun advances the tutorial when it is waiting on the equip step.
        if (tutorialObj != null && weapons[index].prefabName == "Shotgun")
        {
            TutorialManager tutorial = tutorialObj.GetComponent<TutorialManager>();

            if (tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun)
            {
                tutorial.NextPage();
            }
        }

        UpdateStoreItems();
    }

    public string GetItemPrefabName(int index)
    {
        return weapons[index].prefabName;
    }
}
