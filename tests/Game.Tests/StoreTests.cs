/*
 * Tests the store by building its scene objects by hand while the root is inactive, then waking
 * the root so that the store components run on the finished hierarchy. Each store test calls
 * BuildStore first, adds the sections it needs through Specials or Treasures, calls Wake, and then
 * drives buttons with Click and host steps. Purchases go through one shared
 * MainStorePurchaseWindow. When the balance is short, a NeedMorePanel popup appears and has to be
 * closed before the next try. The tests check currency in ItemManager, ownership flags in
 * PlayerPrefs and the store's labels. The last test builds its own HUD root to check the mission
 * offer popups.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The main store's sections (guardians, specials, treasures), its purchase window, the
/// need-more popup, the navigation and the offer popups of a mission.
/// </summary>
public class StoreTests : GameTest
{
	/// <summary>
	/// Set by BuildStore. Wake and Treasures read it, so BuildStore has to run before either of
	/// them.
	/// </summary>
	GameObject m_Root;
	StoreManager m_Store;
	MainStorePurchaseWindow m_Window;

	/// <summary>A store section: a panel under the store, closed until its button opens it.</summary>
	GameObject Section(string name)
	{
		// The section starts inactive, so a section's activeSelf tells the tests whether its
		// navigation button opened or closed it.
		GameObject go = Child(name, m_Store.gameObject);
		go.AddComponent<UIPanel>();
		go.SetActive(false);
		return go;
	}

	/// <summary>The store scene as it holds its sections and the shared purchase window, asleep until Wake.</summary>
	void BuildStore(string level)
	{
		// The mission level is set before any store code wakes. Every test here passes "Level
		// 1-4".
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().levelToLoad = level;
		m_Root = Inactive("UI Root (2D)");
		m_Root.AddComponent<UIRoot>();
		GameObject cam = Child("Camera", m_Root);
		cam.tag = "HUDCamera";
		cam.AddComponent<Camera>();
		// Prepares the need-more popup that failed purchases later bring up as NeedMorePanel.
		SquadStoreTests.NeedMorePrefab();
		GameObject store = Child("StorePanel", m_Root);
		store.tag = "Store";
		m_Store = Wire(store.AddComponent<StoreManager>(), true);
		m_Store.guardiansPanel = Section("GuardiansPanel").GetComponent<UIPanel>();
		m_Store.treasurePanel = Section("TreasurePanel").GetComponent<UIPanel>();
		m_Store.boostsPanel = Section("BoostsPanel").GetComponent<UIPanel>();
		m_Store.specialsPanel = Section("SpecialsPanel").GetComponent<UIPanel>();
		m_Store.weaponsPanel = Section("WeaponsPanel").GetComponent<UIPanel>();

		m_Window = Wire(Child("MainStorePurchaseWindow", m_Root).AddComponent<MainStorePurchaseWindow>(), true);
		// itemCon and treasureCon are read from the window only after Wire has set them. Each one
		// gets the same sprite, name, amount and Purchase/Cost children and is hidden until an
		// item is shown.
		foreach (GameObject con in new GameObject[] { m_Window.itemCon, m_Window.treasureCon })
		{
			Child("itemSprite", con).AddComponent<UISprite>();
			Child("itemNameLabel", con).AddComponent<UILabel>();
			Child("itemAmountLabel", con).AddComponent<UILabel>();
			GameObject purchase = Child("Purchase", con);
			Child("Cost", purchase).AddComponent<UILabel>();
			// timeGem gets no component; the hierarchy only needs the child to exist under
			// Purchase.
			Child("timeGem", purchase);
			con.SetActive(false);
		}
		Wire(Child("MainStoreUpgradeWindow", m_Root).AddComponent<UpgradeWindowManager>(), true);
	}

	SpecialsStore Specials()
	{
		GameObject panel = m_Store.specialsPanel.gameObject;
		SpecialsStore specials = Wire(panel.AddComponent<SpecialsStore>(), true);
		// Two items: the tests treat index 0 as the magnet and index 1 as Remove Ads.
		for (int i = 0; i < 2; i++)
		{
			SpecialsStoreItem item = Child("Item_" + i, panel).AddComponent<SpecialsStoreItem>();
			item.specialsPanel = specials;
			item.costLabel = Child("Cost", Child("Buy", item.gameObject)).AddComponent<UILabel>();
			// The owned marker is hidden after wiring, so it only turns active when a purchase
			// succeeds.
			Wire(item, true).ownedGO.SetActive(false);
		}
		return specials;
	}

	/// <summary>The treasures section with its first twelve packs, and the app store's IAPManager on ServerController.</summary>
	TreasuresStore Treasures()
	{
		Child("ServerController", m_Root).AddComponent<IAPManager>();
		GameObject panel = m_Store.treasurePanel.gameObject;
		TreasuresStore treasures = Wire(panel.AddComponent<TreasuresStore>(), true);
		Child("Scroll", panel).AddComponent<UIDraggablePanel>();
		for (int i = 0; i < 12; i++)
		{
			// Children 1 to 4 get a leading zero: i = 3 gives "Item_03", while i = 0 gives
			// "Item_0" and i = 10 gives "Item_10".
			Wire(Child(i > 0 && i < 5 ? "Item_0" + i : "Item_" + i, panel).AddComponent<TreasureStoreItem>(), true);
		}
		return treasures;
	}

	/// <summary>
	/// Every component is added and wired while the root is inactive, so no Awake or Start runs on
	/// a half-built hierarchy. Activating the root and stepping twice lets them run.
	/// </summary>
	void Wake()
	{
		m_Root.SetActive(true);
		Host.Step(2);
	}

	[Fact]
	public void GuardianIsBoughtThroughThePurchaseWindowsBalanceCheck()
	{
		BuildStore("Level 1-4");
		GameObject panel = m_Store.guardiansPanel.gameObject;
		GuardiansStore guardians = Wire(panel.AddComponent<GuardiansStore>(), true);
		guardians.panel = Child("Scroll", panel).AddComponent<UIDraggablePanel>();
		GameObject grid = Child("Grid", panel);
		// Seven guardians, each with a Buy collider. The owned, locked and selected markers start
		// hidden, so the assertions below see only what the store turns on.
		for (int i = 0; i < 7; i++)
		{
			GameObject go = Child("Item_" + i, grid);
			Child("Buy", go).AddComponent<BoxCollider>();
			GuardiansStoreItem item = go.AddComponent<GuardiansStoreItem>();
			item.guardianPanel = guardians;
			Wire(item, true);
			item.ownedSprite.gameObject.SetActive(false);
			item.lockedSprite.gameObject.SetActive(false);
			item.selectBG.gameObject.SetActive(false);
		}
		ItemManager.Instance.AddGold(1000);
		Wake();
		Click(m_Store, "TimeGuardians");
		Host.Step();
		GuardiansStoreItem george = guardians.itemHandlers[2];
		Assert.Equal("2500", george.costLabel.text);
		// Guardian 3 shows as locked, and its Buy collider is disabled so it cannot be bought.
		// Guardian 0 shows as owned without any purchase.
		Assert.True(guardians.itemHandlers[3].lockedSprite.gameObject.activeSelf);
		Assert.False(guardians.itemHandlers[3].transform.Find("Buy").collider.enabled);
		Assert.True(guardians.itemHandlers[0].ownedSprite.gameObject.activeSelf);

		// Holding 1000 gold against George's 2500 fails the balance check: 2500 - 1000 = 1500 is
		// reported as missing, and no ownership flag is saved.
		Click(george, "Buy");
		Click(m_Window, "Purchase");
		Assert.False(PlayerPrefs.HasKey("George Washington"));
		NeedMoreManager needMore = GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>();
		Assert.Equal("Buy the Missing \n 1500 \nGold", needMore.missingLabel.text);
		Click(needMore, "Close");
		Host.Step();

		// 1000 + 2000 = 3000 gold, and buying George for 2500 leaves 500.
		ItemManager.Instance.AddGold(2000);
		Click(george, "Buy");
		Click(m_Window, "Purchase");
		Assert.Equal(1, PlayerPrefs.GetInt("George Washington"));
		Assert.Equal(500, ItemManager.Instance.GetGold());
		// The guardian purchase also saves the Laser Rifle flag.
		Assert.Equal(1, PlayerPrefs.GetInt("Laser Rifle"));
		Assert.True(george.ownedSprite.gameObject.activeSelf);
		Assert.False(george.transform.Find("Buy").gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MagnetAndRemoveAdsAreBoughtForTimeGemsAndTheirFlagsSaved()
	{
		BuildStore("Level 1-4");
		SpecialsStore specials = Specials();
		// With 300 gems, the magnet takes 150, leaving the 150 that the store's time gem label
		// must also show.
		ItemManager.Instance.AddTimeGems(300);
		Wake();
		Click(m_Store, "Specials");
		Host.Step();
		SpecialsStoreItem magnet = specials.itemHandlers[0];
		SpecialsStoreItem noAds = specials.itemHandlers[1];
		Assert.Equal("Remove Ads", noAds.nameLabel.text);

		Click(magnet, "Buy");
		Click(m_Window, "Purchase");
		Assert.Equal(1, PlayerPrefs.GetInt("Magnet"));
		Assert.Equal(150, ItemManager.Instance.GetTimeGems());
		Assert.Equal("150", m_Store.tgLabel.text);
		Assert.True(magnet.ownedGO.activeSelf);

		// 150 gems are short of 200: the need-more popup can only send the player to the shop.
		Click(noAds, "Buy");
		Click(m_Window, "Purchase");
		Assert.False(PlayerPrefs.HasKey("BoughtNoAds"));
		Assert.Equal("Enter Shop", GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>().costLabel.text);
		Click(GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>(), "Close");
		Host.Step();

		// 150 + 50 = 200 gems, exactly the Remove Ads price, so the purchase leaves 0.
		ItemManager.Instance.AddTimeGems(50);
		Click(noAds, "Buy");
		Click(m_Window, "Purchase");
		Assert.Equal(1, PlayerPrefs.GetInt("BoughtNoAds"));
		Assert.Equal(0, ItemManager.Instance.GetTimeGems());
		Assert.True(noAds.ownedGO.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void TimeGemPacksArePaidOnlyThroughTheAppStoreAndOtherPacksForTimeGems()
	{
		BuildStore("Level 1-4");
		GameObject panel = Treasures().gameObject;
		Wake();
		Click(m_Store, "Treasures");
		Host.Step();
		TreasureStoreItem[] items = panel.GetComponent<TreasuresStore>().itemHandlers;
		// Pack 1 is the 600 time gem pack, which is paid only through the app store and not
		// through the purchase window.
		Assert.Equal("600 Time Gems", items[1].amountLabel.text);

		// The app store answers unpaid: no gems.
		Click(items[1], "Buy");
		// 50 is the starting amount of time gems, unchanged after the unpaid answer.
		Assert.Equal(50, ItemManager.Instance.GetTimeGems());

		// 170 gems for the Galaxy Pack are more than the 50 held.
		Click(items[8], "Buy");
		Click(m_Window, "Purchase");
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		NeedMoreManager needMore = GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>();
		Assert.Equal("Enter Shop", needMore.costLabel.text);
		Click(needMore, "Close");
		Host.Step();

		AppStore.AnswerPaid(true);
		// The finally block resets the app store to unpaid even if the click throws, so the paid
		// answer cannot carry over into later purchases.
		try
		{
			Click(items[1], "Buy");
		}
		finally
		{
			AppStore.AnswerPaid(false);
		}
		// 50 + 600 = 650, and the store's label is refreshed to match.
		Assert.Equal(650, ItemManager.Instance.GetTimeGems());
		Assert.Equal("650", m_Store.tgLabel.text);

		// Packs 5 and 11 together cost 650 - 630 = 20 gems and bring 1000 dark matter and 1000
		// gold. The new gem total is also the saved InvTimeGem value.
		Click(items[5], "Buy");
		Click(m_Window, "Purchase");
		Click(items[11], "Buy");
		Click(m_Window, "Purchase");
		Assert.Equal(1000, ItemManager.Instance.GetDarkMatter());
		Assert.Equal(1000, ItemManager.Instance.GetGold());
		Assert.Equal(630, PlayerPrefs.GetInt("InvTimeGem"));
		Assert.Equal("1000", m_Store.goldLabel.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void StoreSectionsOpenAndCloseAndBackLeavesForTheMissionScreen()
	{
		BuildStore("Level 1-4");
		SpecialsStore specials = Specials();
		TreasuresStore treasures = Treasures();
		Wake();
		Click(m_Store, "Specials");
		Assert.True(specials.gameObject.activeSelf);
		// The main navigation hides while a section is open and shows again when the section is
		// left by Next or Back.
		Assert.False(m_Store.mainNav.activeSelf);
		Click(m_Store, "Next");
		Assert.False(specials.gameObject.activeSelf);
		Assert.True(m_Store.mainNav.activeSelf);

		Click(m_Store, "Treasures");
		Host.Step();
		Click(treasures, "Back");
		Assert.False(treasures.gameObject.activeSelf);
		Assert.True(m_Store.mainNav.activeSelf);

		// The need-more popup's shop button takes the player from a purchase to the treasures.
		Click(m_Store, "Specials");
		Host.Step();
		// The test adds no time gems, so the magnet purchase fails and brings up the need-more
		// popup.
		Click(specials.itemHandlers[0], "Buy");
		Click(m_Window, "Purchase");
		Host.Step();
		Click(GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>(), "Buy");
		Host.Step();
		Assert.True(treasures.gameObject.activeSelf);
		Assert.False(specials.gameObject.activeSelf);
		Assert.Null(GameObject.Find("NeedMorePanel"));
		// After the redirect, the shared purchase window sits at y -800.
		Assert.Equal(-800f, m_Window.transform.localPosition.y);

		Click(treasures, "Close");
		Click(m_Store, "Back");
		// Outside battle mode, Back from the store heads for MissionScreen and flags the mission
		// select.
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Assert.True(GameManager.Instance.m_MissionController.GetComponent<MissionController>().goToMissionSelect);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void BattleModeLeavesTheStoreOutOfBattleModeAndSquadShopNextOpensTheSquad()
	{
		BuildStore("Level 1-4");
		GameObject squad = Child("Squad", Child("SquadRoot", m_Root));
		GameObject charPanel = Child("CharactersPanel", squad);
		// The characters panel starts at x 900 under an inactive root, so the later check that it
		// is at zero and active shows that the squad shop's Next moved and enabled it.
		charPanel.transform.localPosition = new Vector3(900, 0, 0);
		squad.transform.parent.gameObject.SetActive(false);
		SquadShopManager shop = Child("SquadShop", m_Root).AddComponent<SquadShopManager>();
		shop.charPanel = charPanel;
		MissionController mc = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		// In battle mode, Back behaves differently from the previous test: see the checks after
		// Back below.
		mc.m_bBattleMode = true;
		Wake();
		Click(shop, "Next");
		// 40 steps give the panel time to reach its place.
		Host.Step(40);
		Assert.False(shop.gameObject.activeSelf);
		Assert.True(charPanel.activeInHierarchy);
		Assert.Equal(Vector3.zero, charPanel.transform.localPosition);

		// Back clears battle mode, leaves goToMissionSelect false and queues LoadingScene instead
		// of MissionScreen.
		Click(m_Store, "Back");
		Assert.False(mc.m_bBattleMode);
		Assert.False(mc.goToMissionSelect);
		Assert.Equal("LoadingScene", Host.PendingLevel);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MissionOfferPopupsAreBoughtForTimeGemsOrOpenTheTreasures()
	{
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().levelToLoad = "Level 1-4";
		GameObject root = Inactive("UI Root (2D)");
		GameObject cam = Child("Camera", root);
		cam.tag = "HUDCamera";
		cam.AddComponent<Camera>();
		Child("parentAnchor", root);
		HUDManager hud = Child("HUD", root).AddComponent<HUDManager>();
		hud.kamcordButton = Child("Background", Child("Kamcord", hud.gameObject)).AddComponent<UISprite>();
		Wire(hud, true);
		// Starting every label at "0" means a changed tgLabel shows that a purchase refreshed the
		// HUD.
		hud.goldLabel.text = hud.dmLabel.text = hud.tgLabel.text = "0";
		GameObject leader = Child("Retro", root);
		leader.tag = "Player";
		Player player = leader.AddComponent<Player>();
		Child("WeaponSlot", leader).tag = "WeaponSlot";
		GameObject sbd = Host.CreatePrefab("SilentButDeadly");
		sbd.AddComponent<Weapon>();
		// The Silent But Deadly purchase loads this weapon prefab from the resource path and puts
		// it in the leader's WeaponSlot.
		Host.SetPrefab("Weapons/Mission/SilentButDeadly", sbd);
		PopupManager[] popups = new PopupManager[4];
		// Two popups offer Remove Ads; only the third is bought, and the fourth is just closed.
		PopupManager.PopupType[] types = { PopupManager.PopupType.Magnet, PopupManager.PopupType.SilentButtDeadly, PopupManager.PopupType.RemoveAds, PopupManager.PopupType.RemoveAds };
		for (int i = 0; i < 4; i++)
		{
			popups[i] = Child("Popup_" + i, root).AddComponent<PopupManager>();
			popups[i].m_Type = types[i];
			popups[i].m_Pointers = new GameObject[0];
		}
		root.SetActive(true);
		Host.Step(2);

		// 50 time gems do not buy the 100-gem magnet: the treasures open instead.
		Click(popups[0], "Buy");
		Host.Step();
		Assert.NotNull(GameObject.Find("TreasuresPanel"));
		Assert.Equal(50, ItemManager.Instance.GetTimeGems());
		Assert.False(PlayerPrefs.HasKey("Magnet"));
		Assert.NotNull(popups[0]);

		// 50 + 550 = 600 gems. The magnet (100), the Silent But Deadly and Remove Ads leave 150,
		// so the last two cost 350 together.
		ItemManager.Instance.AddTimeGems(550);
		Click(popups[0], "Buy");
		Click(popups[1], "Buy");
		Click(popups[2], "Buy");
		Click(popups[3], "Close");
		Host.Step();
		Assert.Equal(1, PlayerPrefs.GetInt("Magnet"));
		Assert.Equal(1, PlayerPrefs.GetInt("W008"));
		Assert.Equal(1, PlayerPrefs.GetInt("BoughtNoAds"));
		Assert.Equal(150, ItemManager.Instance.GetTimeGems());
		Assert.Equal("150", hud.tgLabel.text);
		Assert.Equal("Silent But Deadly", player.weapon.weaponInfo.itemName);
		Assert.Equal("WeaponSlot", player.weapon.transform.parent.name);
		// Each popup is gone after its Buy or Close, including the magnet popup that stayed open
		// after the failed purchase.
		Assert.Empty(Object.FindObjectsOfType(typeof(PopupManager)));
		Assert.Empty(Host.Errors);
	}
}
