/*
 * Shows one ability card per squad slot and lets the player buy the next level of a slot's ability
 * with gold. UpdateAbilities takes the squad slot objects and rebuilds ability names and IDs from
 * the MissionController. It reads each slot's current ability ID from PlayerPrefs, seeding it from
 * the item catalog the first time, and then sets each card's level text, sprites and lock state.
 * HandleClick turns a "Buy_soft-N" button name into purchaseIndex and the matching upgrade item,
 * then either explains why the upgrade is locked or fills the UpgradeWindow. PurchaseUpgrade
 * relies on those two fields, so HandleClick must run before it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SquadSetupAbilityManager : MonoBehaviour {
    // Variables
    public GameObject[] abilitySlots;
    /// <summary>
    /// Current ability item ID per slot, written by UpdateAbilities and PurchaseUpgrade and read by
    /// SquadSetupManager.PopulateAbilities in slot order.
    /// </summary>
    public string[] abilityIDs = new string[4];
    public UILabel upgradeCharLabel;
    public SquadSetupManager squadSetup;
    public GameObject cantUpgrade;

    /// <summary>
    /// Ability names in slot order; each name is also the PlayerPrefs key under which that slot's
    /// current ability ID is stored.
    /// </summary>
    private List<string> abilities = new List<string>();
    private MissionController m_Con;
    /// <summary>
    /// Stays -1 until HandleClick parses a buy button; PurchaseUpgrade indexes abilities and
    /// abilityIDs with it.
    /// </summary>
    private int purchaseIndex = -1;
    private float displayTime = 3.0f;
    private List<CharacterItem> characters = new List<CharacterItem>();
    public GameObject popupDarkener;
    private float timer;
    private UISprite buyButton;
    /// <summary>
    /// Next-level item for the slot chosen in HandleClick, used by OpenConfirmWindow and
    /// PurchaseUpgrade; UpdateAbilities declares a local of the same name that hides it.
    /// </summary>
    private AbilityItem upgradeAbility;


    private void Awake(){

	}

    // Use this for initialization
    private void Start() {
        // UpdateAbilities reads character levels through this reference, so Start must have run
        // before the first refresh.
        m_Con = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
    }

    private void Update() {
    }

    private void PurchaseUpgrade() {
        // The upgraded ID is saved under the ability's name before the refresh below, so
        // UpdateAbilities reads the new level back instead of the old one.
        PlayerPrefs.SetString(abilities[purchaseIndex], upgradeAbility.itemID);
        PlayerPrefs.Save();

        abilityIDs[purchaseIndex] = upgradeAbility.itemID;

        ItemManager.Instance.SpendGold(upgradeAbility.price);

        // Rebuilds every card so the bought slot shows its new level and button state, then
        // refreshes the currency labels after the gold was spent.
        UpdateAbilities(squadSetup.charSlots);

        squadSetup.UpdateCurrency();

        GA.API.Design.NewEvent("Purchase: " + abilities[purchaseIndex] + ": Upgrade: " + upgradeAbility.curLevel);
        FlurryBinding.logEvent("Ability Upgrade: " + abilities[purchaseIndex], false);
    }

    public void UpdateAbilities(GameObject[] charSlots) {
        abilities.Clear();
        // A copy of MissionController.abilityNames, one name per equipped character as
        // PopulateCharacters adds them, so index i lines up with characters[i].
        abilities = new List<string>(GameObject.Find("MissionController").GetComponent<MissionController>().abilityNames);
        characters = GameObject.Find("MissionController").GetComponent<MissionController>().characters;
        //Turn All ability icons on
        foreach (GameObject go in abilitySlots) {
            foreach (Transform tr in go.transform) {
                tr.gameObject.SetActive(true);
            }
            go.SetActive(true);
        }

        //Loop through all character Slots
        for (int i = 0; i < charSlots.Length; i++) {
            //If this time guardian is currently active
            if (i < abilities.Count) {
                //Get ability Information
                string abilityID = string.Empty;
                // On the first visit a slot's default ability ID comes from the catalog and is
                // persisted, so later refreshes and purchases share the same key.
                if (PlayerPrefs.HasKey(abilities[i])) {
                    abilityID = PlayerPrefs.GetString(abilities[i]);
                }
                else {
                    abilityID = ItemManager.Instance.GetAbilityIDByName(abilities[i]);
                    PlayerPrefs.SetString(abilities[i], abilityID);
                    PlayerPrefs.Save();
                }

                abilityIDs[i] = abilityID;
                int charLevel = 0;

                // Character level for slot i, compared with the upgrade's tgLevel requirement in
                // CanBeUpgraded.
                charLevel = m_Con.characters[i].curLevel;

                AbilityItem ability = ItemManager.Instance.GetAbilityByID(abilityID);
                AbilityItem upgradeAbility = ItemManager.Instance.GetAbilityUpgrade(abilityID);

				
                //Check if Can be Upgraded
				if (ability.abilityLevel < ability.maxLevel) 
				{
					// Below the maximum level the buy button shows and the label reads "L" plus
					// the level, e.g. "L2"; at the maximum the button and lock are hidden, "MAX
					// LEVEL" is shown and the achievement is reported on every refresh.
					abilitySlots[i].transform.Find("Buy_soft-" + i).Find ("costBackground").parent.gameObject.SetActive(true);
					
					abilitySlots[i].transform.Find ("LevelLabel").GetComponent<UILabel>().text = "L" + ability.abilityLevel.ToString();
				} else 
				{
					AchievementManager.Instance.ReportPowerUpgradeUnlock();
					abilitySlots[i].transform.Find("Buy_soft-" + i).Find ("costBackground").parent.gameObject.SetActive(false);
					abilitySlots[i].transform.Find ("LevelLabel").GetComponent<UILabel>().text = "MAX LEVEL";
					abilitySlots[i].transform.Find("Lock").gameObject.SetActive(false);
				}
				
                // The chosen button sprite doubles as state: HandleClick later reads
                // "btn_upgrade-locked" to decide between the prompt and the confirm window.
                if (CanBeUpgraded(ability, upgradeAbility, charLevel)) {
                    abilitySlots[i].transform.Find("CharSprite").GetComponent<UISprite>().spriteName = ability.spriteName + "_store";
                    abilitySlots[i].transform.Find("Buy_soft-" + i).Find("costBackground").GetComponent<UISprite>().spriteName = "btn_upgrade";
                    abilitySlots[i].transform.Find("Lock").gameObject.SetActive(false);
                }
                else {
                    abilitySlots[i].transform.Find("CharSprite").GetComponent<UISprite>().spriteName = ability.spriteName + "_store";
                    abilitySlots[i].transform.Find("Buy_soft-" + i).Find("costBackground").GetComponent<UISprite>().spriteName = "btn_upgrade-locked";
                }

                abilitySlots[i].transform.Find("NameLabel").GetComponent<UILabel>().text = ability.shortName;


            }

            //If Time Guardian is not Active
            if (!HasPlayerChild(charSlots[i].transform)) {
                // Cards for slots with no player or companion child are hidden, including slots
                // past the end of the ability list.
                abilitySlots[i].SetActive(false);
            }

        }
    }

    /// <summary>
    /// Looks only at direct children of the slot and matches the tags "Player" or "Companions".
    /// </summary>
    bool HasPlayerChild(Transform root) {
        foreach (Transform child in root) {
            if (child.tag == "Player" || child.tag == "Companions")
                return true;
        }
        return false;
    }

    /// <summary>
    /// Example: ability level 3 of max 5 with an upgrade needing tgLevel 4 returns false for a
    /// level-3 character and true for a level-4 one.
    /// </summary>
    bool CanBeUpgraded(AbilityItem ability, AbilityItem upgradeAbility, int charLevel) {
        if (ability.abilityLevel >= ability.maxLevel)
            return false;

        if (charLevel < upgradeAbility.tgLevel)
            return false;

        return true;
    }

    void HandleClick(string name) {

        // While a tutorial object exists and its level is unfinished, every click here is ignored.
        GameObject tutObj = GameObject.FindGameObjectWithTag("Tutorial");
        if (tutObj != null) {
            TutorialManager tutMan = tutObj.GetComponent<TutorialManager>();
            if (tutMan != null) {
                if (!tutMan.FinishedLevel()) {
                    return;
                }
            }
        }

        // "Buy_soft-2" splits on "-" into the case "Buy_soft" and the slot index 2.
        string buttonName = name.Split(new string[] { "-" }, System.StringSplitOptions.None)[0];
        switch (buttonName) {
            case "Buy_soft":
                purchaseIndex = System.Convert.ToInt16(name.Split(new string[] { "-" }, System.StringSplitOptions.None)[1]);
                upgradeAbility = ItemManager.Instance.GetAbilityUpgrade(abilityIDs[purchaseIndex]);
                // Finds the clicked button by name in the scene and reads the sprite that
                // UpdateAbilities gave it.
                buyButton = GameObject.Find(name).transform.Find("costBackground").GetComponent<UISprite>();
                if (buyButton.spriteName == "btn_upgrade-locked") {
                    cantUpgrade.SetActive(true);
                    // Names the owner and the level it must reach, built from the upgrade item's
                    // fields.
                    upgradeCharLabel.text = "Upgrade " + upgradeAbility.owner + " to level " + upgradeAbility.tgLevel + " to upgrade " + upgradeAbility.itemName;
                }
                else {
                    OpenConfirmWindow();
                }
                break;
            case "Close":
                cantUpgrade.SetActive(false);
                break;
        }
    }

    public void OpenConfirmWindow() {
        GameObject upgradeObject = GameObject.Find("UpgradeWindow");
        UpgradeWindowManager upgradeMan = upgradeObject.GetComponent<UpgradeWindowManager>();
        // Fills the window only when the upgrade item has a name; itemPanel points the window back
        // at this object, and the level passed is the upgrade item's level minus one.
        if (upgradeAbility.itemName != string.Empty) {
            upgradeMan.SetAtlas("Ability");
            upgradeMan.SetItemType("Abilities");
            upgradeMan.itemPanel = this.gameObject;
            upgradeMan.SetSprite(upgradeAbility.spriteName + "_store");
            upgradeMan.SetInfoString(upgradeAbility.upgradeInfo);
            upgradeMan.SetItemName(upgradeAbility.itemName);
            upgradeMan.SetCost(upgradeAbility.price);
            upgradeMan.SetLevel(upgradeAbility.abilityLevel - 1);
            upgradeMan.SetCurrency("Gold");
            upgradeMan.UpdateWindow();
            popupDarkener.SetActive(true);
        }
    }

}
