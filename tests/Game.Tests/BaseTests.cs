/*
 * Tests of the multiplayer base editor. They build the base's building, enemy and HUD prefabs,
 * register a builder for the "MP Editor" scene, and enter it online through EnterBase, which every
 * test calls first. Each test then presses UI buttons, simulates touches and steps frames on the
 * host. It checks the objects in the scene, the singleton currencies in ItemManager and the
 * PlayerLevel row stored on the server. Prefabs are registered under Resources paths before any
 * scene loads, because the scene builder instantiates them from those paths.
 */
using System;
using System.Reflection;
using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// The multiplayer base ("MP Editor"): saved and loaded on the server, editor, shop,
/// building actions, HUD.
/// </summary>
public class BaseTests : GameTest
{
	/// <summary>Puts the wired child of each field under a container of its own (its parent in the scene), and returns the last container.</summary>
	static GameObject Nest(Component c, params string[] fields)
	{
		// Stays null when no field names are given, so the method then returns null.
		GameObject box = null;
		foreach (string field in fields)
		{
			object v = Get<object>(c, field);
			// The field must hold a GameObject or a Component; any other value fails the Component
			// cast.
			Transform t = v is GameObject ? ((GameObject)v).transform : ((Component)v).transform;
			box = new GameObject(field + "Box");
			// The container takes the child's old parent, so the child keeps its place in the
			// hierarchy one level deeper. Each field gets its own container: Nest(info,
			// "cantUpgradeLabel", "upgradeTitle") makes two and returns "upgradeTitleBox".
			box.transform.parent = t.parent;
			t.parent = box.transform;
		}
		return box;
	}

	/// <summary>A building prefab under Resources "Destructible Buildings/name": 10x10 collider, grid
	/// highlight, three levels of stats, a production for collectors.</summary>
	internal static GameObject Building(string name, string tag, UpgradeStatCollection.BuildingType type)
	{
		// The prefab is registered at the end under "Destructible Buildings/" + name, which is the
		// path Place and Resources.Load use.
		GameObject p = Host.CreatePrefab(name);
		p.tag = tag;
		p.AddComponent<BoxCollider>().size = new Vector3(10, 10, 10);
		GameObject hl = new GameObject("Highlight");
		hl.transform.parent = p.transform;
		hl.AddComponent<MeshRenderer>();
		MPEObject item;
		// Obstacles get only removal settings, with no stats or production. The obstacle test
		// checks these values: a removal charges 100 gold, finishes within 62 stepped seconds and
		// awards 40 XP.
		if (tag == "Obstacle")
		{
			MPEObstacle o = p.AddComponent<MPEObstacle>();
			o.removeTime = 60;
			o.removeCost = 100;
			o.currencyType = UpgradeStatCollection.CurrencyCost.Gold;
			o.experienceAwarded = 40;
			item = o;
		}
		else
		{
			// The "Live" child is created before the Find on the next line, which needs it to
			// exist.
			new GameObject("Live").transform.parent = p.transform;
			p.AddComponent<TowerObject>().liveObjects = p.transform.Find("Live").gameObject;
			item = p.AddComponent<MPEStructureItem>();
			((MPEStructureItem)item).highLight = hl;
			UpgradeStatCollection s = p.AddComponent<UpgradeStatCollection>();
			s.bType = type;
			// Economy buildings get level values 4 to 6, and all other types get 1 to 3. Every
			// stat array has three entries, one per level.
			s.Level = type == UpgradeStatCollection.BuildingType.Economy ? new int[] { 4, 5, 6 } : new int[] { 1, 2, 3 };
			s.Health = new float[] { 100, 200, 300 };
			s.TimeToUpgrade = new int[] { 2, 4, 8 };
			s.XP = new int[] { 30, 60, 90 };
			s.Damage = new int[] { 5, 6, 7 };
			s.UpgradeCost = new int[] { 0, 100, 200 };
			s.ProductionRate = new int[] { 3600, 7200, 10800 };
			s.ProductionCap = new int[] { 500, 1000, 1500 };
			s.RequiredLevel = new int[] { 1, 1, 1 };
			s.BoostCost = new int[] { 5, 10, 15 };
			s.upgradeObj = string.Empty;
			p.AddComponent<BuildingProduction>().CostToBuild = 150;
			// The tag decides the currency: "MP_GoldCollector" produces gold and "MP_DMCollector"
			// produces DM.
			if (tag.Contains("Collector"))
			{
				p.AddComponent<ProductionCollection>().pType = tag.Contains("Gold") ? ProductionCollection.ProductionType.Gold : ProductionCollection.ProductionType.DM;
			}
		}
		// itemName is set on the MPEObject base, so both branches get it.
		item.itemName = name;
		Host.SetPrefab("Destructible Buildings/" + name, p);
		return p;
	}

	/// <summary>
	/// Adds one child per widget type, named after that type, then registers the prefab under the
	/// given path.
	/// </summary>
	internal static GameObject Hud(string path, params Type[] widgets)
	{
		GameObject p = Host.CreatePrefab(path);
		foreach (Type w in widgets)
		{
			GameObject c = new GameObject(w.Name);
			c.transform.parent = p.transform;
			c.AddComponent(w);
		}
		Host.SetPrefab(path, p);
		return p;
	}

	/// <summary>The prefabs of the base and its HUD.</summary>
	internal static void Prefabs()
	{
		// The scene places four of these five prefabs. DMCollector_MP appears only when the shop
		// places it.
		Building("TimeMachine_MP", "MP_Base", UpgradeStatCollection.BuildingType.Other);
		Building("CoveredWoodenTower_MP", "MP_Defense", UpgradeStatCollection.BuildingType.Defense);
		Building("GoldCollector_MP", "MP_GoldCollector", UpgradeStatCollection.BuildingType.Economy);
		Building("Rock_MP", "Obstacle", UpgradeStatCollection.BuildingType.Other);
		Building("DMCollector_MP", "MP_DMCollector", UpgradeStatCollection.BuildingType.Economy);
		Hud("HUD/NamePanel", typeof(UILabel));
		// Hud has already registered this object as "NeedMorePanel". It is registered again under
		// "HUD/NeedMorePanel" after its manager is added, so both paths give the same object.
		GameObject needMore = Hud("NeedMorePanel", typeof(UIAnchor));
		Wire(needMore.AddComponent<NeedMoreManager>());
		Host.SetPrefab("HUD/NeedMorePanel", needMore);
		EditorUI();
		foreach (string tg in new string[] { "Ninja_MP", "BlackBeard_MP" })
		{
			// The enemy prefabs are registered under "Characters/". Their highlight object has no
			// parent.
			GameObject p = Host.CreatePrefab(tg);
			p.tag = "Enemies";
			p.AddComponent<BoxCollider>().size = new Vector3(5, 5, 5);
			p.AddComponent<TimeGuardianEnemy>();
			p.AddComponent<MPEStructureItem>().highLight = new GameObject("Highlight");
			Host.SetPrefab("Characters/" + tg, p);
		}
		Hud("HUD/UpgradePanel", typeof(UIFilledSprite), typeof(UILabel));
		GameObject collect = Hud("HUD/MPCollect", typeof(buttonHandler));
		GameObject offset = new GameObject("Offset");
		offset.transform.parent = collect.transform;
		new GameObject("collectType").transform.parent = offset.transform;
		// Builds the hierarchy MPCollect/Offset/collectType, with a UISprite on collectType.
		offset.transform.Find("collectType").gameObject.AddComponent<UISprite>();
		GameObject label = Host.CreatePrefab("MPCollectLabel");
		// AddComponent returns the UILabel, and its transform is the new "Offset" object, which
		// goes under the label prefab.
		new GameObject("Offset").AddComponent<UILabel>().transform.parent = label.transform;
		Host.SetPrefab("HUD/MPCollectLabel", label);
	}

	static GameObject Place(string prefab, Transform parent, Vector3 at)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefab));
		// Names the copy after the last path segment, so objects placed here are found by their
		// plain prefab name. After a reload the tests look objects up with a "(Clone)" suffix
		// instead.
		go.name = prefab.Substring(prefab.LastIndexOf('/') + 1);
		go.transform.parent = parent;
		go.transform.localPosition = at;
		return go;
	}

	/// <summary>The base's UI prefab that MPManager puts under the HUD camera: HUD, selection buttons, info window, shop.</summary>
	static void EditorUI()
	{
		GameObject ui = Host.CreatePrefab("MPEditorUI");
		// This UI is built while it is inactive. The info window, the store and the HUD are
		// switched on only after their fields are wired, so anything Unity runs on activation
		// finds the fields already set.
		GameObject hud = Inactive("MPEditorHUD", ui);
		MPHUDManager hudMan = hud.AddComponent<MPHUDManager>();
		GameObject selectBoxes = Inactive("SelectionBoxes", hud);
		MPESelectedUI select = Set(Wire(selectBoxes.AddComponent<MPESelectedUI>()), "hudMan", hudMan);
		// The eight button objects read from the selection UI's fields are moved under the object
		// of its uiGrid.
		foreach (string button in new string[] { "boost", "info", "upgrade", "cancel", "finishNow", "collect", "confirm", "remove" })
		{
			Get<GameObject>(select, button).transform.parent = Get<UIGrid>(select, "uiGrid").transform;
		}
		MPInfoWindowManager info = Set(Wire(Inactive("InfoWindow", hud).AddComponent<MPInfoWindowManager>()), "SelectionOptions", select);
		Nest(info, "cantUpgradeLabel", "upgradeTitle");
		// Only the container around upgradeCostLabel gets a BoxCollider.
		Nest(info, "upgradeCostLabel").AddComponent<BoxCollider>();
		// This builds one stat bar, StatBars/StatBar, inside the info window. statBars then holds
		// just this one bar.
		GameObject bar = new GameObject("StatBar");
		bar.transform.parent = new GameObject("StatBars").transform;
		bar.transform.parent.parent = info.transform;
		foreach (string part in new string[] { "statIcon", "statName", "currentLevel", "nextLevel" })
		{
			GameObject g = new GameObject(part);
			g.transform.parent = bar.transform;
			// statIcon gets a UISprite, statName a UILabel, and currentLevel and nextLevel each a
			// UISlicedSprite.
			g.AddComponent(part == "statIcon" ? typeof(UISprite) : part == "statName" ? typeof(UILabel) : typeof(UISlicedSprite));
		}
		Set(info, "statBars", new GameObject[] { bar });
		GameObject storeGo = Inactive("Store", ui);
		// The store's item template is ItemTemplate/Item, carrying a collider and an
		// MPStoreItemManager. The shop tests read the store's "itemManagers" list.
		GameObject itemTemp = new GameObject("ItemTemplate");
		itemTemp.transform.parent = storeGo.transform;
		GameObject itemGo = new GameObject("Item");
		itemGo.transform.parent = itemTemp.transform;
		itemGo.AddComponent<BoxCollider>();
		Wire(itemGo.AddComponent<MPStoreItemManager>());
		GameObject equip = Inactive("TGEquip", storeGo);
		MPEItemStore store = storeGo.AddComponent<MPEItemStore>();
		Set(store, "itemTemp", itemTemp);
		Set(store, "tgEquipPanel", equip.AddComponent<SquadSetupManager>());
		Set(store, "tgEquipCamera", new GameObject("TGCamera").AddComponent<Camera>());
		// The equip camera's object is moved under its own container in the UI prefab.
		Get<Camera>(store, "tgEquipCamera").transform.parent = Inactive("TGCameraBox", ui).transform;
		Set(Wire(store), "hudMan", hudMan);
		Nest(store, "confirmShieldLabel");
		hudMan.selectedHandler = select;
		info.gameObject.SetActive(true);
		storeGo.SetActive(true);
		hudMan.selectionBoxes = selectBoxes;
		hudMan.infoWindow = info;
		Set(hudMan, "store", store);
		Set(hudMan, "_leaderBoard", Inactive("Leaderboard", hud).AddComponent<LeaderboardManager>());
		Wire(hudMan);
		hud.SetActive(true);
		Host.SetPrefab("UI/MPEditorUI", ui);

	}

	/// <summary>The "MP Editor" scene: cameras, ground, the default base, the editor controller, the HUD, MPManager.</summary>
	internal static void EditorScene()
	{
		// Root holds the cameras, the ground, the player stats, MPManager and the controller. The
		// Buildings and Enemies containers are created without a parent.
		GameObject root = Inactive("Scene");
		GameObject hudCam = new GameObject("HUDCamera");
		hudCam.tag = "HUDCamera";
		// A mask of 1 << 11 means the HUD camera renders layer 11 only.
		hudCam.AddComponent<Camera>().cullingMask = 1 << 11;
		hudCam.AddComponent<UICamera>();
		GameObject cams = new GameObject("CameraContainer");
		GameObject rot = new GameObject("RotateContainer");
		rot.transform.parent = cams.transform;
		new GameObject("CounterBalance").transform.parent = rot.transform;
		GameObject levelCam = new GameObject("LevelCamera");
		levelCam.transform.parent = rot.transform;
		cams.transform.position = new Vector3(250, 50, 200);
		// The level camera is pitched 90 degrees about x, so it looks straight down. OnScreen
		// relies on this, and its position comes from the container at (250, 50, 200).
		levelCam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
		levelCam.tag = "MainCamera";
		GameObject ground = new GameObject("Ground");
		ground.layer = 8;
		BoxCollider gc = ground.AddComponent<BoxCollider>();
		// A 1000 x 1 x 1000 box centred at y -0.5 has its top face at y 0. It spans x and z from
		// -250 to 750.
		gc.size = new Vector3(1000, 1, 1000);
		ground.transform.position = new Vector3(250, -0.5f, 250);
		foreach (GameObject go in new GameObject[] { hudCam, cams, ground })
		{
			go.transform.parent = root.transform;
		}

		Transform buildings = new GameObject("Buildings").transform;
		Transform enemies = new GameObject("Enemies").transform;
		Place("Destructible Buildings/TimeMachine_MP", buildings, new Vector3(250, 0, 250));
		Place("Destructible Buildings/CoveredWoodenTower_MP", buildings, new Vector3(200, 0, 200));
		Place("Destructible Buildings/GoldCollector_MP", buildings, new Vector3(300, 0, 300));
		Place("Destructible Buildings/Rock_MP", buildings, new Vector3(220, 0, 280));
		Place("Characters/Ninja_MP", enemies, Vector3.zero);
		// BlackBeard's position is asserted again after a reload.
		Place("Characters/BlackBeard_MP", enemies, new Vector3(262.5f, 0, 212.5f));

		GameObject stats = Inactive("PlayerStats", root);
		// The table has twenty entries, from 100 to 2000 in steps of 100. In the HUD test,
		// AddXP(150) raises the shown level from 1 to 2.
		stats.AddComponent<PlayerLevelCollection>().XpPerLevel = new int[] { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900, 2000 };

		Inactive("MPManager", root).AddComponent<MPManager>().isEditor = true;
		GameObject ctrlGo = Inactive("MultiplayerEditorController", root);
		MPEController ctrl = ctrlGo.AddComponent<MPEController>();
		ctrl.camContainer = cams.transform;
		// No Camera was added to LevelCamera above, so one is added here.
		ctrl.levelCam = levelCam.GetComponent<Camera>() ?? levelCam.AddComponent<Camera>();
		ctrl.hudCam = hudCam.GetComponent<Camera>();
		ctrl.buildings = buildings;
		ctrl.enemies = enemies;
		// Obstacles share the Buildings container, which is where Rock_MP is placed.
		ctrl.obstacles = buildings;
		// GridBL stays at the origin and GridTR sits at (500, 0, 500). These two corners and the
		// bounds of 2 to 97 set the placement grid.
		ctrl.gridBL = new GameObject("GridBL").transform;
		ctrl.gridTR = new GameObject("GridTR").transform;
		ctrl.gridTR.position = new Vector3(500, 0, 500);
		ctrl.leftBound = 2;
		ctrl.rightBound = 97;
		ctrl.bottomBound = 2;
		ctrl.topBound = 97;
		ctrl.placement = ctrlGo.AddComponent<PlacementManager>();
		Inactive("MPEStoreObjectRef", root).AddComponent<MPEStoreObjectRef>();

		// The controller is activated before root. The loop then activates each direct child of
		// root, because iterating a Transform visits only its immediate children.
		ctrlGo.SetActive(true);
		root.SetActive(true);
		foreach (Transform t in root.transform)
		{
			t.gameObject.SetActive(true);
		}
	}

	/// <summary>Connected, in the player's base (first start: the fresh base saved with a shield).</summary>
	internal static ServerController EnterBase()
	{
		// Order matters: go online and connect, register the prefabs and scene builders, and only
		// then load.
		Host.Online = true;
		ServerController server = ServerTests.Connect();
		Prefabs();
		Host.SetScene("MP Editor", EditorScene);
		// The loading scene just loads whichever scene LoadManager has queued.
		Host.SetScene("LoadingScene", delegate { Application.LoadLevel(LoadManager.Instance.ScenetoLoad); });
		LoadManager.Instance.LoadSceneAndMPEditor();
		// Five stepped frames give the load time to finish before the caller looks for objects.
		Host.Step(5);
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		return server;
	}

	static Transform Find(string path)
	{
		return GameObject.Find(path).transform;
	}

	[Fact]
	public void TheBaseIsSavedWithItsTimersAndLoadedBackIntoTheSameObjects()
	{
		ServerController server = EnterBase();
		DatabaseObject row = ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier);
		// On first start the stored base lists three buildings and is shielded.
		Assert.Equal(3, ((DatabaseArray)row["Buildings"]).Count);
		Assert.True(row.GetBool("isShielded"));

		GameObject tower = GameObject.Find("CoveredWoodenTower_MP");
		tower.transform.localPosition = new Vector3(150, 0, 160);
		tower.GetComponent<UpgradeStatCollection>().Upgrade();
		GameObject.Find("Rock_MP").GetComponent<MPEObstacle>().Remove();
		// Forty steps of one second run the upgrade, the removal and the gold production.
		Host.Step(40, 1f);
		int worth = GameObject.Find("GoldCollector_MP").GetComponent<ProductionCollection>().currentProductionValue;
		Assert.InRange(worth, 10, 40);
		// Pausing is what stores the base before it is loaded again.
		Host.SendApplicationPause(true);

		LoadManager.Instance.LoadSceneAndMPEditor();
		Host.Step(5);
		// The game recreates the objects on load, so they now carry "(Clone)". The check at 764
		// confirms the first copies are gone.
		tower = GameObject.Find("CoveredWoodenTower_MP(Clone)");
		Assert.Equal(new Vector3(150, 0, 160), tower.transform.localPosition);
		// The upgrade and the removal are still running after the reload, and the collector kept
		// the value it had.
		Assert.Equal(1, tower.GetComponent<UpgradeStatCollection>().IsUpgrading());
		Assert.Equal(worth, GameObject.Find("GoldCollector_MP(Clone)").GetComponent<ProductionCollection>().currentProductionValue);
		Assert.Equal(1, GameObject.Find("Rock_MP(Clone)").GetComponent<MPEObstacle>().IsRemoving());
		Assert.Equal(new Vector3(262.5f, 0, 212.5f), GameObject.Find("BlackBeard_MP(Clone)").transform.localPosition);
		Assert.Null(GameObject.Find("CoveredWoodenTower_MP"));

		tower.transform.localPosition = new Vector3(120, 0, 130);
		// Escape requests a quit. The saved row has the tower, which is entry 1 of Buildings, at
		// its new position, and isOnline is false.
		Host.PressKey(KeyCode.Escape);
		Host.Step(2, 1f);
		Assert.True(Host.QuitRequested);
		DatabaseObject saved = ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(new Vector3(120, 0, 130).ToString(), ((DatabaseArray)saved["Buildings"]).GetObject(1).GetString("Position"));
		Assert.False(saved.GetBool("isOnline"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>A removal that ended while the player was away completes on load, with its award.</summary>
	[Fact]
	public void AnObstacleRemovedWhileAwayIsGoneOnLoadAndAwardsItsTimeGems()
	{
		EnterBase();
		MPEObstacle prefab = (Resources.Load("Destructible Buildings/Rock_MP") as GameObject).GetComponent<MPEObstacle>();
		// The prefab is changed after the first base was placed, so only the rocks recreated on
		// reload get a certain award of 5 gems.
		prefab.timeGemsAwarded = 5;
		prefab.timeGemAwardChance = 1f;
		MPEObstacle rock = GameObject.Find("Rock_MP").GetComponent<MPEObstacle>();
		rock.Remove();
		Host.Step(10, 1f);
		// 10 stepped seconds plus two minutes back in time exceed the 60-second removeTime. The
		// removal therefore completes during the load.
		rock.SetLastKnownTime(System.DateTime.UtcNow.AddMinutes(-2));
		Host.SendApplicationPause(true);
		int gems = ItemManager.Instance.GetTimeGems();

		LoadManager.Instance.LoadSceneAndMPEditor();
		Host.Step(5);
		Assert.Null(GameObject.Find("Rock_MP(Clone)"));
		Assert.Equal(gems + 5, ItemManager.Instance.GetTimeGems());
		Assert.Empty(Host.Errors);
	}

	static string Label(Component c, string field)
	{
		return Get<UILabel>(c, field).text;
	}

	[Fact]
	public void TheHudShowsCurrenciesLevelTrophiesAndShieldAndExitSavesAndLeaves()
	{
		// The gold is added before entering, so the HUD shows 1234 when it first appears.
		ItemManager.Instance.AddGold(1234);
		EnterBase();
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		Assert.Equal("1234", Label(hud, "goldLabel"));
		Assert.Equal("0", Label(hud, "dmLabel"));
		Assert.Equal("50", Label(hud, "tgLabel"));
		Assert.Equal("1", Label(hud, "playerLevelLabel"));
		Assert.Equal("6", Label(hud, "trophiesLabel"));
		Assert.Equal("2D 23H", Label(hud, "shieldLabel"));
		GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().AddXP(150);
		Host.Step(2);
		Assert.Equal("2", Label(hud, "playerLevelLabel"));

		GameObject.Find("CoveredWoodenTower_MP").transform.localPosition = new Vector3(100, 0, 100);
		// Exit stores the base at once: the row is read right after the click, with no steps in
		// between. Three more frames then load MissionScreen.
		Click(hud, "Exit");
		DatabaseObject row = ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier);
		Assert.Equal(new Vector3(100, 0, 100).ToString(), ((DatabaseArray)row["Buildings"]).GetObject(1).GetString("Position"));
		Assert.Equal("1", ((DatabaseObject)row["PlayerStat"]).GetString("xpLevel"));
		Host.Step(3);
		Assert.Equal("MissionScreen", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ShopBuildingsGoToPlacementWhenAffordableAndShieldsExtendTheProtection()
	{
		ItemManager.Instance.AddGold(1000);
		EnterBase();
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		MPEItemStore store = Get<MPEItemStore>(hud, "store");
		System.Collections.Generic.List<MPStoreItemManager> items = Get<System.Collections.Generic.List<MPStoreItemManager>>(store, "itemManagers");
		Click(hud, "Shop");
		Click(store, "Resources");
		// Items[0] is the gold collector. With 1/1 already owned it is locked and its collider is
		// off.
		Assert.Equal("goldcollector_locked", Get<UISprite>(items[0], "itemSprite").spriteName);
		Assert.Equal("1/1", Get<UILabel>(items[0], "numOwnedLabel").text);
		Assert.False(items[0].collider.enabled);
		// With 1000 gold the DM collector is refused, the NeedMorePanel appears and nothing is
		// placed.
		items[1].SendMessage("OnClick");
		Assert.NotNull(GameObject.Find("NeedMorePanel"));
		Assert.Null(GameObject.Find("DMCollector_MP(Clone)"));

		ItemManager.Instance.AddGold(1000);
		// At 2000 gold the collector goes under Buildings in placement mode with the confirm
		// button showing. Cancelling leaves 2000 gold, so placing it charged nothing.
		items[1].SendMessage("OnClick");
		Host.Step(1);
		GameObject bought = GameObject.Find("DMCollector_MP(Clone)");
		Assert.Equal(GameObject.Find("Buildings").transform, bought.transform.parent);
		Assert.True(MPEController.instance.isPlacingStoreItem);
		Assert.True(Get<GameObject>(hud.selectedHandler, "confirm").activeSelf);
		Assert.True(hud.gameObject.activeSelf);
		Click(hud, "ShopShields");
		Assert.False(store.gameObject.transform.Find("storeContainer").gameObject.activeSelf);
		Click(hud.selectedHandler, "01_Cancel");
		Host.Step(1);
		Assert.Null(GameObject.Find("DMCollector_MP(Clone)"));
		Assert.Equal(2000, ItemManager.Instance.GetGold());

		ServerController server = GameObject.Find("ServerController").GetComponent<ServerController>();
		System.DateTime end = server.shieldEndTime;
		Click(hud, "ShopShields");
		// With the starting gems the first shield purchase leaves the end time unchanged. After
		// 100 more gems the purchase leaves 50, and the stored end moves one day later.
		items[0].SendMessage("OnClick");
		Assert.Equal(end, server.shieldEndTime);
		ItemManager.Instance.AddTimeGems(100);
		items[0].SendMessage("OnClick");
		Assert.Equal(50, ItemManager.Instance.GetTimeGems());
		Assert.Equal(end.AddDays(1), ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetDateTime("ShieldEndTime"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ConfirmChargesAndBuildsFinishNowAndUpgradeChargeCancelRefundsAndTheUpgradeFinishes()
	{
		ItemManager.Instance.AddGold(1550);
		EnterBase();
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		MPESelectedUI select = hud.selectedHandler;
		MPEItemStore store = Get<MPEItemStore>(hud, "store");
		Click(hud, "Shop");
		Click(store, "Resources");
		// Items[1] is the DM collector. Confirm then charges for it, leaving 50 gold, starts
		// construction and stores a fourth building.
		Get<System.Collections.Generic.List<MPStoreItemManager>>(store, "itemManagers")[1].SendMessage("OnClick");
		Host.Step(1);
		Click(select, "00_Confirm");
		Host.Step(2);
		GameObject built = GameObject.Find("DMCollector_MP(Clone)");
		Assert.Equal(50, ItemManager.Instance.GetGold());
		Assert.Equal(1, built.GetComponent<BuildingProduction>().IsBuilding());
		Assert.Equal(4, ((DatabaseArray)ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier)["Buildings"]).Count);

		MPEController.instance.SelectObject(built.GetComponent<MPEStructureItem>());
		Assert.Equal("1", Get<UILabel>(select, "finishCostLabel").text);
		// Finishing now costs the 1 time gem the label shows, and it ends construction at once.
		Click(select, "06_FinishNow");
		Assert.Equal(49, ItemManager.Instance.GetTimeGems());
		Assert.Equal(0, built.GetComponent<BuildingProduction>().IsBuilding());

		UpgradeStatCollection tower = GameObject.Find("CoveredWoodenTower_MP").GetComponent<UpgradeStatCollection>();
		MPEController.instance.SelectObject(tower.GetComponent<MPEStructureItem>());
		Click(select, "03_Upgrade");
		// With 50 gold the upgrade is refused. After 100 more gold it starts and leaves 50, and
		// cancelling it leaves 100.
		Click(hud.infoWindow, "Upgrade");
		Assert.Equal(0, tower.IsUpgrading());
		Assert.NotNull(GameObject.Find("NeedMorePanel"));
		ItemManager.Instance.AddGold(100);
		Click(hud.infoWindow, "Upgrade");
		Assert.Equal(1, tower.IsUpgrading());
		Assert.Equal(50, ItemManager.Instance.GetGold());
		Click(select, "01_Cancel");
		Assert.Equal("Cancel Upgrade", Get<UILabel>(select, "cancelHeader").text);
		Click(select, "02_CancelYes");
		Assert.Equal(0, tower.IsUpgrading());
		Assert.Equal(100, ItemManager.Instance.GetGold());

		Click(hud.infoWindow, "Upgrade");
		// 125 stepped seconds finish the restarted upgrade. The tower is then at level index 1 and
		// the player has 30 XP.
		Host.Step(125, 1f);
		Assert.Equal(0, tower.IsUpgrading());
		Assert.Equal(1, tower.currentIndex);
		Assert.Equal(30, GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().PlayerCurrentXP);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void CollectAddsTheProductionBoostChargesGemsAndAnObstacleIsRemovedForXP()
	{
		EnterBase();
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		MPESelectedUI select = hud.selectedHandler;
		ProductionCollection mine = GameObject.Find("GoldCollector_MP").GetComponent<ProductionCollection>();
		// 20 one-second steps produce between 5 and 20 gold. Collecting moves that gold to the
		// player and sets the collector back to 0.
		Host.Step(20, 1f);
		int worth = mine.currentProductionValue;
		Assert.InRange(worth, 5, 20);
		MPEController.instance.SelectObject(mine.GetComponent<MPEStructureItem>());
		Click(select, "05_Collect");
		Assert.Equal(worth, ItemManager.Instance.GetGold());
		Assert.Equal(0, mine.currentProductionValue);
		Click(select, "04_Boost");
		Assert.Equal("5", Get<UILabel>(select, "boostConfirmCost").text);
		// A boost costs the 5 gems its label shows, leaving 45.
		Click(select, "07_BoostConfirmYes");
		Assert.Equal(45, ItemManager.Instance.GetTimeGems());
		Assert.Equal(1, mine.GetBoosting());

		MPEObstacle rock = GameObject.Find("Rock_MP").GetComponent<MPEObstacle>();
		MPEController.instance.SelectObstacle(rock);
		// Spending the collected gold brings the player to 0, so the first Remove is refused.
		ItemManager.Instance.SpendGold(worth);
		Click(select, "08_Remove");
		Assert.Equal(0, rock.IsRemoving());
		ItemManager.Instance.AddGold(100);
		Click(select, "08_Remove");
		Assert.Equal(1, rock.IsRemoving());
		Assert.Equal(0, ItemManager.Instance.GetGold());
		Click(select, "01_Cancel");
		Click(select, "02_CancelYes");
		Assert.Equal(0, rock.IsRemoving());
		Assert.Equal(100, ItemManager.Instance.GetGold());
		Click(select, "08_Remove");
		// 62 seconds exceed the rock's 60-second removeTime. The rock is gone and its 40 XP are
		// awarded.
		Host.Step(62, 1f);
		Assert.Null(GameObject.Find("Rock_MP"));
		Assert.Equal(40, GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().PlayerCurrentXP);
		Assert.Empty(Host.Errors);
	}

	/// <summary>Where a ground point shows on the screen, seen by the level camera looking straight down.</summary>
	static Vector3 OnScreen(float x, float z)
	{
		Vector3 cam = GameObject.Find("LevelCamera").transform.position;
		// Half the height of the ground area in view is y times tan 30 degrees, which is half of
		// Unity's default 60-degree vertical field of view. Width uses 1.5 times that, and the
		// result maps onto a 960 x 640 screen.
		float half = cam.y * (float)System.Math.Tan(System.Math.PI / 6);
		// For example, a point straight below the camera maps to the centre (480, 320).
		return new Vector3(((x - cam.x) / (half * 1.5f) + 1f) * 480f, ((z - cam.z) / half + 1f) * 320f, 0f);
	}

	static void Touch(Vector3 from, Vector3 to)
	{
		// The touch is held at from for one frame, moved in four equal steps over four frames, and
		// released at to. When from equals to, the touch is a tap.
		Host.SetMouse(from, true);
		Host.Step(1);
		for (int i = 1; i <= 4; i++)
		{
			Host.SetMouse(Vector3.Lerp(from, to, i / 4f), true);
			Host.Step(1);
		}
		Host.SetMouse(to, false);
		Host.Step(1);
	}

	[Fact]
	public void TheEditorSelectsByTapMovesOnTheGridRefusesOccupiedSquaresPansAndZooms()
	{
		EnterBase();
		// The base is loaded again, so the tower looked up next is the game's recreated "(Clone)"
		// copy.
		LoadManager.Instance.LoadSceneAndMPEditor();
		Host.Step(5);
		MPEStructureItem tower = GameObject.Find("CoveredWoodenTower_MP(Clone)").GetComponent<MPEStructureItem>();
		Touch(OnScreen(200, 200), OnScreen(200, 200));
		Assert.Same(tower, MPEController.instance.GetSelectedObject());
		Assert.True(tower.highLight.activeSelf);

		// Dragging to (231, 186) lands at (230, 185). The grid then marks the new square as taken
		// and the old one as free.
		Touch(OnScreen(200, 200), OnScreen(231, 186));
		Assert.Equal(new Vector3(230, 0, 185), tower.transform.localPosition);
		Assert.True(MPEController.instance.grid.IsOverlapping(230f, 185f, tower));
		Assert.False(MPEController.instance.grid.IsOverlapping(200f, 200f, tower));
		// (251, 251) lies on the TimeMachine at (250, 250), so the move is refused and the tower
		// stays put.
		Touch(OnScreen(230, 185), OnScreen(251, 251));
		Assert.Equal(new Vector3(230, 0, 185), tower.transform.localPosition);

		Touch(OnScreen(270, 180), OnScreen(270, 180));
		Assert.Null(MPEController.instance.GetSelectedObject());
		// A drag on empty ground pans opposite to the finger. Moving by (+10, +10) takes the
		// container from (250, 200) to (240, 190).
		Touch(OnScreen(260, 170), OnScreen(270, 180));
		Vector3 pan = GameObject.Find("CameraContainer").transform.position;
		Assert.Equal(240f, pan.x, 2);
		Assert.Equal(190f, pan.z, 2);

		// These two pinches are expected to put the level camera at heights 60 and then 20.
		EasyTouch.Pinch(-40);
		Assert.Equal(60f, GameObject.Find("LevelCamera").transform.position.y, 3);
		EasyTouch.Pinch(200);
		Assert.Equal(20f, GameObject.Find("LevelCamera").transform.position.y, 3);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TimeGuardiansEquippedInTheShopDefendTheBaseWithTheirWeapons()
	{
		// The two weapons are marked as owned in PlayerPrefs before the base loads.
		PlayerPrefs.SetInt("W001", 1);
		PlayerPrefs.SetInt("W002", 1);
		EnterBase();
		MissionController mission = GameObject.Find("MissionController").GetComponent<MissionController>();
		mission.squadSize = 4;
		mission.m_bTimeRaid = true;
		GameObject[] slots = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			slots[i] = new GameObject("CharacterSlot_" + i);
			slots[i].AddComponent<BoxCollider>();
			// Each slot gets a platform object with a light child. The platform is looked up by
			// name to add its MeshRenderer.
			new GameObject("MO_SquadSetupPlatformLightV02").transform.parent = new GameObject("platform_" + i).transform;
			GameObject.Find("platform_" + i).AddComponent<MeshRenderer>();
		}
		SquadStoreTests.Guardian("Characters/Ninja");
		SquadStoreTests.Guardian("Characters/BlackBeard");
		MPEItemStore store = Get<MPEItemStore>(GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>(), "store");
		SquadSetupManager squad = Get<SquadSetupManager>(store, "tgEquipPanel");
		// Wire returns the same manager, so the flag is set on it in the same statement.
		Wire(squad).isMultiplayerEditor = true;
		squad.charSlots = slots;
		squad.nextBtn.AddComponent<BoxCollider>();
		squad.charPanel = Inactive("CharactersPanel", squad.gameObject).AddComponent<CharacterPanelManager>();
		squad.weaponsPanel = Inactive("WeaponsPanel", squad.gameObject).AddComponent<WeaponPanelManager>();
		squad.customizePanel = Inactive("CustomizePanel", squad.gameObject).AddComponent<CustomizePanelManager>();
		foreach (SquadPanelManager panel in new SquadPanelManager[] { squad.charPanel, squad.weaponsPanel, squad.customizePanel })
		{
			panel.storeItems = new SquadItemManager[0];
			panel.gameObject.SetActive(true);
		}

		Click(GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>(), "Shop");
		Click(store, "TimeGuardians");
		Host.Step(2);
		// Leaving the equip panel applies the equipped guardians to the base's enemies. BlackBeard
		// takes TG_002's health and the damage and range of the weapon equipped in slot 1.
		Click(squad, "Back");
		TimeGuardianEnemy blackbeard = GameObject.Find("BlackBeard_MP").GetComponent<TimeGuardianEnemy>();
		Assert.Equal(ItemManager.Instance.GetCharacterByID("TG_002").maxHealth, blackbeard.m_MaxHealth);
		WeaponItem gun = squad.weaponsPanel.weapons[squad.weaponsPanel.equippedIndex[1]];
		Assert.Equal(gun.damage, blackbeard.damage_MP);
		Assert.Equal(gun.range, blackbeard.range_MP);
		Assert.True(Get<GameObject>(store, "mainNavButtons").activeSelf);
		Assert.Empty(Host.Errors);
	}
}
