using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Squad equip screen: places owned character models into slots, gives each a weapon, and writes
/// the chosen weapons onto the editor's TimeGuardianEnemy objects when Done is pressed.
/// </summary>
public class MPTGEquipManager : MonoBehaviour {
	
	[SerializeField] MPEItemStore itemStore;
	
	[SerializeField] GameObject[] characterSlots;
	[SerializeField] SquadItemManager[] storeItems;
	
	//public variables
	public List<WeaponItem> weapons = new List<WeaponItem>();
	public List<CharacterItem> characters = new List<CharacterItem>();
	public List<GameObject> loadedItems = new List<GameObject>();
	
	/// <summary>
	/// Both arrays use -1 for an empty slot; slot numbers come from the "_N" suffix of the slot
	/// object names and must stay below these sizes.
	/// </summary>
	private int[] equippedWeaponIndex = new int[11]; 			//array that stores the equipped index in the weapons list for each slot
	private int[] equippedCharacterIndex = new int[7]; 	//array that stores the equipped index in the characters list for each slot
	
	private MissionController missionCon;
	
	private bool loadedPreviousWeapons = false;
	
	[SerializeField] GameObject popupDarkener;
	
	int purchasingIndex;
	
	TimeGuardianEnemy[] tgsInEditor;
	
	// Use this for initialization
	void Start () {
		// Must run before InitCharacters, which reads these arrays to find what to unequip.
		InitEquippedArray();
		missionCon = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		RefreshItems();
		UpdateWeapons();
		InitCharacters();
		tgsInEditor = GameObject.Find("Enemies").GetComponentsInChildren<TimeGuardianEnemy>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void HandleClick(string buttonName)
	{
		switch(buttonName){
		case "Done":
			PopulateTGsWithWeapons();	
			itemStore.OpenMainNav();
			break;
		default:
			
			break;
		}
	}
	
	void PopulateTGsWithWeapons()
	{
		for(int i = 0; i < equippedCharacterIndex.Length; i++)
		{
			if(equippedCharacterIndex[i] >= 0)
			{
				for(int j = 0; j < tgsInEditor.Length; j++)
				{
					// Enemies are matched to a character by the part of their object name before
					// the first '-'.
					if(tgsInEditor[j].gameObject.name.Split('-')[0] == characters[equippedCharacterIndex[i]].itemName)
					{
						// The weapon list index is cast straight to the enum, so both must list
						// weapons in the same order; a slot with -1 yields an enum value of -1.
						tgsInEditor[j].m_Weapon = (MPManager.Weapons)equippedWeaponIndex[i];
					}
				}
			}
		}
	}
	
	//-------------load character models and put them in the character slots------------//
	void InitCharacters()
	{
		for (int i = 0; i < characters.Count; i++) 
		{
			if (characters [i].isOwned) 
			{
				// Characters are placed by list position, so characterSlots needs at least as many
				// entries as the character list.
				EquipCharacter (i, characterSlots [i].transform);
				//unlocks character slot
				characterSlots [i].collider.enabled = true;
			}
		}
	}
	
	//initializes the arrays as -1.
	void InitEquippedArray()
	{
		for (int i = 0; i < equippedWeaponIndex.Length; i++)
		{
			equippedWeaponIndex[i] = -1;
		}

		for (int i = 0; i < equippedCharacterIndex.Length; i++)
		{
			equippedCharacterIndex[i] = -1;
		}
	}
	
	//should be called when we open the store to update loaded weapons and characters
	public void RefreshItems() {
		
		//clear out the list of weapons and characters
		//since we call this when we open the store
		weapons.Clear();
		characters.Clear();	
		
		// All weapons are unequipped here so the equip flags rebuilt by EquipDefaultWeapon start
		// from a clean state.
		ItemManager.Instance.UnequipAllWeapons();
		
		//get the weapons and characters back from the
		//item manager. This expresses that the items have
		//been found to exist. 
		weapons = ItemManager.Instance.GetWeapons();
		characters = ItemManager.Instance.GetCharacters();
	}
	
	public void UpdateWeapons()
	{
		for(int i = 0; i < storeItems.Length; i++)
		{
			storeItems[i].gameObject.SetActive(true);
			// Assumes weapons holds at least storeItems.Length entries; store tile i always shows
			// weapon i.
			storeItems[i].UpdateItem(weapons[i], i);
		}
	}
	
	public void SwapWeapon(Transform characterSlot, GameObject weapon) {
		Transform weaponSlot = null;
		Transform[] characterChildren = characterSlot.GetComponentsInChildren<Transform>();
		foreach (Transform child in characterChildren) {
			// Any weapon already in the slot goes to WeaponStorage rather than being destroyed, so
			// GetItem can reuse it later.
			if (child.tag == "WeaponSlot") {
				if (child.childCount > 0) {
					foreach (Transform child2 in child) {
						child2.parent = GameObject.Find ("WeaponStorage").transform;
						child2.localPosition = Vector3.zero;
						child2.rotation = Quaternion.identity;
					}
				}
				weaponSlot = child;
			}
		}
		//only resetting the localRotation of the weapon when we're loading the character
		//not using the SquadIdle animation. The only weapon that does that is the Staff,
		//and we don't want to reset local rotation if loading the Staff
		if (characterSlot.GetComponentInChildren<Animation>().GetClip ("SquadIdle") != null) {
			weaponSlot.transform.localPosition = Vector3.zero;
			weaponSlot.transform.rotation = Quaternion.identity;
			weaponSlot.transform.localRotation = Quaternion.identity;
		}
		weapon.transform.parent = weaponSlot;
		weapon.transform.localPosition = Vector3.zero;
		weapon.transform.rotation = Quaternion.identity;
		weapon.transform.localRotation = Quaternion.identity;
		// Weapon models are turned 90 degrees on X after reset to sit correctly in the hand slot.
		weapon.transform.Rotate (new Vector3 (1, 0, 0), 90);					
	}
	
	public void EquipWeapon(int index, Transform characterSlot)
	{
		GameObject item;
		int slot = int.Parse (characterSlot.name.Split ("_" [0]) [1]);
		// A slot with no character model cannot hold a weapon.
		if(characterSlot.childCount <= 0)
		{
			return;
		}
		
		if(equippedWeaponIndex[slot] >= 0)
		{
			weapons[equippedWeaponIndex[slot]].isEquipped = false;
		}
		
		equippedWeaponIndex[slot] = index;
		weapons[index].isEquipped = true;
		
		item = GetItem(weapons[index].prefabName, "Weapons/Mission");
		
		SwapWeapon(characterSlot, item);
		
		//TUTORIAL
		GameObject tutorialManager = GameObject.FindGameObjectWithTag( "Tutorial" );
		if ( tutorialManager != null )
		{
			if(weapons[index].prefabName == "Shotgun")
			{
				TutorialManager script = tutorialManager.GetComponent<TutorialManager>();
				if ( script.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun )
				{
					script.NextPage();
				}
			}
		}
		UpdateWeapons();
	}
	
	public void EquipCharacter(int index, Transform characterSlot)
	{
		GameObject item;
		int slot = int.Parse (characterSlot.name.Split ("_" [0]) [1]);
		item = GetItem(characters[index].prefabName, "Characters");
		
		
		if(equippedCharacterIndex[slot] >= 0)
		{
			characters[equippedCharacterIndex[slot]].isEquipped = false;
		}
		
		equippedCharacterIndex[slot] = index;
		characters[index].isEquipped = true;
		
		
		SwapCharacter(characterSlot, item);
		EquipDefaultWeapon(characters[index].defaultWeapon, characterSlot);
	}
	
	protected GameObject GetItem(string prefabName, string itemType)
	{
		foreach(GameObject obj in loadedItems)
		{
			// Loaded models are cached by name so swapping back and forth reuses one instance
			// instead of instantiating again.
			if(prefabName == obj.name)
			{
				return obj;
			}
		}
		
		GameObject newObj = LoadItem(prefabName, itemType);
		return newObj;
		
	}
	
	protected GameObject LoadItem(string itemName, string itemType)
	{
		Debug.Log(itemType + " | " + itemName);
		GameObject item = Instantiate(Resources.Load(itemType + "/" + itemName)) as GameObject;
		item.name = itemName;
		
		loadedItems.Add(item);
		
		return item;
	}
	
	public bool CheckLock(int index)
	{
		string selectedLevel = string.Empty;
		if(missionCon != null)
		{
			selectedLevel = missionCon.levelToLoad;
		}
		
		// In battle or time raid mode the next mission decides the unlocks instead of the chosen
		// level.
		if( missionCon.m_bBattleMode || missionCon.m_bTimeRaid )
		{
			selectedLevel = missionCon.GetNextMission();
		}
		
		if (selectedLevel == string.Empty)
		{
			selectedLevel = "Level 1-1";
		}
		
		// unlock is in "chapter-mission" form and the level name in "Level chapter-mission" form,
		// e.g. "Level 2-3" gives chapter 2, mission 3.
		string[] items = weapons[index].unlock.Split('-');
		int iChapter = System.Convert.ToInt16(items[0]);
		int iMission = System.Convert.ToInt16(items[1]);
		
		string[] items2 = selectedLevel.Split(' ')[1].Split('-');
		int currChapter = System.Convert.ToInt16(items2[0]);
		int currMission = System.Convert.ToInt16(items2[1]);
		
		// A weapon is unlocked once the player is past its chapter, or past its mission in the
		// same chapter, or has reached it in the furthest chapter; the first time this is seen it
		// is also saved as owned at level 1.
		if (currChapter > iChapter || missionCon.furthestChapter > iChapter)
		{
			//check if they're unlocked on the mission screen, but have not unlocked it yet
			if(!PlayerPrefs.HasKey(weapons[index].itemID) && weapons[index].defaultWeapon != "false")
			{
				//unlock the weapon
				ItemManager.Instance.SaveItemLevel(weapons[index], 1);
				weapons[index].isOwned = true;
				UpdateWeapons();
			}
			return true;
		}

		else if ( ( currChapter == iChapter && currMission > iMission ) || ( iChapter == missionCon.furthestChapter && iMission <= missionCon.furthestMission ) )
		{
			//check if they're unlocked on the mission screen, but have not unlocked it yet
			if(!PlayerPrefs.HasKey(weapons[index].itemID) && weapons[index].defaultWeapon != "false")
			{
				//unlock the weapon
				ItemManager.Instance.SaveItemLevel(weapons[index], 1);
				weapons[index].isOwned = true;
				UpdateWeapons();
			}
			return true;
		}
		
		//lock it
		return false;
	}
	
	private void EquipDefaultWeapon(string defaultWeapon, Transform characterSlot)
	{
		int characterNum = System.Convert.ToInt16(characterSlot.name.Split('_')[1]);
		
		// Slot 0 always takes its saved weapon when one exists, without the duplicate check below.
		if(PlayerPrefs.HasKey("Weapon 0") && characterNum == 0)
		{
			defaultWeapon = PlayerPrefs.GetString("Weapon 0");
			Debug.Log("Retro's weapon is: "+defaultWeapon);
		}
		else
		{
			// Saved weapons for other slots apply only with a squad larger than one.
			if(missionCon.squadSize > 1 && !loadedPreviousWeapons && PlayerPrefs.HasKey("Weapon " + characterNum))
			{
				defaultWeapon = PlayerPrefs.GetString("Weapon " + characterNum);
			}
			
			Debug.Log("Default Weapon: "+defaultWeapon);
			
			// isItemEquipped returns true for unknown names, so an unknown saved weapon also falls
			// through to the slot's current weapon or the next free one.
			if (isItemEquipped(defaultWeapon))
			{
				Debug.Log("Default is equipped. Checking if slot has a weapon");
				
				if (equippedWeaponIndex[characterNum] == -1)
				{
					Debug.Log("Slot doesn't have a weapon. Getting next avaiable");
					defaultWeapon = GetNextAvailableWeapon();
				}
				else
				{
					Debug.Log("Slot already had a weapon. Equipping theirs");
					defaultWeapon = weapons[equippedWeaponIndex[characterNum]].prefabName;
				}
			}
			
		}
		
		
		// When no free owned weapon exists this stays empty and the slot is left without a
		// weapon.
		if(defaultWeapon == string.Empty)
		{
			Debug.Log("Default weapon is blank. Getting a new one");
			defaultWeapon = GetNextAvailableWeapon();
			if(defaultWeapon == string.Empty)
			{
				return;
			}
		}
		
		
		GameObject obj = GetItem(defaultWeapon, "Weapons/Mission");

		SwapWeapon(characterSlot, obj);
		
		//unequip the previous weapon if that weapon slot had one equipped	
		if (equippedWeaponIndex[characterNum] != -1)
		{
			weapons[equippedWeaponIndex[characterNum]].isEquipped = false;
		}
		
		SetItemEquipped(defaultWeapon, characterNum);
		
		UpdateWeapons();
	}
	
	
	public bool isItemEquipped(string itemName)
	{
		foreach(WeaponItem item in weapons)
		{
			if(item.prefabName == itemName)
			{
				return item.isEquipped;
			}
		}
		Debug.Log("Couldn't find item, returning true");
		return true;
	}
	
	public string GetNextAvailableWeapon()
	{
		foreach(WeaponItem item in weapons)
		{
			if(item.isOwned && !item.isEquipped)
			{
				return item.prefabName;
			}
		}
		return string.Empty;
	}
	
	public void SetItemEquipped(string itemName, int slotIndex)
	{
		int index = 0;
		foreach(WeaponItem item in weapons)
		{
			if(item.prefabName == itemName)
			{
				item.isEquipped = true;
				equippedWeaponIndex[slotIndex] = index;
				break;
			}
			index++;
		}
	}
	
	private void SwapCharacter(Transform characterSlot, GameObject newCharacter) 
	{	
		foreach (Transform child in characterSlot) {
			if(child.name != "Spotlight")
			{
				child.parent = GameObject.Find ("CharacterStorage").transform;
				child.localPosition = Vector3.zero;
			}
		}
		newCharacter.transform.parent = characterSlot;
		newCharacter.transform.localPosition = Vector3.zero;
		newCharacter.transform.localRotation = Quaternion.identity;
		
		if(newCharacter.gameObject.name == "PaulRevere")
		{
			// This model gets an extra 19 degree turn about its local Y axis.
			newCharacter.transform.RotateAroundLocal(new Vector3(0, 1, 0), 19);
		}
		
		if(newCharacter.GetComponentInChildren<Animation>().GetClip("SquadIdle") == null)
		{
			newCharacter.GetComponentInChildren<Animation>().Play("Idle2");
			// Idle clips start at a random time so squad members do not animate in step.
			newCharacter.GetComponentInChildren<Animation>()["Idle2"].time = Random.Range(0.0f, newCharacter.GetComponentInChildren<Animation>()["Idle2"].length);
		}
		else
		{
			newCharacter.GetComponentInChildren<Animation>().Play("SquadIdle");
			newCharacter.GetComponentInChildren<Animation>()["SquadIdle"].time = Random.Range(0.0f, newCharacter.GetComponentInChildren<Animation>()["SquadIdle"].length);
		}
	}
	
	//opens either an Upgrade Window or Purchase Window depending on if the item has been purchased or not
	public void OpenConfirmWindow(StoreItem item, int index)
	{
		
		string windowName = "UpgradeRedux";
		if(!item.isOwned)
		{
			windowName = "PurchaseWindow";
		} 
		
		
		// Both windows must exist active in the scene, since GameObject.Find ignores inactive
		// objects.
		Transform purchaseWindow = GameObject.Find(windowName).transform;
		
		/////Only allow them to buy the weapon the tutorial tells them to
		GameObject tutorialManager = GameObject.FindGameObjectWithTag( "Tutorial" );
		if ( tutorialManager != null )
		{
			TutorialManager script = tutorialManager.GetComponent<TutorialManager>();
			if ( script.GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun )
			{
				if(item.itemName != "Shotgun")
				{
					//return without doing anything else.
					return; 
				}
				script.NextPage();
			}
		}

		
		string currencyName = string.Empty;
		if(item.itemType == "Characters")
		{
			currencyName = "Gold";
		}
		else if(item.itemType == "Weapons")
		{
			currencyName = "Dark Matter";
			// These two weapons cost Time Gems to buy but Dark Matter to upgrade.
			if(item.itemName == "Silent But Deadly" && !item.isOwned)
			{
				currencyName = "Time Gems";
			}
			if(item.itemName == "Dragon Fire" && !item.isOwned)
			{
				currencyName = "Time Gems";
			}
		}
		else if(item.itemType == "Customizables")
		{
			currencyName = "Time Gems";
		}
		
		if(item.isOwned)
		{
			if(item.itemType == "Characters" || item.itemType == "Weapons")
			{
				//Very specific properties for characters and weapons
				UpgradeReduxWindowManager script = purchaseWindow.GetComponent<UpgradeReduxWindowManager>();
				script.itemPanel = this.gameObject;
				script.UpdateWindow(item);
			}
			else{
				//Generic for customizables
				UpgradeWindowManager script = purchaseWindow.GetComponent<UpgradeWindowManager>();
				//Cheap and easy way to change the behavior of the upgrade window.
				script.SetAtlas("Customizables");
				script.SetItemType("Customizable");
				script.itemPanel = this.gameObject;
				script.SetSprite(item.spriteName);
				script.SetInfoString(string.Empty);
				script.SetItemName(item.itemName);
				script.SetCost(item.price);
				script.SetLevel(item.curLevel);
				script.SetCurrency("Gold");
				script.UpdateWindow();
				popupDarkener.SetActive(true);
			}
		}
		else
		{
			PurchaseWindowManager script = purchaseWindow.GetComponent<PurchaseWindowManager>();
			script.itemPanel = this.gameObject;
			script.SetSprite(item.spriteName);
			script.SetItemName(item.itemName);
			script.SetCost(item.price);
			script.SetCurrency(currencyName);
			script.SetAtlas(item.itemType);
			script.UpdateWindow();
		}
		
		purchaseWindow.gameObject.SetActive(true);
		popupDarkener.SetActive(true);
		
		// Slides the window onto the screen over half a second.
		Holoville.HOTween.HOTween.To(purchaseWindow.transform, 0.5f, "localPosition", new Vector3(0, 0, -12));
		
		purchasingIndex = index;
	}

	public int GetIndexByName(string name)
	{
		int index = 0;
		foreach(WeaponItem item in weapons)
		{
			if(item.itemName == name){
				return index;
			}
			index++;
		}
		return -1;
	}
}
