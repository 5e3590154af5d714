/*
 * HudSceneTest builds a mission scene when the level loads: cameras, a HUD with currency labels,
 * ability bars, an objective popout, a squad of Player objects and a Combat Manager. It registers
 * the pickup, need-more and popout prefabs beforehand. MissionShopTests adds the side-arm bar and
 * the store panel prefab, opens the store from the HUD and checks charging, refusal and how bought
 * items reach the squad. ReviveTests adds a revive panel prefab and a revive icon tied to the last
 * squad member, then downs members with TakeDamage to check the paid, declined and need-more
 * paths. Subclasses add their own objects either after BuildMission returns or through its more
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Unity's part of a mission scene for the HUD's panels: the cameras, the HUD, the squad (walking
/// left off), the Combat Manager and the pickup and need-more prefabs.
/// </summary>
public abstract class HudSceneTest : GameTest
{
	/// <summary>
	/// m_Con is read before the level loads; the other fields are filled by the scene builder
	/// during the load.
	/// </summary>
	protected MissionController m_Con;
	protected HUDManager m_Hud;
	protected CombatManager m_Combat;
	protected GameObject m_HudCamera;
	/// <summary>
	/// Index 0 is the leader, tagged "Player"; later entries are companions.
	/// </summary>
	protected List<GameObject> m_Squad = new List<GameObject>();

	/// <summary>
	/// Each pickup prefab carries both its own component and a Pickup, so the shop fact can find
	/// dropped packages by the Pickup type.
	/// </summary>
	static GameObject Pool(string name, System.Type kind)
	{
		GameObject prefab = Host.CreatePrefab(name);
		prefab.AddComponent(kind);
		prefab.AddComponent<Pickup>();
		return prefab;
	}

	/// <summary>A banner of the HUD: slides in, then fades.</summary>
	static GameObject PopoutPrefab()
	{
		GameObject prefab = Host.CreatePrefab("ObjectivePopout");
		prefab.AddComponent<PopoutUpdater>();
		Child<UILabel>("ObjectiveType", prefab);
		// The revive fact later reads ObjectiveText from a clone of this prefab under the popout's
		// Anchor.
		Child<UILabel>("ObjectiveText", prefab).font = Child<UIFont>("Font", prefab);
		Child<UISprite>("missionSprite", prefab);
		Child("darkBackground", prefab);
		return prefab;
	}

	/// <summary>Loads the mission scene: built (with more, the test's own objects) when Unity loads it.</summary>
	protected void BuildMission(string level, int squadSize, System.Action more = null)
	{
		// The prefabs are registered before the level builder is set, so they can be loaded by the
		// time the level's objects start.
		Host.SetPrefab("Pickups/Pickup_Antimatter", Pool("Pickup_Antimatter", typeof(Antimatter)));
		Host.SetPrefab("Pickups/Pickup_GoldCoin", Pool("Pickup_GoldCoin", typeof(GoldCoin)));
		SquadStoreTests.NeedMorePrefab();
		Host.SetPrefab("HUD/ObjectivePopout", PopoutPrefab());
		// Taken from the GameManager's mission controller object, which exists before this level
		// is loaded.
		m_Con = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		// The delegate runs when Unity loads the level; LoadLevel followed by three Steps lets the
		// new objects start and settle.
		Host.SetScene(level, delegate
		{
			Camera cam = Make<Camera>("Main Camera");
			cam.tag = "MainCamera";
			cam.gameObject.AddComponent<CameraFollow>();
			cam.gameObject.AddComponent<TerrainInput>();
			m_HudCamera = new GameObject("HUD Camera");
			m_HudCamera.tag = "HUDCamera";
			Child("parentAnchor", m_HudCamera);
			new GameObject("ObjManager");
			GameObject bars = Child("AbilityPanel", m_HudCamera);
			// Four ability panels, "Ability0" to "Ability3", under AbilityPanel.
			for (int slot = 0; slot < 4; slot++)
			{
				Child<UIPanel>("Ability" + slot, bars);
			}
			// The popout is built inactive so that its parentAnchor, the "Anchor" child, is set
			// before its manager starts; the failed-mission banner appears under that Anchor.
			GameObject popout = Inactive("ObjectivePopout", m_HudCamera);
			popout.AddComponent<ObjectivePopoutManager>().parentAnchor = Child("Anchor", popout).transform;
			popout.SetActive(true);

			GameObject hud = Inactive("HUD", m_HudCamera);
			m_Hud = hud.AddComponent<HUDManager>();
			m_Hud.goldLabel = Child<UILabel>("Gold", hud);
			m_Hud.dmLabel = Child<UILabel>("DarkMatter", hud);
			m_Hud.tgLabel = Child<UILabel>("TimeGems", hud);
			// Gold and dark matter start at "0" on the HUD; the time-gem label gets no text here.
			m_Hud.goldLabel.text = m_Hud.dmLabel.text = "0";
			m_Hud.treasures = Child("Treasures", hud);
			m_Hud.currencyGO = Child("Currency", hud);
			hud.SetActive(true);

			// Slot 0 is "Ninja", tagged Player, and the others are "Ninja Companion n", tagged
			// Companions. Each has its AstarAI disabled, its own target, and a Player whose slotID
			// matches the slot.
			for (int slot = 0; slot < squadSize; slot++)
			{
				GameObject ninja = new GameObject(slot == 0 ? "Ninja" : "Ninja Companion " + slot);
				ninja.tag = slot == 0 ? "Player" : "Companions";
				AstarAI ai = ninja.AddComponent<AstarAI>();
				ai.enabled = false;
				ai.target = new GameObject("Target " + slot).transform;
				ninja.AddComponent<Player>().slotID = slot;
				m_Squad.Add(ninja);
			}
			m_Combat = Make<CombatManager>("Combat Manager");
			// The optional callback runs last, inside the level build, so test objects can use
			// m_Squad and m_HudCamera.
			if (more != null)
			{
				more();
			}
		});
		Application.LoadLevel(level);
		Host.Step(3);
	}
}

/// <summary>
/// The in-mission shop.
/// </summary>
public class MissionShopTests : HudSceneTest
{
	MissionStoreManager m_Store;

	/// <summary>
	/// Builds a store list with the given number of slots. Each slot is a MissionStoreItem pointing
	/// back at the manager, with highlight, image, name, cost, quantity and uses children; the
	/// facts click a slot's "Purchase" and "Info" and read its quantity label.
	/// </summary>
	static MissionStorePanelManager List(string name, GameObject store, MissionStoreManager manager, int slots)
	{
		MissionStorePanelManager list = Child<MissionStorePanelManager>(name, store);
		list.storeSlots = new MissionStoreItem[slots];
		for (int i = 0; i < slots; i++)
		{
			MissionStoreItem item = list.storeSlots[i] = Child<MissionStoreItem>("Slot_" + i, list.gameObject);
			item.shopManager = manager;
			Child<UISprite>("itemHighlight", item.gameObject);
			item.imageSprite = Child<UISprite>("Image", item.gameObject);
			item.itemLabel = Child<UILabel>("Name", item.gameObject);
			item.costLabel = Child<UILabel>("Cost", item.gameObject);
			item.quantity = Child<UILabel>("Quantity", item.gameObject);
			item.usesCircle = Child<UISprite>("Uses", item.gameObject);
		}
		return list;
	}

	/// <summary>The mission with its side-arm bar; the store prefab the HUD's "Store" button opens.</summary>
	void Scene()
	{
		// Level 1-2 with one squad member. The side-arm bar is added after the level is built and
		// holds three AbilityHandler slots, each with a "Uses" label.
		BuildMission("Level 1-2", 1);
		GameObject bar = Inactive("SideArms", m_HudCamera);
		Child("Store", bar);
		SideArmManager sideArms = bar.AddComponent<SideArmManager>();
		sideArms.container = Child<UIGrid>("Grid", bar).transform;
		sideArms.sideArmSlots = new AbilityHandler[3];
		for (int i = 0; i < 3; i++)
		{
			sideArms.sideArmSlots[i] = Child<AbilityHandler>("SideArm" + i, sideArms.container.gameObject);
			Child<UILabel>("Uses", sideArms.sideArmSlots[i].gameObject);
		}
		bar.SetActive(true);
		// The store prefab is registered before the HUD's Store click spawns it; the panel is then
		// found under the name "MissionStorePanel".
		StorePrefab();
		Host.Step();

		Click(m_Hud, "Store");
		m_Store = GameObject.Find("MissionStorePanel").GetComponent<MissionStoreManager>();
	}

	/// <summary>The store panel the HUD's "Store" button opens: side arms and boosts, totals, info window.</summary>
	internal static void StorePrefab()
	{
		GameObject prefab = Host.CreatePrefab("MissionStorePanel");
		prefab.AddComponent<UIPanel>();
		MissionStoreManager store = prefab.AddComponent<MissionStoreManager>();
		store.weaponsList = List("Weapons", prefab, store, 3);
		store.powerupsList = List("Powerups", prefab, store, 2);
		store.totalDMLabel = Child<UILabel>("TotalDM", prefab);
		store.totalGoldLabel = Child<UILabel>("TotalGold", prefab);
		store.infoWindow = Child("Info", prefab);
		store.itemInfoLabel = Child<UILabel>("InfoLabel", prefab);
		// mainNav is an empty array, so the panel has no main navigation objects.
		store.mainNav = new GameObject[0];
		Host.SetPrefab("HUD/MissionStorePanel", prefab);
	}

	[Fact]
	public void CartIsChargedAndHandedToTheSquad()
	{
		// With 1000 of each currency, two of weapon slot 0 and one of powerup slot 1 total 600
		// dark matter and 800 gold, so after Buy the saved inventory is 1000 − 600 = 400 and 1000
		// − 800 = 200.
		ItemManager.Instance.AddDarkMatter(1000);
		ItemManager.Instance.AddGold(1000);
		Scene();
		// While the store is open Time.timeScale is 0; Buy closes the panel and restores it to 1.
		Assert.Equal(0f, Time.timeScale);
		Click(m_Store.weaponsList.storeSlots[0], "Purchase");
		Click(m_Store.weaponsList.storeSlots[0], "Purchase");
		Click(m_Store.powerupsList.storeSlots[1], "Purchase");
		Assert.Equal("600", m_Store.totalDMLabel.text);
		Assert.Equal("800", m_Store.totalGoldLabel.text);
		Assert.Equal("2", m_Store.weaponsList.storeSlots[0].quantity.text);

		Click(m_Store, "Buy");
		// The packages are collected right after Buy and before the Step; the loop below skips any
		// that Unity already reports as destroyed.
		Object[] packages = Object.FindObjectsOfType(typeof(Pickup));
		Host.Step();
		Assert.Equal(400, PlayerPrefs.GetInt("InvDarkMatter"));
		Assert.Equal(200, PlayerPrefs.GetInt("InvGold"));
		Assert.Null(GameObject.Find("MissionStorePanel"));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal("400", m_Hud.dmLabel.text);

		// The squad leader walks over the two dropped packages.
		Assert.Equal(2, packages.Length);
		foreach (Pickup pickup in packages)
		{
			if (pickup != null)
			{
				m_Squad[0].transform.position = pickup.transform.position;
				Host.Step();
			}
		}
		// Walking over both packages sets doubleRewards on the combat manager and gives one side
		// arm, a Grenade, whose first bar slot shows 2 uses, matching the quantity of 2 bought.
		Assert.True(Get<bool>(m_Combat, "doubleRewards"));
		MissionItem grenade = Assert.Single(m_Con.sideArms);
		Assert.Equal("Grenade", grenade.itemName);
		AbilityHandler button = GameObject.Find("SideArm0").GetComponent<AbilityHandler>();
		Assert.Equal("2", button.GetComponentInChildren<UILabel>().text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NotEnoughCurrencyRefusesTheCart()
	{
		// With 300 gold and no dark matter, Buy on an empty cart opens no need-more panel. Info on
		// weapon slot 1 fills the info label, and Close hides the window again.
		ItemManager.Instance.AddGold(300);
		Scene();
		Click(m_Store, "Buy");
		Assert.Null(GameObject.Find("NeedMorePanel"));
		Click(m_Store.weaponsList.storeSlots[1], "Info");
		Assert.Equal("Freezes the enemies near it.", m_Store.itemInfoLabel.text);
		Click(m_Store, "Close");
		Assert.False(m_Store.infoWindow.activeSelf);

		// Weapon slot 1 is paid in dark matter, so Buy shows "Not Enough Dark Matter", charges
		// nothing and keeps the item in purchasedItems.
		Click(m_Store.weaponsList.storeSlots[1], "Purchase");
		Click(m_Store, "Buy");
		NeedMoreManager needMore = GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>();
		Assert.Equal("Not Enough Dark Matter", needMore.header.text);
		Assert.Equal(300, ItemManager.Instance.GetGold());
		Assert.Single(m_Store.purchasedItems);
		Object.Destroy(needMore.gameObject);
		Host.Step();

		// After Back and a reopen, the slot's quantity reads "0" again. With 1000 dark matter
		// added, the gold-priced powerup still fails with "Not Enough Gold" and no dark matter is
		// taken.
		Click(m_Store.weaponsList.storeSlots[1], "Purchase");
		Click(m_Store, "Back");
		Host.Step();
		ItemManager.Instance.AddDarkMatter(1000);
		Click(m_Hud, "Store");
		m_Store = GameObject.Find("MissionStorePanel").GetComponent<MissionStoreManager>();
		Click(m_Store.powerupsList.storeSlots[0], "Purchase");
		Click(m_Store, "Buy");
		Assert.Equal("Not Enough Gold", GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>().header.text);
		Assert.Equal("0", m_Store.weaponsList.storeSlots[1].quantity.text);
		Assert.Equal(1000, ItemManager.Instance.GetDarkMatter());
		Assert.Empty(Host.Errors);
	}
}

/// <summary>
/// A fallen squad member revived for 5000 dark matter, or the revive declined.
/// </summary>
public class ReviveTests : HudSceneTest
{
	ReviveIconHandle m_Icon;

	/// <summary>
	/// The revive panel prefab is registered before the level loads, and the revive icon is created
	/// inside the level build so it can point at the last squad member, m_Squad[squadSize - 1].
	/// </summary>
	void Scene(int squadSize)
	{
		GameObject prefab = Host.CreatePrefab("RevivePanel");
		prefab.AddComponent<UIPanel>();
		prefab.AddComponent<ReviveManager>().costLabel = Child<UILabel>("Cost", prefab);
		foreach (string button in new[] { "Confirm", "Decline" })
		{
			Child<UISprite>("Background", Child<BoxCollider>(button, prefab).gameObject);
		}
		Host.SetPrefab("HUD/RevivePanel", prefab);
		BuildMission("Level 1-3", squadSize, delegate
		{
			m_Icon = Child<UIPanel>("ReviveIcon", m_HudCamera).gameObject.AddComponent<ReviveIconHandle>();
			m_Icon.player = m_Squad[squadSize - 1];
		});
	}

	/// <summary>
	/// Returns null once no "RevivePanel" object exists, which the facts use to check that the
	/// panel closed.
	/// </summary>
	ReviveManager Panel()
	{
		GameObject panel = GameObject.Find("RevivePanel");
		return panel != null ? panel.GetComponent<ReviveManager>() : null;
	}

	[Fact]
	public void LastMemberDownIsRevivedForDarkMatter()
	{
		// 5200 dark matter covers the 5000 revive: after Confirm 200 remain, the member is alive
		// at 100 health and the ability bar is enabled again.
		ItemManager.Instance.AddDarkMatter(5200);
		Scene(1);
		GameObject ninja = m_Squad[0];
		// TakeDamage of 150 downs the only member; the first ability bar's UIPanel is disabled and
		// the combat manager marks the revive panel as showing.
		ninja.SendMessage("TakeDamage", 150f);
		Host.Step();
		UIPanel abilityBar = m_Con.abilityHandlers[0].GetComponent<UIPanel>();
		Assert.False(abilityBar.enabled);
		Assert.True(m_Combat.revivePanelShowing);

		Click(Panel(), "Confirm");
		Host.Step();
		Assert.Null(Panel());
		Assert.Equal(200, PlayerPrefs.GetInt("InvDarkMatter"));
		Assert.False(ninja.GetComponent<AstarAI>().GetDeathStatus());
		Assert.Equal(100f, Get<float>(ninja.GetComponent<Player>(), "m_Health"));
		Assert.True(abilityBar.enabled);
		Assert.False(m_Combat.revivePanelShowing);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DecliningWithNobodyStandingFailsTheMission()
	{
		Scene(1);
		m_Squad[0].SendMessage("TakeDamage", 150f);
		Host.Step();
		// Declining with the single member down fails the mission: it is not completed, the
		// ability handlers are cleared, the HUD is hidden and the popout shows "Mission Failed".
		Click(Panel(), "Decline");
		Host.Step();
		Assert.Null(Panel());
		Assert.False(m_Con.completedMission);
		Assert.Empty(m_Con.abilityHandlers);
		Assert.False(m_Hud.gameObject.activeSelf);
		Assert.Equal("Mission Failed", GameObject.Find("ObjectivePopout/Anchor/ObjectivePopout(Clone)/ObjectiveText").GetComponent<UILabel>().text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FallenCompanionIsRevivedThroughTheNeedMorePopup()
	{
		// A downed companion opens no panel by itself. The revive icon opens it, and Decline
		// leaves the companion dead with the HUD still shown.
		Scene(2);
		GameObject companion = m_Squad[1];
		companion.SendMessage("TakeDamage", 150f);
		Host.Step();
		Assert.Null(Panel());
		Click(m_Icon, "ReviveIconButton");
		Host.Step();
		Click(Panel(), "Decline");
		Host.Step();
		Assert.Null(Panel());
		Assert.True(m_Hud.gameObject.activeSelf);
		Assert.True(companion.GetComponent<AstarAI>().GetDeathStatus());

		Click(m_Icon, "ReviveIconButton");
		Host.Step();
		// Confirm without dark matter nests a need-more popup inside the panel with a cost of 44;
		// its Buy completes the revive, leaving 0 dark matter and 6 time gems.
		Click(Panel(), "Confirm");
		NeedMoreManager needMore = Panel().GetComponentInChildren<NeedMoreManager>();
		Assert.Equal("Not Enough Dark Matter", needMore.header.text);
		Assert.Equal("44", needMore.costLabel.text);
		Click(needMore, "Buy");
		Host.Step();
		Assert.Null(Panel());
		Assert.False(companion.GetComponent<AstarAI>().GetDeathStatus());
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Assert.Equal(6, ItemManager.Instance.GetTimeGems());
		Assert.Empty(Host.Errors);
	}
}
