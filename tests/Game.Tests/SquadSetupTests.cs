/*
 * Builds the squad setup scene by hand and walks it through its three steps: characters, then
 * abilities, then weapons. Scene creates the slots, platforms, panels and SquadSetupManager, and
 * shares the MissionController in m_Con, so assertions can read the chosen squad. Tests click Next
 * and Back, stepping 40 frames so the panel moves can finish. They check the MissionController
 * lists, the saved PlayerPrefs and the scene that loads last. Further tests cover slot purchase,
 * the Back step out of a raid, and the base-editor variant, where the squad panel sits inside an
 * MPEItemStore.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The squad setup screen, characters → abilities → weapons → the mission.
/// </summary>
public class SquadSetupTests : GameTest
{
	/// <summary>
	/// The MissionController set up by the latest Scene call. Its characters, abilities and weapons
	/// lists hold what the squad screen chose.
	/// </summary>
	MissionController m_Con;
	/// <summary>
	/// The four character slots, in order. Slot i is enabled only when squadSize is larger than i
	/// or after it is bought.
	/// </summary>
	GameObject[] m_Slots = new GameObject[4];
	GameObject m_Store;

	/// <summary>The store panel's part here: it opens its main navigation when squad setup goes back to it.</summary>
	class StoreNav : MonoBehaviour
	{
		/// <summary>
		/// Set when the squad screen returns to the store, which lets the Back test see the
		/// handoff.
		/// </summary>
		public bool opened;

		/// <summary>
		/// Private and called only by name, the way Unity messages reach a component.
		/// </summary>
		void OpenMainNav()
		{
			opened = true;
		}
	}

	/// <summary>A character model as the squad screen loads it: animated, with a weapon slot.</summary>
	static void CharacterPrefab(string prefabName)
	{
		// The prefab is stored under "Characters/" + prefabName, where the squad screen loads it.
		// Its child tagged WeaponSlot is where the equipped weapon model goes.
		GameObject prefab = Host.CreatePrefab(prefabName);
		prefab.AddComponent<Animation>();
		GameObject weaponSlot = Host.CreatePrefab("WeaponSlot");
		weaponSlot.tag = "WeaponSlot";
		weaponSlot.transform.parent = prefab.transform;
		Host.SetPrefab("Characters/" + prefabName, prefab);
	}

	static T Panel<T>(string name, GameObject parent) where T : SquadPanelManager
	{
		// An empty storeItems array gives a panel with no store tiles. These tests equip items by
		// index instead.
		T panel = Child(name, parent).AddComponent<T>();
		panel.storeItems = new SquadItemManager[0];
		return panel;
	}

	/// <summary>Unity's part of the squad setup scene: platforms, character slots, the three panels and the squad
	/// panel (in the base editor, inactive under its store).</summary>
	SquadSetupManager Scene(int squadSize, GameObject store = null)
	{
		// squadSize decides how many slots start open, and levelToLoad is the scene that the last
		// Next is expected to load.
		m_Con = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		m_Con.squadSize = squadSize;
		m_Con.levelToLoad = "Level 1-2";
		CharacterPrefab("Ninja");
		CharacterPrefab("BlackBeard");

		GameObject root = Inactive("SquadSetup");
		for (int i = 0; i < 4; i++)
		{
			m_Slots[i] = Child("CharacterSlot_" + i, root);
			// Colliders start disabled, so only the squad screen can open a slot.
			m_Slots[i].AddComponent<BoxCollider>().enabled = false;
			GameObject platform = Child("platform_" + i, root);
			platform.AddComponent<MeshRenderer>();
			platform.AddComponent<UISprite>();
			Child("MO_SquadSetupPlatformLightV02", platform);
		}
		CharacterPanelManager chars = Panel<CharacterPanelManager>("CharacterPanel", root);
		WeaponPanelManager weapons = Panel<WeaponPanelManager>("WeaponsPanel", root);
		CustomizePanelManager custom = Panel<CustomizePanelManager>("CustomizePanel", root);
		SquadSetupAbilityManager abilities = Child("Abilities", root).AddComponent<SquadSetupAbilityManager>();
		abilities.abilitySlots = new GameObject[4];
		abilities.abilityIDs = new[] { "", "", "", "" };
		for (int i = 0; i < 4; i++)
		{
			GameObject slot = abilities.abilitySlots[i] = Child("AbilitySlot" + i, abilities.gameObject);
			Child("costBackground", Child("Buy_soft-" + i, slot)).AddComponent<UISprite>();
			Child("LevelLabel", slot).AddComponent<UILabel>();
			Child("Lock", slot);
			Child("CharSprite", slot).AddComponent<UISprite>();
			Child("NameLabel", slot).AddComponent<UILabel>();
		}
		m_Store = Child("StorePanel", root);
		m_Store.AddComponent<StoreNav>();

		// With a store given, the panel lives under it and stays inactive until the store opens
		// it. isMultiplayerEditor selects the base-editor behaviour.
		SquadSetupManager squad = Inactive("SquadPanel", store ?? root).AddComponent<SquadSetupManager>();
		squad.isMultiplayerEditor = store != null;
		abilities.squadSetup = squad;
		squad.charPanel = chars;
		squad.weaponsPanel = weapons;
		squad.customizePanel = custom;
		squad.abilitiesManager = abilities;
		squad.tr_weaponPanel = weapons.transform;
		squad.abilityPanel = abilities.transform;
		squad.storePanel = m_Store;
		squad.charSlots = m_Slots;
		squad.nextBtn = Child("Next", squad.gameObject);
		squad.nextBtn.AddComponent<BoxCollider>();
		Child("Background", squad.nextBtn).AddComponent<UISprite>();
		squad.purchaseSquadSlots = new GameObject[] { Child("purchaseSquadSlot_1", root), Child("purchaseSquadSlot_2", root), Child("purchaseSquadSlot_3", root) };
		squad.titleLabels = new GameObject[] { Child("CharactersTitle", root), Child("AbilitiesTitle", root), Child("WeaponsTitle", root) };
		squad.goldText = Child("Gold", root).AddComponent<UILabel>();
		squad.orbText = Child("DarkMatter", root).AddComponent<UILabel>();
		squad.timeGemText = Child("TimeGems", root).AddComponent<UILabel>();
		root.SetActive(true);
		squad.gameObject.SetActive(store == null);
		// Two frames let the panels initialise before the test clicks.
		Host.Step(2);
		return squad;
	}

	[Fact]
	public void ChosenSquadIsSavedPutOnMissionControllerAndTheMissionLoads()
	{
		// The pref keys are set before Scene, so the screen finds them when it starts.
		PlayerPrefs.SetInt("TG_002", 1);
		PlayerPrefs.SetInt("W001", 1);
		PlayerPrefs.SetInt("W002", 1);
		SquadSetupManager squad = Scene(2);
		CharacterPanelManager chars = squad.charPanel;
		// Retro already fills slot 0. Blackbeard goes into slot 1, and 40 frames let the model
		// load.
		chars.EquipItem(chars.GetIndexByName("Blackbeard"), m_Slots[1].transform);
		Host.Step(40);

		Click(squad, "Next");
		Host.Step(40);
		Assert.True(squad.titleLabels[1].activeSelf);
		// The first Next saves the characters in slot order and moves to abilities. Slot 1's
		// companion is saved as "Companion 1" = "TG_002".
		Assert.Equal(new[] { "Retro", "Blackbeard" }, m_Con.characters.ConvertAll(c => c.itemName));
		Assert.Equal("TG_002", PlayerPrefs.GetString("Companion 1"));
		Click(squad, "Next");
		Host.Step(40);
		Assert.Equal(new[] { "Black Hole", "Cannon Barrage" }, m_Con.abilities.ConvertAll(a => a.itemName));
		// On the last step, the Next button's sprite becomes the start-mission button.
		Assert.Equal("btn_startMission", squad.nextBtn.transform.Find("Background").GetComponent<UISprite>().spriteName);
		Click(squad, "Next");
		Host.Step();

		// The last Next saves each slot's weapon under "Weapon i" and hands "Level 1-2" to
		// LoadManager, which then opens LoadingScene.
		Assert.Equal(new[] { "Laser Rifle", "Pistol" }, m_Con.weapons.ConvertAll(w => w.itemName));
		Assert.Equal("LaserRifle 1", PlayerPrefs.GetString("Weapon 0"));
		Assert.Equal("Pistol", PlayerPrefs.GetString("Weapon 1"));
		Assert.Equal("Level 1-2", LoadManager.Instance.ScenetoLoad);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void SquadSlotIsUnlockedAndBackStepsToTheStore()
	{
		SquadSetupManager squad = Scene(2);
		// With squadSize 2, slots 0 and 1 start open and slot 2 starts locked, with no platform
		// light.
		Assert.True(m_Slots[1].collider.enabled);
		Assert.False(m_Slots[2].collider.enabled);
		Assert.False(GameObject.Find("platform_2/MO_SquadSetupPlatformLightV02"));
		// The second purchase button opens slot 2: its collider turns on, the button hides and the
		// platform shows "activePlatform".
		Click(squad, "purchaseSquadSlot_2");
		Assert.True(m_Slots[2].collider.enabled);
		Assert.False(squad.purchaseSquadSlots[1].activeSelf);
		Assert.Equal("activePlatform", GameObject.Find("platform_2").GetComponent<UISprite>().spriteName);
		GameObject hudCamera = new GameObject("HUD Camera");
		hudCamera.tag = "HUDCamera";
		// Options puts a SettingsPanel under the object tagged HUDCamera, at unit scale.
		Click(squad, "Options");
		Assert.Equal(Vector3.one, hudCamera.transform.Find("SettingsPanel(Clone)").localScale);

		Click(squad, "Next");
		Host.Step(40);
		Click(squad, "Next");
		Host.Step(40);
		// Back steps through the panels in reverse: weapons to abilities, then abilities to
		// characters, which returns to y = -404.
		Click(squad, "Back");
		Host.Step(40);
		Assert.True(squad.titleLabels[1].activeSelf);
		Click(squad, "Back");
		Host.Step(40);
		Assert.True(squad.titleLabels[0].activeSelf);
		Assert.Equal(new Vector3(0, -404, 0), squad.charPanel.transform.localPosition);
		// Back from the characters step hides the squad screen, calls OpenMainNav on the store
		// panel, and loads no scene.
		Click(squad, "Back");
		Host.Step();
		Assert.True(m_Store.GetComponent<StoreNav>().opened);
		Assert.False(squad.gameObject.activeSelf);
		Assert.Equal("", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BackOnTheRaidSquadAbandonsTheRaid()
	{
		PlayerIOClient.BigDB.ResetAll();
		ServerController server = Make<ServerController>("ServerController");
		Host.Step();
		// Marks the raided player's row as under attack, as a raid in progress would.
		server.m_Client.BigDB.LoadOrCreate("PlayerLevel", "Rival", delegate(PlayerIOClient.DatabaseObject row)
		{
			row.Set("isBeingAttacked", true);
			row.Save();
		});
		server.RaidingKey = "Rival";
		server.isRaiding = true;
		SquadSetupManager squad = Scene(1);
		// A time raid changes what Back means: it ends the raid instead of going back to the
		// store.
		m_Con.m_bTimeRaid = true;

		Click(squad, "Back");
		Host.Step();
		// The row is read again after Back. Its flag must be cleared, the raid state dropped, an
		// ad requested and "MP Editor" queued to load.
		server.m_Client.BigDB.Load("PlayerLevel", "Rival", delegate(PlayerIOClient.DatabaseObject row)
		{
			Assert.False(row.GetBool("isBeingAttacked"));
		});
		Assert.False(server.isRaiding);
		Assert.True(server.showAd);
		Assert.Equal("MP Editor", LoadManager.Instance.ScenetoLoad);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TimeGuardiansChosenInTheBaseEditorArePlacedOnTheMap()
	{
		PlayerPrefs.SetInt("TG_002", 1);
		PlayerPrefs.SetInt("W001", 1);
		PlayerPrefs.SetInt("W002", 1);
		// Starts from the base editor, which places BlackBeard_MP among its enemies.
		BaseTests.EnterBase();
		MPEItemStore store = GameObject.Find("Store").GetComponent<MPEItemStore>();
		SquadSetupManager squad = Scene(1, store.gameObject);
		// Points the store's time-guardian button at this squad panel.
		Set(store, "tgEquipPanel", squad);
		GameObject blackbeard = GameObject.Find("Enemies/BlackBeard_MP");

		// Blackbeard is left out of the squad: he leaves the map.
		Click(store, "TimeGuardians");
		Host.Step(40);
		Click(squad, "Next");
		Host.Step(40);
		Assert.True(squad.titleLabels[2].activeSelf);
		Click(squad, "Next");
		Host.Step();
		// Once Blackbeard is left out of the squad, he is moved to the origin, and the panel
		// closes.
		Assert.Equal(Vector3.zero, blackbeard.transform.position);
		Assert.False(squad.gameObject.activeSelf);

		// Taken into the squad, he is placed again, with his weapon's stats.
		Click(store, "TimeGuardians");
		Host.Step(40);
		squad.charPanel.EquipItem(squad.charPanel.GetIndexByName("Blackbeard"), m_Slots[1].transform);
		Click(squad, "Next");
		Host.Step(40);
		Click(squad, "Next");
		Host.Step();
		Assert.NotEqual(0f, blackbeard.transform.position.x);
		// His placed copy takes its damage_MP from the Pistol he carries. The base editor scene
		// stays loaded.
		Assert.Equal(ItemManager.Instance.GetWeaponByName("Pistol").damage, blackbeard.GetComponent<TimeGuardianEnemy>().damage_MP);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}
}
