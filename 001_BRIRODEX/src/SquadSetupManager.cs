/*
 * Drives a three-step squad setup screen for characters, abilities and weapons by sliding panels
 * in and out with HOTween, tracking the step in openPanel. HandleClick maps a button name to an
 * action, and tutorial steps can block or advance those actions. Back and Next go through
 * DetermineSlidingPanels, which writes the chosen characters, abilities, weapons and customizables
 * into the shared MissionController and PlayerPrefs before changing panels. At the final step it
 * either loads the mission scene or, in the multiplayer editor, copies squad stats and weapons
 * onto TimeGuardianEnemy objects and places or clears them on the editor grid. Currency labels are
 * refreshed on start and whenever the object is enabled.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class SquadSetupManager : MonoBehaviour {
    /// <summary>
    /// Shown panels rest at local (0, -404); hidden panels sit at x = -1200 or +1200 on the same
    /// height.
    /// </summary>
    private int panelYLoc = -404;
    private int panelXLoc = 1200;
    /// <summary>
    /// Current step: 1 characters, 2 abilities, 3 weapons. Back and Next change it after
    /// DetermineSlidingPanels, and some branches in there also set it.
    /// </summary>
    private int openPanel = 1;
    private float charPadding = 0.5f;

    public bool isMultiplayerEditor; //If used in the MP Editor
    public GameObject nextBtn;
    public CharacterPanelManager charPanel;
    public WeaponPanelManager weaponsPanel;
    public CustomizePanelManager customizePanel;
	public SquadSetupAbilityManager abilitiesManager;
    public Transform tr_weaponPanel;
	public Transform abilityPanel;
	public GameObject storePanel;
	public string levelToLoad;
	public GameObject[] charSlots;
	public GameObject[] purchaseSquadSlots;
	public UILabel maxSquadLabel;
	public GameObject[] titleLabels;
	public UILabel goldText;
	public UILabel orbText;
    public UILabel timeGemText;
	public UIFilledSprite goldBar;
	public UIFilledSprite orbBar;

    public Material activePlatform;

    private Tweener tween;
    private MissionController missionCon;
    /// <summary>
    /// Panel currently on screen, which Back, Next and Customize slide out.
    /// </summary>
    private Transform activePanel;
    /// <summary>
    /// While the customize panel is shown, Back and Next only return to activePanel and leave the
    /// step unchanged.
    /// </summary>
    private bool isCustomizing = false;

    void Start() {
        missionCon = GameObject.Find("MissionController").GetComponent<MissionController>();
        activePanel = charPanel.transform;
        if (tween != null) {
            tween.autoKillOnComplete = true;
        }

        //Lock and unlock squad slots
        for (int i = 0; i < 4; i++) {
            // Slots below squadSize get clickable colliders and all but platform 0 get the active
            // material; with squadSize 2, slots 0 and 1 are usable and platforms 2 and 3 lose
            // their light.
            GameObject go = GameObject.Find("platform_" + i);
            if (i < missionCon.squadSize) {
                charSlots[i].collider.enabled = true;
                if (i != 0) {
                    go.renderer.material = activePlatform;
                }
            } else {
                go.transform.Find("MO_SquadSetupPlatformLightV02").gameObject.SetActive(false);
            }
        }

        UpdateCurrency();
    }

    void Update() {
    }

    void OnEnable() {
        UpdateCurrency();
    }

    /// <summary>
    /// Writes the gold, dark matter and time gem counts to their labels; SquadSetupAbilityManager
    /// calls this after a purchase.
    /// </summary>
    public void UpdateCurrency() {
        int curGold = ItemManager.Instance.GetGold();
        int maxGold = ItemManager.Instance.GetCapacity(true);
        float goldRatio = (float)curGold / (float)maxGold;
        int curDarkMatter = ItemManager.Instance.GetDarkMatter();
        int maxDarkMatter = ItemManager.Instance.GetCapacity(false);
        float darkMatterRatio = (float)curDarkMatter / (float)maxDarkMatter;

        goldText.text = curGold.ToString();
        orbText.text = curDarkMatter.ToString();
        timeGemText.text = ItemManager.Instance.GetTimeGems().ToString();

    }

    void HandleClick(string name) {
        GameObject tutObj = GameObject.FindGameObjectWithTag("Tutorial");
        if (tutObj != null) {
            TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
            if (tutMan != null) {
                // During any shotgun tutorial step, every button on this screen is ignored.
                if (tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun ||
                    tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun ||
                    tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun) {
                    return;
                }
            }
        }

        // The action is the text before the first underscore, so "purchaseSquadSlot_2" selects
        // "purchaseSquadSlot" and its index 2 is parsed below.
        string buttonName = name.Split(new string[] { "_" }, System.StringSplitOptions.None)[0];
        switch (buttonName) {
            case "Back":
                if (tutObj != null) {
                    TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
                    if (tutMan != null) {
                        // Back stays blocked while the tutorial is on premission, ability,
                        // loading, weapon or shotgun steps.
                        if (tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenPremission ||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenAbility) {
                            return;
                        }              
                        if (tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.LoadingSquad ||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenWeapon||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun ||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun ||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun) {
                            return;
                        }
                    }
                }

                // DetermineSlidingPanels sees the step before the decrement; branches that set
                // openPanel to 2 rely on this decrement to land on 1.
                if (isCustomizing) {
                    AnimateOut(customizePanel.transform, false);
                    AnimateIn(activePanel);
                    isCustomizing = false;
                } else {
                    DetermineSlidingPanels(false);
                    activePanel.SendMessage("ShiftOrder", SendMessageOptions.DontRequireReceiver);
                    openPanel--;
                }

                
                break;
            case "Next":
                if (tutObj != null) {
                    TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
                    if (tutMan != null) {
                        if (tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenPremission ||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenAbility) {
                            // Next advances the tutorial from the premission or ability step, and
                            // from the weapon step when leaving step 2.
                            tutMan.NextPage();
                        }

                        if (openPanel == 2) {
                            if (tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenWeapon) {
                                tutMan.NextPage();
                            }
                        }
                    }
                }

                if (isCustomizing) {
                    AnimateOut(customizePanel.transform, false);
                    AnimateIn(activePanel);
                    isCustomizing = false;
                } else {
                    // Step 1 in the multiplayer editor increments inside DetermineSlidingPanels as
                    // well, so the increment here brings it to 3 and skips abilities.
                    DetermineSlidingPanels(true);
                    activePanel.SendMessage("ShiftOrder", SendMessageOptions.DontRequireReceiver);
                    openPanel++;
                }


                
                break;
            case "Customize":
                if (tutObj != null) {
                    TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
                    if (tutMan != null) {
                        if (!tutMan.FinishedLevel()) {
                            return;
                        }
                    }
                }

                // Customize swaps panels without touching openPanel, so Back or Next returns to
                // the same step.
                AnimateOut(activePanel, false);
                AnimateIn(customizePanel.transform);
                isCustomizing = true;
                break;

			case "purchaseSquadSlot":
                if (tutObj != null) {
                    TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
                    if (tutMan != null) {
                        if (!tutMan.FinishedLevel()) {
                            return;
                        }
                    }
                }

                // Purchase buttons are offset by one from squad slots: "purchaseSquadSlot_2"
                // enables charSlots[2] and hides purchaseSquadSlots[1], so index 0 has no button.
                int squadSlotIndex = Convert.ToInt32(name.Split(new string[] { "_" }, System.StringSplitOptions.None)[1]);
				charSlots[squadSlotIndex].collider.enabled = true;
				purchaseSquadSlots[squadSlotIndex - 1].gameObject.SetActive(false);
				GameObject.Find ("platform_" + squadSlotIndex).GetComponent<UISprite>().spriteName = "activePlatform";
				break;
			case "Store":
                if (tutObj != null) {
                    TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
                    if (tutMan != null) {
                        if (tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenPremission ||
                            tutMan.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenAbility) {
                            // The store stays closed during the premission and ability tutorial
                            // steps.
                            return;
                        }
                    }
                }

				// Open Store
                OpenTreasures();
				
			break;
			case "Options":
                if (tutObj != null) {
                    TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
                    if (tutMan != null) {
                        if (!tutMan.FinishedLevel()) {
                            return;
                        }
                    }
                }

			OpenOptions();
			
			break;
		}
    }

    private void OpenTreasures() {
        //If battle mode treasures will take care of controlling squad setup
        if (missionCon.m_bTimeRaid) {
            storePanel.SetActive(true);
            storePanel.SendMessage("OpenTreasures", this.gameObject);

            if (Application.loadedLevelName != "MP Editor") {
                this.gameObject.SetActive(false);
            }
        } else {
            storePanel.SetActive(true);
            storePanel.SendMessage("OpenTreasures");

            if (Application.loadedLevelName != "MP Editor") {
                this.gameObject.SetActive(false);
            }
        }
    }

    //Determine the sliding Panels based on which item is open
    void DetermineSlidingPanels(bool isForward) {
        // Chooses the transition from the current step and direction before the caller changes
        // openPanel.
        switch (openPanel) {
            case 1: //Opening Character Panel || Going Forward
                if (isForward) {
                    // Moving forward from characters commits characters and weapons to
                    // MissionController, then shows abilities, or weapons directly in the
                    // multiplayer editor.
                    PopulateCharacters();
                    PopulateWeapons();
                    if (!isMultiplayerEditor) {
                        OpenAbilities(isForward);
                    } else {
                        openPanel++;
                        OpenWeapons(isForward);
                    }
                }//Opening Store || going Backwards
                else {
                    //Battle Mode, either loading level or going back to editor
                    if (missionCon.m_bTimeRaid) {
                        // In the multiplayer editor, going back applies the squad to the editor's
                        // guardians and returns to the main navigation.
                        if (isMultiplayerEditor) {
                            PopulateCharacters();
                            PopulateTGsWithWeapons(); 
                            transform.parent.GetComponent<MPEItemStore>().OpenMainNav();
                            openPanel = 2;
                        } else {
                            GameObject servObj = GameObject.Find("ServerController");
                            // Outside the editor, a server controller that is not on the raid
                            // tutorial reports the raid as not attacked, clears raiding and
                            // reloads the editor scene; otherwise only the step is adjusted.
                            if (servObj != null && !servObj.GetComponent<ServerController>().isRaidingTutorial) {
                                servObj.GetComponent<ServerController>().ReportRaiderAttacked(false);
                                servObj.GetComponent<ServerController>().isRaiding = false;
								servObj.GetComponent<ServerController>().showAd = true;
								LoadManager.Instance.LoadSceneAndMPEditor();
                            }
                            else {
                                openPanel = 2;
                            }
                        }
                    } //Coop Mode
                    else {
						// In coop, going back from characters hides the panel, opens the store's
						// main navigation and disables this screen.
						activePanel = charPanel.transform;
                        AnimateOut(charPanel.transform, false);
                        
                        openPanel = 2;
                        storePanel.SetActive(true);
                        storePanel.SendMessage("OpenMainNav");
                        storePanel.SendMessage("SetBeenToSquad", false, SendMessageOptions.DontRequireReceiver);
                        this.gameObject.SetActive(false);
                    }
                }
                break;
            case 2: //Opening Abilities Panel || Going Forward
                if (isForward) {
                    // Going forward from abilities shows weapons, then copies the ability IDs held
                    // by abilitiesManager into MissionController.
                    OpenWeapons(isForward);
					PopulateAbilities();
                }//Opening Character Panel || Going backwards
                else {
                    OpenCharacters(isForward);
                }
                break;
            case 3: //Opening Weapons Panel || Going Forward
                if (isForward) {
					bool canContinue = true;
                    // Weapons are committed before the mission scene loads, so MissionController
                    // and the "Weapon N" keys are current.
                    PopulateWeapons();
					//If not battle mode
				if (!isMultiplayerEditor) {
                            //Load Scene
                            LoadManager.Instance.LoadScene(missionCon.levelToLoad, true);
                    }//Else case for multiplayer end of setup
                    else {
                        // At the end of editor setup, stats go to the guardians and the screen
                        // resets to the characters title with both panels moved off-screen.
                        PopulateTGsWithWeapons();
                        transform.parent.GetComponent<MPEItemStore>().OpenMainNav();
                        openPanel = 1;
                        UpdateTitle("CHARACTERS");
						activePanel = charPanel.transform;
                        AnimateOut(weaponsPanel.transform, false);
                        AnimateOut(charPanel.transform, false);
                    }
                    
                }//Opening Abilities Panel || Going Backwards
                else {
                    //If Coop mode
                    if (!isMultiplayerEditor) {
                        // Going back from weapons returns to abilities, or to characters in the
                        // multiplayer editor, and re-commits weapons either way.
                        OpenAbilities(isForward);
                        PopulateWeapons();
                    } else {
                        OpenCharacters(isForward);
                        PopulateWeapons();
                    }
                    
                }
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// titleLabels is ordered characters, abilities, weapons; an unknown name leaves all three
    /// hidden.
    /// </summary>
    void UpdateTitle(string name) {
        foreach (GameObject go in titleLabels) {
            go.SetActive(false);
        }

        switch (name) {
            case "ABILITIES":
                titleLabels[1].SetActive(true);
                break;
            case "WEAPONS":
                titleLabels[2].SetActive(true);
                break;
            case "CHARACTERS":
                titleLabels[0].SetActive(true);
                break;
            default:
                break;
        }
    }

    void OpenAbilities(bool isForward) {
        nextBtn.transform.Find ("Background").GetComponent<UISprite>().spriteName = "btn_next";
        UpdateTitle("ABILITIES");
        // Passes charSlots to the ability panel's UpdateAbilities so the cards are rebuilt before
        // they slide in.
        abilityPanel.SendMessage("UpdateAbilities", charSlots);
        AnimateOut(activePanel.transform, isForward); // to the left
        AnimateIn(abilityPanel.transform);
        activePanel = abilityPanel;
    }

    void OpenWeapons(bool isForward) {
        if (!isMultiplayerEditor) {
            // Outside the editor the next button becomes the start-mission button, since weapons
            // is the last step.
            nextBtn.transform.Find("Background").GetComponent<UISprite>().spriteName = "btn_startMission";
        }
        // Coming from abilities, the weapons panel is first moved to the right off-screen spot so
        // it slides in from the right.
        if (activePanel == abilityPanel) {
            tr_weaponPanel.gameObject.transform.localPosition = new Vector3(panelXLoc, panelYLoc, 0);
        }
        UpdateTitle("WEAPONS");
        AnimateOut(activePanel, isForward); // to the left
        AnimateIn(tr_weaponPanel);
        activePanel = tr_weaponPanel;
        tr_weaponPanel.SendMessage("UpdateStoreItems");
    }

    void OpenCharacters(bool isForward) {
        nextBtn.gameObject.SetActive(true);
        if (activePanel != charPanel) {
            AnimateOut(activePanel.transform, isForward);
        }
        UpdateTitle("CHARACTERS");
        AnimateIn(charPanel.transform);
        activePanel = charPanel.transform;
    }

    /// <summary>
    /// Rebuilds MissionController's character, ability name and customizable lists from the
    /// equipped indices, where a negative index means an empty slot. abilityNames receives one
    /// entry per added character, keeping it aligned with characters.
    /// </summary>
    private void PopulateCharacters() {
        charPanel.SendMessage("ShiftOrder");
        //Insert Character info
        int companionCount = 0;
        int[] charEquippedIndex = charPanel.GetEquippedItems();

        //Insert Customizable info
        int[] custEquippedIndex = customizePanel.GetEquippedItems();

        missionCon.characters.Clear();
        missionCon.abilities.Clear();
        missionCon.abilityNames.Clear();
        missionCon.customizables.Clear();
        foreach (int index in charEquippedIndex) {
            if (index >= 0) {
                missionCon.characters.Add(charPanel.characters[index]);

                //Abilities
                missionCon.abilityNames.Add(charPanel.characters[index].abilityName);

                // "Companion N" keys follow slot position: for equipped [0, 3, -1, 5] with
                // squadSize 4, Companion 1 and Companion 3 are set and Companion 2 is deleted.
                if (missionCon.squadSize > 1 && index != 0 && !missionCon.m_bBattleMode) {
                    PlayerPrefs.SetString("Companion " + companionCount, missionCon.characters[missionCon.characters.Count - 1].itemID);
                    PlayerPrefs.Save();
                    Debug.Log("Setting PlayerPref for Companion " + companionCount + ": " + missionCon.characters[missionCon.characters.Count - 1].itemName);
                }

                companionCount++;
            } else {
                if (missionCon.squadSize > 1) {
                    if (!missionCon.m_bBattleMode) {
                        PlayerPrefs.DeleteKey("Companion " + companionCount);

                    }
                    companionCount++;
                }
            }
        }

        // "Customizable N" keys also follow slot position, set for filled slots and deleted for
        // empty ones.
        int custCount = 0;
        foreach (int custIndex in custEquippedIndex) {
            if (custIndex != -1) {
                missionCon.customizables.Add(customizePanel.customItems[custIndex]);
                PlayerPrefs.SetString("Customizable " + custCount, customizePanel.customItems[custIndex].itemID);
            } else {
                PlayerPrefs.DeleteKey("Customizable " + custCount);
            }
            custCount++;
        }
    }

	private void PopulateAbilities() {
		missionCon.abilities.Clear ();
        
		// Ability IDs are taken in slot order, and each non-empty one is resolved to its catalog
		// item.
		string[] abilityIndeces = abilitiesManager.abilityIDs;
		int count = 0;
		foreach (string index in abilityIndeces) {
			if (index != string.Empty) {
                AbilityItem ability = ItemManager.Instance.GetAbilityByID(index);
				missionCon.abilities.Add(ability);
			}
			count++;
		}
	}

    /// <summary>
    /// Adds every character without a weapon to the EquipError list and returns false if any are
    /// missing; equippedIndex must be at least as long as the character list.
    /// </summary>
    private bool CheckWeapons() {
        bool canContinue = true;
        int slotCount = 0;
        int[] equippedIndex = weaponsPanel.GetEquippedItems();
        GameObject.Find("EquipError").SendMessage("ClearCharacters");
        for (int i = 0; i < missionCon.characters.Count; i++) {
            if (equippedIndex[i] == -1) {
                GameObject.Find("EquipError").SendMessage("AddCharacter", missionCon.characters[i]);
                canContinue = false;
            }
        }

        return canContinue;
    }

    private void PopulateWeapons() {
        weaponsPanel.SendMessage("ShiftOrder");
        missionCon.weapons.Clear();
        int counter = 0;

        // "Weapon N" counts only equipped weapons, so keys stay contiguous: equipped [2, -1, 4]
        // gives Weapon 0 and Weapon 1, and the weapons list loses slot alignment.
        int[] equippedIndex = weaponsPanel.GetEquippedItems();
        foreach (int index in equippedIndex) {
            
            if (index != -1) {
                //Set Weapon
                if (!missionCon.m_bBattleMode) {
                    PlayerPrefs.SetString("Weapon " + counter, weaponsPanel.GetItemPrefabName(index));
                    PlayerPrefs.Save();
                }
                Debug.Log("Setting PlayerPref for Weapon: " + weaponsPanel.GetItemPrefabName(index));

                missionCon.weapons.Add(weaponsPanel.weapons[index]);
                counter++;
            }
        }
    }

    private void PopulateTGsWithWeapons() {
        TimeGuardianEnemy[] tgs = GameObject.Find("Enemies").GetComponentsInChildren<TimeGuardianEnemy>();
        //For all the equipped characters
        for (int e = 0; e < charPanel.equippedIndex.Length; e++) {
            if (charPanel.equippedIndex[e] >= 0) {
                for (int i = 0; i < tgs.Length; i++) {
                    //If the character name is equal to
                    if (charPanel.characters[charPanel.equippedIndex[e]].prefabName.ToLower() == tgs[i].gameObject.name.Split('_')[0].ToLower()) {
                        tgs[i].m_MaxHealth = charPanel.characters[charPanel.equippedIndex[e]].maxHealth;

                        //Weapons
                        if (weaponsPanel.equippedIndex[e] >= 0) {
                            tgs[i].SetWeaponByName (weaponsPanel.weapons[weaponsPanel.equippedIndex[e]].itemName, true);

                            tgs[i].SetWeaponDamage(weaponsPanel.weapons[weaponsPanel.equippedIndex[e]].damage);
                            tgs[i].SetWeaponRange(weaponsPanel.weapons[weaponsPanel.equippedIndex[e]].range);
                            tgs[i].SetWeaponFireRate(weaponsPanel.weapons[weaponsPanel.equippedIndex[e]].fireRate);
                            tgs[i].SetWeaponLevel(weaponsPanel.weapons[weaponsPanel.equippedIndex[e]].curLevel);
                        }
                    }
                }
            }
        }

        PlaceTGs();
    }

    /// <summary>
    /// A guardian at x == 0 counts as not placed: squad members there are placed anew, and
    /// non-members off zero get their grid squares freed and are moved to the origin.
    /// </summary>
    private void PlaceTGs() {
        TimeGuardianEnemy[] tgs = GameObject.Find("Enemies").GetComponentsInChildren<TimeGuardianEnemy>();

        // One entry per squad slot, with empty slots given an empty string so they match no
        // guardian name.
        string[] tgInSquad = new string[4];
        for (int j = 0; j < charPanel.equippedIndex.Length; j++) {
            if (charPanel.equippedIndex[j] >= 0) {
                tgInSquad[j] = charPanel.characters[charPanel.equippedIndex[j]].prefabName.ToLower();
            } else {
                tgInSquad[j] = string.Empty;
            }
        }

        for (int i = 0; i < tgs.Length; i++) {
            bool found = false;
            for (int j = 0; j < tgInSquad.Length; j++) {
                if (tgs[i].gameObject.name.Split(new string[] { "_" }, System.StringSplitOptions.None)[0].ToLower() == tgInSquad[j].ToLower()) {
                    found = true;
                    break;
                }
            }

            if (found) {
                if (tgs[i].transform.position.x == 0) {
                    Debug.Log("Placing in a new location");
                    MPEStoreObjectRef.instance.PlaceNewTimeGuardian(tgs[i].GetComponent<MPEStructureItem>());
                } else {
                    Debug.Log(tgs[i].gameObject.name + " is already on the map. Next");
                }
            } else {
                if (tgs[i].transform.position.x != 0) {
                    MPEController.instance.grid.EmptyGridSquares(tgs[i].transform.position.x, tgs[i].transform.position.z, tgs[i].GetComponent<MPEObject>());
                    tgs[i].transform.position = Vector3.zero;
                }
            }
        }

    }

    private void ToggleNextButton() {
        // AnimateIn calls this at the start and again on completion, so the next button is
        // disabled for the one-second slide.
        nextBtn.collider.enabled = !nextBtn.collider.enabled;
    }

    /// <summary>
    /// Slides a panel off-screen over one second, to x = -1200 when isLeft is true and to +1200
    /// otherwise.
    /// </summary>
    void AnimateOut(Transform activePanel, bool isLeft) {
        if (isLeft) {
            tween = HOTween.To(activePanel, 1f, "localPosition", new Vector3(-panelXLoc, panelYLoc, 0));
        } else {
            tween = HOTween.To(activePanel, 1f, "localPosition", new Vector3(panelXLoc, panelYLoc, 0));
        }
    }

    void AnimateIn(Transform newPanel) {
        // Showing the character panel resets the step to 1.
        if (newPanel == charPanel) {
            openPanel = 1;
        }
        ToggleNextButton();
        tween = HOTween.To(newPanel, 1f,
                            new TweenParms().Prop("localPosition", new Vector3(0, panelYLoc, 0)).OnComplete(ToggleNextButton)
                            );
        // Optional message telling the incoming panel to refresh its items.
        newPanel.SendMessage("SetUpdateItems", true, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Loads the settings prefab from Resources and adds a new instance under the HUD camera at
    /// zero local position and unit scale on each call.
    /// </summary>
    public void OpenOptions() {
        GameObject settingsObj = Resources.Load("HUD/SettingsPanel") as GameObject;
        GameObject settingsPanel = Instantiate(settingsObj, Vector3.zero, Quaternion.identity) as GameObject;
        settingsPanel.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        settingsPanel.transform.localPosition = Vector3.zero;
        settingsPanel.transform.localScale = Vector3.one;
    }
}
