/*
 * Builds the squad screen's store in code and checks each buy and upgrade path, with the gold,
 * dark matter and time-gem totals each one leaves. BuildSquadScreen creates the camera, slots,
 * character and weapon tiles, and the purchase and upgrade windows, all inactive. It registers the
 * prefabs that the windows and slots load. Wake activates the screen. Tests tap a tile's Buy_soft
 * button, confirm in the window that opens, then drag tiles onto slots to equip them. A short
 * purchase opens the NeedMorePanel, and the last test checks both of its buttons.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The squad screen's store panels (characters, weapons, abilities, helmets), their
/// purchase and upgrade windows and the need-more popup they open.
/// </summary>
public class SquadStoreTests : GameTest
{
	GameObject m_Root;
	/// <summary>
	/// Character slots at x = -300, -150, 0, 150 and y = 200, each with a 60x60 collider that Drag
	/// targets.
	/// </summary>
	GameObject[] m_Slots = new GameObject[4];
	SquadSetupManager m_Squad;
	CharacterPanelManager m_Chars;
	WeaponPanelManager m_Weapons;
	PurchaseWindowManager m_Purchase;
	UpgradeReduxWindowManager m_Upgrade;

	/// <summary>A prefab under Resources/path: a guardian with its animation and weapon slot.</summary>
	internal static void Guardian(string path)
	{
		GameObject p = Host.CreatePrefab(path);
		p.AddComponent<Animation>();
		// Only a path ending in "Ninja" is tagged Player. Every other guardian is tagged
		// Companions.
		p.tag = path.EndsWith("Ninja") ? "Player" : "Companions";
		GameObject slot = Host.CreatePrefab("WeaponSlot");
		slot.tag = "WeaponSlot";
		slot.transform.parent = p.transform;
		Host.SetPrefab(path, p);
	}

	/// <summary>The NeedMorePanel prefab the windows spawn under the HUD camera.</summary>
	internal static void NeedMorePrefab()
	{
		GameObject p = Host.CreatePrefab("NeedMorePanel");
		Host.CreatePrefab("Anchor").AddComponent<UIAnchor>().transform.parent = p.transform;
		NeedMoreManager m = p.AddComponent<NeedMoreManager>();
		Wire(m, true).popupDarkener = Host.CreatePrefab("Darkener").AddComponent<BoxCollider>();
		// The "?Currency" and "?Amount" placeholders are filled in when the popup opens. The tests
		// expect "Not Enough Gold" and "Buy the Missing \n 1500 \nGold".
		m.header.text = "Not Enough ?Currency";
		m.missingLabel.text = "Buy the Missing \n ?Amount \n?Currency";
		Host.SetPrefab("HUD/NeedMorePanel", p);
	}

	/// <summary>A store tile of panel at a screen spot: its buy button, drag copy and labels.</summary>
	internal static SquadItemManager Tile(string name, GameObject panel, string itemType, Vector3 position)
	{
		GameObject go = Child(name, panel, position);
		// A 40x40 collider on the tile itself is what a press at its position hits, so a drag can
		// start or the tile can be tapped.
		go.AddComponent<BoxCollider>().size = new Vector3(40, 40, 1);
		// The buy button sits 100 units under the tile, outside its collider, so clicks on it and
		// presses on the tile stay apart.
		GameObject buy = Child("Buy_soft", go, new Vector3(0, -100, 0));
		buy.AddComponent<BoxCollider>();
		Child("Background", buy).AddComponent<UISprite>().spriteName = "btn_buy";
		Child("Sprite (coin)", buy).AddComponent<UISprite>().spriteName = "coin";
		SquadItemManager tile = go.AddComponent<SquadItemManager>();
		tile.buySoft = Child("Cost", buy).AddComponent<UILabel>();
		tile.charDrag = Child("Drag", go).AddComponent<UISprite>().transform;
		tile.squadPanelMan = panel;
		tile.itemType = itemType;
		// Wire runs after the labels are set. The true argument lets it fill the tile's other
		// fields, such as itemStatusLabel, levelLabel and nameLabel, which the tests read.
		return Wire(tile, true);
	}

	/// <summary>The squad screen as the scene holds it, asleep until Wake.</summary>
	void BuildSquadScreen(string level)
	{
		m_Root = Inactive("UI Root (2D)");
		GameObject cam = Child("Camera", m_Root);
		cam.tag = "HUDCamera";
		// Drag works out screen points by adding (480, 320) to world points, which assumes this
		// camera setup.
		Host.SetProjection(cam.AddComponent<Camera>(), true, 320);
		cam.AddComponent<UICamera>();
		Child("DragLabel", m_Root);
		Child("CharacterStorage", m_Root);
		Child("WeaponStorage", m_Root);
		GameObject darkener = Child("PopupDarkener", m_Root);
		for (int i = 0; i < 4; i++)
		{
			m_Slots[i] = Child("CharacterSlot_" + i, m_Root, new Vector3(-300 + 150 * i, 200, 10));
			m_Slots[i].AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
			Child("Spotlight", m_Slots[i]).AddComponent<Light>();
			Child("MO_SquadSetupPlatformLightV02", Child("platform_" + i, m_Root));
		}
		GameObject squad = Child("SquadPanel", m_Root);
		m_Squad = Wire(squad.AddComponent<SquadSetupManager>(), true);
		m_Squad.charSlots = m_Slots;

		GameObject chars = Child("CharactersPanel", squad);
		m_Chars = chars.AddComponent<CharacterPanelManager>();
		m_Chars.popupDarkener = darkener;
		// Three character tiles. Tile 2 is George Washington, priced at 2500 gold.
		m_Chars.storeItems = new SquadItemManager[] { Tile("CharacterStoreItem_0", chars, "Characters", new Vector3(-300, -100, 10)), Tile("CharacterStoreItem_1", chars, "Characters", new Vector3(-100, -100, 10)), Tile("CharacterStoreItem_2", chars, "Characters", new Vector3(100, -100, 10)) };
		m_Squad.charPanel = m_Chars;

		GameObject weapons = Child("WeaponsPanel", squad);
		m_Weapons = weapons.AddComponent<WeaponPanelManager>();
		m_Weapons.popupDarkener = darkener;
		// Four weapon tiles make one page. Weapons beyond four are reached with Next.
		m_Weapons.storeItems = new SquadItemManager[4];
		for (int i = 0; i < 4; i++)
		{
			m_Weapons.storeItems[i] = Tile("WeaponStoreItem_" + i, weapons, "Weapons", new Vector3(-300 + 150 * i, -250, 10));
		}

		// Both windows share the panels' darkener.
		m_Purchase = Wire(Child("PurchaseWindow", m_Root).AddComponent<PurchaseWindowManager>(), true);
		m_Purchase.popupDarkener = darkener;
		m_Upgrade = Wire(Child("UpgradeRedux", m_Root).AddComponent<UpgradeReduxWindowManager>(), true);
		m_Upgrade.popupDarkener = darkener;

		// Only Ninja and GeorgeWashington prefabs exist, so only those characters can be shown in
		// a slot.
		Guardian("Characters/Ninja");
		Guardian("Characters/GeorgeWashington");
		NeedMorePrefab();
		// The level decides which weapons are unlocked. At "Level 1-4", the machine gun is still
		// locked.
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().levelToLoad = level;
	}

	void Wake()
	{
		// Everything is built while inactive, so Awake and Start run only here. Tests that need
		// extra panels add them before calling Wake.
		m_Root.SetActive(true);
		Host.Step(2);
	}

	/// <summary>Presses at a world spot, moves the finger (and the dragged copy, as NGUI's drag does) to another, releases.</summary>
	void Drag(Transform dragged, Vector3 from, Vector3 to)
	{
		// A press and a release at the same point count as a tap on the tile, which the weapons
		// test uses.
		Host.SetMouse(new Vector3(480 + from.x, 320 + from.y, 0), true);
		Host.Step();
		Host.SetMouse(new Vector3(480 + to.x, 320 + to.y, 0), true);
		Host.Step();
		// The copy is placed at the drop point before release, so the drop finds it there.
		dragged.position = to;
		Host.SetMouse(new Vector3(480 + to.x, 320 + to.y, 0), false);
		Host.Step();
	}

	[Fact]
	public void CharacterIsBoughtForGoldUpgradedAndDraggedIntoASquadSlot()
	{
		ItemManager.Instance.AddGold(3000);
		BuildSquadScreen("Level 1-4");
		Wake();
		Assert.Empty(Host.Errors);
		Assert.Equal("LaserRifle 1", m_Slots[0].transform.Find("Ninja/WeaponSlot").GetChild(0).name);
		SquadItemManager george = m_Chars.storeItems[2];
		// With 3000 gold, George costs 2500 and leaves 500, which the gold label shows as well.
		// The status moves from buying to upgrading, and TG_003 = 1.
		Assert.Equal("2500", george.buySoft.text);
		Assert.Equal("BUY NOW!", george.itemStatusLabel.text);

		Click(george, "Buy_soft");
		Assert.Equal("George Washington", m_Purchase.nameLabel.text);
		Click(m_Purchase, "Purchase");
		Assert.Equal(500, ItemManager.Instance.GetGold());
		Assert.Equal(1, PlayerPrefs.GetInt("TG_003"));
		Assert.Equal("500", m_Squad.goldText.text);
		Assert.Equal("UPGRADE", george.itemStatusLabel.text);

		// Level 2 costs 2000: short by 1500, the need-more popup opens and nothing is spent.
		Click(george, "Buy_soft");
		Click(m_Upgrade, "Purchase");
		Assert.Equal(500, ItemManager.Instance.GetGold());
		NeedMoreManager needMore = GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>();
		// The upgrade to level 2 costs 2000 against 500 held, and the popup asks for the missing
		// 1500.
		Assert.Equal("Buy the Missing \n 1500 \nGold", needMore.missingLabel.text);
		Click(needMore, "Close");
		Host.Step();

		ItemManager.Instance.AddGold(2000);
		Click(george, "Buy_soft");
		Click(m_Upgrade, "Purchase");
		// 500 + 2000 = 2500, less the 2000 upgrade, leaves 500. TG_003 becomes 2, and the tile
		// shows "L2".
		Assert.Equal(500, ItemManager.Instance.GetGold());
		Assert.Equal(2, PlayerPrefs.GetInt("TG_003"));
		Assert.Equal("L2", george.levelLabel.text);

		Drag(george.charDrag, george.transform.position, m_Slots[1].transform.position);
		// After the drop, slot 1 holds tile index 2 and its model, and slot 0 keeps Retro at index
		// 0.
		Assert.Equal(2, m_Chars.equippedIndex[1]);
		Assert.NotNull(m_Slots[1].transform.Find("GeorgeWashington"));
		Assert.Equal(0, m_Chars.equippedIndex[0]);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WeaponsAreBoughtUpgradedEquippedSortedAndPagedAndStayLockedUntilTheirMission()
	{
		// 2300 dark matter covers exactly the shotgun's purchase plus its level 2 upgrade. W002 =
		// 5 marks the pistol as fully upgraded.
		ItemManager.Instance.AddDarkMatter(2300);
		PlayerPrefs.SetInt("W002", 5);
		BuildSquadScreen("Level 1-4");
		Wake();
		SquadItemManager[] tiles = m_Weapons.storeItems;
		Assert.True(m_Weapons.weapons[0].isOwned);
		Assert.Equal("Fully\nUpgraded", tiles[1].itemStatusLabel.text);
		Assert.Equal("BUY NOW!", tiles[2].itemStatusLabel.text);
		// Tile 0 is the owned rifle, tile 1 the pistol, tile 2 the unbought shotgun, and tile 3
		// the machine gun, which is locked at this level.
		Assert.Equal("LOCKED", tiles[3].itemStatusLabel.text);

		// Taps on the locked machine gun and the fully upgraded pistol open no window.
		Drag(tiles[3].charDrag, tiles[3].transform.position, tiles[3].transform.position);
		Drag(tiles[1].charDrag, tiles[1].transform.position, tiles[1].transform.position);
		// Neither tap fills the purchase window's name or moves the upgrade window.
		Assert.Equal("", m_Purchase.nameLabel.text);
		Assert.Equal(Vector3.zero, m_Upgrade.transform.localPosition);

		Click(tiles[2], "Buy_soft");
		Click(m_Purchase, "Purchase");
		Click(tiles[2], "Buy_soft");
		Click(m_Upgrade, "Purchase");
		// The whole 2300 is spent. W003 is 2, and the shotgun's damage at that level is 40.
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Assert.Equal(2, PlayerPrefs.GetInt("W003"));
		Assert.Equal(40f, m_Weapons.weapons[2].damage);

		Drag(tiles[2].charDrag, tiles[2].transform.position, m_Slots[0].transform.position);
		Assert.True(m_Weapons.weapons[2].isEquipped);
		// Dropping the shotgun on slot 0 equips it and swaps the Ninja's weapon model.
		Assert.Equal("Shotgun", m_Slots[0].transform.Find("Ninja/WeaponSlot").GetChild(0).name);

		// Paging sorts the equipped shotgun first; pages of four stop at the last weapon.
		Click(m_Weapons, "Next");
		Click(m_Weapons, "Next");
		Click(m_Weapons, "Next");
		// The shotgun comes first in the list, at index 0. The last page shows only Dragon Fire on
		// tile 0 and hides tile 1.
		Assert.Equal("Shotgun", m_Weapons.weapons[0].itemName);
		Assert.Equal(0, m_Weapons.equippedIndex[0]);
		Assert.Equal("Dragon", tiles[0].nameLabel.text);
		Assert.False(tiles[1].gameObject.activeSelf);

		// Dragon Fire is bought with time gems, the other weapons with dark matter.
		Click(tiles[0], "Buy_soft");
		Click(m_Purchase, "Purchase");
		// Dragon Fire costs 25 time gems, taking 50 down to 25, and it writes W009.
		Assert.Equal(25, ItemManager.Instance.GetTimeGems());
		Assert.True(PlayerPrefs.HasKey("W009"));

		Click(m_Weapons, "Back");
		Click(m_Weapons, "Back");
		// Two Back clicks return to the first page, where the machine gun is still locked.
		Assert.Equal("Machine", tiles[3].nameLabel.text);
		Assert.Equal("LOCKED", tiles[3].itemStatusLabel.text);
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().levelToLoad = "Level 1-5";
		// After levelToLoad moves to "Level 1-5", the tiles are refreshed and the machine gun can
		// be bought.
		m_Weapons.SetUpdateItems(true);
		Host.Step();
		Assert.Equal("BUY NOW!", tiles[3].itemStatusLabel.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AbilityIsUpgradedForGoldOnceItsGuardianHasTheLevel()
	{
		BuildSquadScreen("Level 1-4");
		// The abilities panel is added before Wake so that it starts with the rest of the screen.
		SquadSetupAbilityManager abilities = Wire(Child("AbilitiesPanel", m_Squad.gameObject).AddComponent<SquadSetupAbilityManager>(), true);
		abilities.squadSetup = m_Squad;
		abilities.abilitySlots = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject slot = abilities.abilitySlots[i] = Child("AbilitySlot_" + i, abilities.gameObject);
			Child("costBackground", Child("Buy_soft-" + i, slot)).AddComponent<UISprite>();
			Child("LevelLabel", slot).AddComponent<UILabel>();
			Child("NameLabel", slot).AddComponent<UILabel>();
			Child("CharSprite", slot).AddComponent<UISprite>();
			Child("Lock", slot);
		}
		UpgradeWindowManager window = Wire(Child("UpgradeWindow", m_Root).AddComponent<UpgradeWindowManager>(), true);
		m_Squad.abilityPanel = abilities.transform;
		Wake();
		MissionController mc = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		CharacterItem retro = ItemManager.Instance.GetCharacterByName("Retro");
		mc.characters.Add(retro);
		mc.abilityNames.Add(retro.abilityName);
		// Retro is the only character, so only slot 0 holds an ability (Black Hole at L1), and
		// slot 1 is hidden.
		m_Squad.abilityPanel.SendMessage("UpdateAbilities", m_Slots);
		Assert.Equal("L1", abilities.abilitySlots[0].transform.Find("LevelLabel").GetComponent<UILabel>().text);
		Assert.False(abilities.abilitySlots[1].activeSelf);

		// Black Hole level 2 needs Retro at level 3.
		Click(abilities, "Buy_soft-0");
		Assert.True(abilities.cantUpgrade.activeSelf);
		// Black Hole level 2 needs Retro at level 3, so the cantUpgrade notice opens instead of
		// the window.
		Assert.Equal("Upgrade Retro to level 3 to upgrade Black Hole", abilities.upgradeCharLabel.text);

		ItemManager.Instance.SaveItemLevel(retro, 3);
		ItemManager.Instance.AddGold(2500);
		m_Squad.abilityPanel.SendMessage("UpdateAbilities", m_Slots);
		Click(abilities, "Buy_soft-0");
		Assert.Equal("2000", window.costLabel.text);
		Click(window, "Purchase");
		// With Retro at level 3 and 2500 gold, the 2000 upgrade leaves 500.
		Assert.Equal(500, ItemManager.Instance.GetGold());
		// The ability's level is stored as a string under its name.
		Assert.Equal("TG101_2", PlayerPrefs.GetString("Black Hole"));
		Assert.Equal("L2", abilities.abilitySlots[0].transform.Find("LevelLabel").GetComponent<UILabel>().text);
		Assert.Equal("500", m_Squad.goldText.text);

		// Level 3 costs 4000 and Retro must reach level 5 first.
		Click(abilities, "Buy_soft-0");
		Assert.Equal("Upgrade Retro to level 5 to upgrade Black Hole", abilities.upgradeCharLabel.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void HelmetIsBoughtWithTimeGemsEquippedByDragAndRemoved()
	{
		BuildSquadScreen("Level 1-4");
		// A separate slot holding only a Ninja with a HeadSlot, which is where helmets are
		// dropped.
		GameObject ninja = Child("NinjaSlot_0", m_Root, new Vector3(300, 0, 10));
		ninja.AddComponent<BoxCollider>().size = new Vector3(60, 60, 1);
		Child("Spotlight", ninja).AddComponent<Light>();
		Child("HeadSlot", Child("Ninja", ninja)).tag = "HeadSlot";
		GameObject panel = Child("CustomizePanel", m_Squad.gameObject);
		CustomizePanelManager custom = panel.AddComponent<CustomizePanelManager>();
		custom.popupDarkener = m_Chars.popupDarkener;
		custom.storeItems = new SquadItemManager[4];
		for (int i = 0; i < 4; i++)
		{
			custom.storeItems[i] = Tile("CustomStoreItem_" + i, panel, "Customizables", new Vector3(-300 + 150 * i, 100, 10));
			custom.storeItems[i].removeBtn = Child("Remove", custom.storeItems[i].gameObject);
		}
		// H002 = 1 makes tile 1's helmet owned before the screen starts.
		PlayerPrefs.SetInt("H002", 1);
		Wake();
		SquadItemManager visor = custom.storeItems[3];
		Assert.Equal("BUY NOW!", visor.itemStatusLabel.text);

		Click(visor, "Buy_soft");
		Assert.Equal("30", m_Purchase.costLabel.text);
		Assert.Equal("timeGem", m_Purchase.currencySprite.spriteName);
		Click(m_Purchase, "Purchase");
		// The visor costs 30 time gems, so 50 - 30 = 20. H004 = 1 marks it owned.
		Assert.Equal(20, ItemManager.Instance.GetTimeGems());
		Assert.Equal(1, PlayerPrefs.GetInt("H004"));
		Assert.Equal("\nOwned", visor.itemStatusLabel.text);

		// The visor replaces the Viking helmet on the head.
		Drag(custom.storeItems[1].charDrag, custom.storeItems[1].transform.position, ninja.transform.position);
		Drag(visor.charDrag, visor.transform.position, ninja.transform.position);
		Assert.Equal("RetroSpaceVisor", ninja.transform.Find("Ninja/HeadSlot").GetChild(0).name);
		// The second drop replaces the first helmet, so the HeadSlot keeps a single child: the
		// visor.
		Assert.Equal(1, ninja.transform.Find("Ninja/HeadSlot").childCount);
		Assert.True(visor.removeBtn.activeSelf);

		Click(visor, "Remove");
		Assert.Equal(0, ninja.transform.Find("Ninja/HeadSlot").childCount);
		// Removing the visor empties the HeadSlot, sets slot 0's equipped index to -1 and hides
		// the button.
		Assert.Equal(-1, custom.equippedIndex[0]);
		Assert.False(visor.removeBtn.activeSelf);

		// Not enough time gems for the hat: nothing is bought.
		Click(custom.storeItems[0], "Buy_soft");
		Click(m_Purchase, "Purchase");
		// With 20 time gems, the hat's purchase is refused, and H001 is never written.
		Assert.Equal(20, ItemManager.Instance.GetTimeGems());
		Assert.False(PlayerPrefs.HasKey("H001"));
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NeedMorePopupBuysTheShortfallWithTimeGemsOrClosesLeavingAllUnchanged()
	{
		ItemManager.Instance.AddGold(1000);
		BuildSquadScreen("Level 1-4");
		Wake();
		SquadItemManager george = m_Chars.storeItems[2];
		Click(george, "Buy_soft");
		Click(m_Purchase, "Purchase");
		NeedMoreManager needMore = GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>();
		Assert.Equal("Not Enough Gold", needMore.header.text);
		// With 1000 gold, George is 1500 short, and the popup prices that shortfall at 14 time
		// gems.
		Assert.Equal("14", needMore.costLabel.text);
		Click(needMore, "Close");
		Host.Step();
		Assert.Null(GameObject.Find("NeedMorePanel"));
		Assert.Equal(1000, ItemManager.Instance.GetGold());
		// Closing the popup changes nothing: 1000 gold, 50 time gems, no TG_003.
		Assert.Equal(50, ItemManager.Instance.GetTimeGems());
		Assert.False(PlayerPrefs.HasKey("TG_003"));

		// 1500 gold short costs 14 time gems; the purchase then goes through.
		Click(george, "Buy_soft");
		Click(m_Purchase, "Purchase");
		Click(GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>(), "Buy");
		Host.Step();
		Assert.Null(GameObject.Find("NeedMorePanel"));
		Assert.Equal(0, ItemManager.Instance.GetGold());
		// Buy converts the shortfall and completes the purchase: 50 - 14 = 36 time gems, with all
		// 1000 gold spent.
		Assert.Equal(36, ItemManager.Instance.GetTimeGems());
		Assert.Equal(1, PlayerPrefs.GetInt("TG_003"));
		Assert.Equal("UPGRADE", george.itemStatusLabel.text);

		// Too few time gems for the shortfall: the popup can only send the player to the shop.
		ItemManager.Instance.SpendTimeGem(30);
		Click(m_Weapons.storeItems[2], "Buy_soft");
		Click(m_Purchase, "Purchase");
		needMore = GameObject.Find("NeedMorePanel").GetComponent<NeedMoreManager>();
		// 36 - 30 = 6 time gems are left, and the shotgun needs 1500 dark matter with none held.
		Assert.Equal("Buy the Missing \n 1500 \nDark Matter", needMore.missingLabel.text);
		Click(needMore, "Buy");
		// Too few time gems for the shortfall, so Buy changes the label to "Enter Shop" and spends
		// nothing.
		Assert.Equal("Enter Shop", needMore.costLabel.text);
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Assert.Equal(6, ItemManager.Instance.GetTimeGems());
		Assert.Empty(Host.Errors);
	}
}
