/*
 * Multiplayer raid tests run against the test BigDB. Rival stores other players' bases as copies
 * of this player's PlayerLevel row, and Raid stores raided-by records. RaidScene builds the "MP
 * Level 1" scene that Host loads, while ResultsPrefab and RaidedPrefab register the HUD prefabs
 * that raid code instantiates. Each test enters the base through BaseTests.EnterBase and then
 * drives the HUD with Click and Host.Step. It checks the dark-matter charge, the matched opponent
 * key, loot, skill and the Raids table.
 */
using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// Raids on another stored player's base, the raided-by list and revenge.
/// </summary>
public class RaidTests : GameTest
{
	/// <summary>The "MP Level 1" scene: the opponent's base spawned by MPManager, the raid HUD, the objective, the exit.</summary>
	static void RaidScene()
	{
		GameObject hudCam = new GameObject("HUDCamera");
		hudCam.tag = "HUDCamera";
		hudCam.AddComponent<Camera>();
		// The building holder is found by its tag, and the raid test later damages every
		// TowerObject placed under it.
		new GameObject("Buildings").tag = "MP_BuildingHolder";
		new GameObject("Enemies");
		new GameObject("Cutscene").transform.parent = new GameObject("Level Start").transform;
		// Children are flagged active while the root is still inactive, so none starts until
		// root.SetActive(true) at the end, by which point all of them exist.
		GameObject root = Inactive("Scene");
		Inactive("Combat Manager", root).AddComponent<CombatManager>();
		Inactive("MPManager", root).AddComponent<MPManager>();
		Inactive("PlayerStats", root).AddComponent<PlayerLevelCollection>().XpPerLevel = new int[] { 100, 200, 300 };
		MPRaidHUDManager raid = Inactive("MPRaid", root).AddComponent<MPRaidHUDManager>();
		// The raid costs table is { 10, 50, 75 }; the raids below cost 50 and 10 dark matter.
		Set(Wire(raid), "raidCosts", new int[] { 10, 50, 75 });
		ObjectivePopoutManager popout = Wire(Inactive("ObjectivePopout", root).AddComponent<ObjectivePopoutManager>());
		ObjectiveManager objectives = Inactive("ObjManager", root).AddComponent<ObjectiveManager>();
		objectives.UseMultiplayerBehavior = true;
		objectives.objPopout = popout;
		Wire(Inactive("MultiplayerObj", objectives.gameObject).AddComponent<MultiplayerObj>());
		Inactive("Evacuation", root).AddComponent<Evacuation>();
		foreach (Transform t in root.transform)
		{
			t.gameObject.SetActive(true);
		}
		// MultiplayerObj is a grandchild of root, so the loop over direct children does not reach
		// it and it is activated on its own.
		objectives.transform.Find("MultiplayerObj").gameObject.SetActive(true);
		root.SetActive(true);
	}

	static void ResultsPrefab()
	{
		// Each pickup prefab is named after its type and registered under the path the raid code
		// loads it from.
		foreach (System.Type pickup in new System.Type[] { typeof(Antimatter), typeof(GoldCoin) })
		{
			GameObject p = Host.CreatePrefab(pickup.Name);
			p.AddComponent(pickup);
			Host.SetPrefab(pickup == typeof(GoldCoin) ? "Pickups/Pickup_GoldCoin" : "Pickups/Pickup_Antimatter", p);
		}
		GameObject panel = Host.CreatePrefab("PostMPPanel");
		PostMPPanelManager results = Wire(panel.AddComponent<PostMPPanelManager>());
		Get<GameObject>(results, "nextBtn").AddComponent<BoxCollider>();
		UISprite[] medallions = new UISprite[3];
		for (int i = 0; i < 3; i++)
		{
			medallions[i] = new GameObject("Medallion" + i).AddComponent<UISprite>();
			medallions[i].transform.parent = panel.transform;
		}
		// There are three medallion sprites, each parented to the panel.
		Set(results, "medallions", medallions);
		Host.SetPrefab("HUD/PostMPPanel", panel);
	}

	/// <summary>Another player's base stored on the server: a copy of this player's, with loot in its gold collector.</summary>
	internal static void Rival(string key, string name, int skill, bool shielded)
	{
		// The rival starts as a copy of this device's own row, so its base has the same buildings.
		DatabaseObject row = ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier);
		row.Set("UserName", name);
		row.Set("RankedSkill", skill);
		row.Set("isShielded", shielded);
		row.Set("ShieldEndTime", System.DateTime.UtcNow.AddDays(1));
		((DatabaseArray)row["Buildings"]).GetObject(2).Set("CurrentWorth", "400");
		new BigDB().CreateObject("PlayerLevel", key, row, delegate(DatabaseObject r) { });
		// One step lets the stored row be processed before the test goes on.
		Host.Step(1);
	}

	[Fact]
	public void ARaidIsPaidMatchedFoughtSettledAndTheRaidedBaseRecordsTheLoss()
	{
		ServerController server = BaseTests.EnterBase();
		// Two rivals are stored: a shielded one with skill 7 and an unshielded one with skill 30.
		Rival("guarded", "Guard", 7, true);
		Rival("rival", "Rival", 30, false);
		ResultsPrefab();
		Host.SetScene("MP Level 1", RaidScene);
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		ItemManager.Instance.AddGold(100);
		MPEController.instance.SelectObject(GameObject.Find("TimeMachine_MP").GetComponent<MPEStructureItem>());
		Click(hud.selectedHandler, "03_Upgrade");
		Click(hud.infoWindow, "Upgrade");
		// The Time Machine upgrade uses the 100 gold, and 125 steps of 1 are run before the raid
		// is tried.
		Host.Step(125, 1f);
		ItemManager.Instance.AddDarkMatter(5);
		Click(hud, "Attack");
		// This raid costs 50, and the first RaidContinue shows the activeShield panel.
		Assert.Equal("50", Get<UILabel>(hud, "raidCostLabel").text);
		Click(hud, "RaidContinue");
		Assert.True(Get<GameObject>(hud, "activeShield").activeSelf);
		Click(hud, "RaidContinue");
		// With only 5 dark matter the raid does not start: the editor scene stays loaded and
		// NeedMorePanel is shown.
		Host.Step(3);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.NotNull(GameObject.Find("NeedMorePanel"));

		ItemManager.Instance.AddDarkMatter(95);
		Click(hud, "Attack");
		Click(hud, "RaidContinue");
		Click(hud, "RaidContinue");
		Host.Step(8);
		Assert.Equal("MP Level 1", Application.loadedLevelName);
		// With 100 dark matter the unshielded rival is matched and 50 is charged, leaving 50, and
		// this player's own shield is switched off on the server.
		Assert.Equal("rival", server.RaidingKey);
		Assert.Equal(50, ItemManager.Instance.GetDarkMatter());
		Assert.False(ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetBool("isShielded"));
		MPRaidHUDManager raid = GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>();
		Assert.Equal("Rival", Get<UILabel>(raid, "playerLabel").text);
		Assert.Equal("50", Get<UILabel>(raid, "raidCostLabel").text);
		Assert.Equal("1125", Get<UILabel>(raid, "availableGold").text);
		Assert.Equal("5", Get<UILabel>(raid, "availableTrophies").text);

		PlayerLevelCollection stats = GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>();
		int xp = stats.PlayerCurrentXP;
		// Damaging every tower in turn, one step apart, ends the raid with two stars and one more
		// XP.
		foreach (TowerObject tower in GameObject.Find("Buildings").GetComponentsInChildren<TowerObject>())
		{
			tower.SendMessage("TakeDamage", 1000f);
			Host.Step(1);
		}
		Host.Step(3);
		Assert.Equal(2, GameObject.Find("MultiplayerObj").GetComponent<MultiplayerObj>().ReturnStarCount());
		Assert.Equal(xp + 1, stats.PlayerCurrentXP);
		PostMPPanelManager results = GameObject.Find("PostMPPanel(Clone)").GetComponent<PostMPPanelManager>();
		Assert.Equal("1125", Get<UILabel>(results, "v_coinsCollected").text);
		Assert.Equal("5", Get<UILabel>(results, "v_score").text);
		// The loot of 1125 is paid into gold. The rival's row records 125 gold lost, this player's
		// RankedSkill becomes 11, and a Raids row keyed by the rival names this player as raider.
		Assert.Equal(1125, ItemManager.Instance.GetGold());
		DatabaseObject rival = ServerTests.Row("PlayerLevel", "rival");
		Assert.Equal(125, rival.GetInt("GoldCurrencyLost"));
		Assert.Equal(11, ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetInt("RankedSkill"));
		DatabaseObject[] raids = null;
		new BigDB().LoadRange("Raids", "SystemKey", new object[] { "rival" }, null, null, 1, delegate(DatabaseObject[] r) { raids = r; });
		Assert.Equal(ServerTests.Row("PlayerLevel", SystemInfo.deviceUniqueIdentifier).GetString("UserName"), raids[0].GetString("RaiderName"));
		Click(results, "Next");
		Host.Step(5);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		// The XP gained in the raid is still there after the editor scene loads.
		Assert.Equal(xp + 1, GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>().PlayerCurrentXP);
		Assert.Empty(Host.Errors);
	}

	/// <summary>The raided-by window the HUD opens: a row template holding the raider's info and its Revenge button.</summary>
	static void RaidedPrefab()
	{
		GameObject window = Host.CreatePrefab("BeenRaided");
		new GameObject("Anchor").AddComponent<UIAnchor>().transform.parent = window.transform;
		RaidPanelManager panel = window.AddComponent<RaidPanelManager>();
		GameObject row = new GameObject("RaidRow");
		row.transform.parent = window.transform;
		// The row template is wired back to its panel, and the panel keeps the template as
		// raidTemp and a Rows object under List as the parent for the rows it creates.
		Set(Wire(row.AddComponent<RaidPanelPlayerInfoManager>()), "raidPanel", panel);
		Set(panel, "raidTemp", row);
		GameObject list = new GameObject("List");
		list.transform.parent = window.transform;
		Set(panel, "raidPanel", new GameObject("Rows"));
		Get<GameObject>(panel, "raidPanel").transform.parent = list.transform;
		Wire(panel);
		Host.SetPrefab("HUD/BeenRaided", window);
	}

	static void Raid(string raider, string name, int gold)
	{
		DatabaseObject record = new DatabaseObject();
		record.Set("SystemKey", SystemInfo.deviceUniqueIdentifier);
		record.Set("RaiderKey", raider);
		record.Set("RaiderName", name);
		record.Set("RaiderLevel", 2);
		record.Set("RaiderWon", true);
		record.Set("Performance", 3);
		record.Set("GoldCurrencyChange", gold);
		record.Set("DMCurrencyChange", 0);
		// The record is a won raid with RaidTime set to five hours ago, stored in round-trip "o"
		// format.
		record.Set("RaidTime", System.DateTime.UtcNow.AddHours(-5).ToString("o"));
		new BigDB().CreateObject("Raids", null, record, delegate(DatabaseObject r) { });
	}

	[Fact]
	public void TheRaidedByListShowsRaidersAndRevengeRaidsThemUnlessShielded()
	{
		ServerController server = BaseTests.EnterBase();
		Rival("guarded", "Guard", 7, true);
		Rival("rival", "Rival", 30, false);
		Raid("guarded", "Guard", 40);
		Raid("rival", "Rival", 125);
		ResultsPrefab();
		RaidedPrefab();
		Host.SetScene("MP Level 1", RaidScene);
		LoadManager.Instance.LoadSceneAndMPEditor();
		Host.Step(6);
		RaidPanelPlayerInfoManager[] rows = GameObject.Find("Rows").GetComponentsInChildren<RaidPanelPlayerInfoManager>();
		// Loading the editor lists both stored raiders in one row each; the second row shows 125
		// gold lost and "5 Hours ago".
		Assert.Equal(2, rows.Length);
		Assert.Equal("Guard", Get<UILabel>(rows[0], "playerNameLabel").text);
		Assert.Equal("3", Get<UILabel>(rows[0], "playerLevelLabel").text);
		Assert.Equal("125", Get<UILabel>(rows[1], "goldLost").text);
		Assert.Equal("5 Hours ago", Get<UILabel>(rows[1], "timeSinceLastRaidLabel").text);
		DatabaseObject[] left = null;
		new BigDB().LoadRange("Raids", "SystemKey", new object[] { SystemInfo.deviceUniqueIdentifier }, null, null, 10, delegate(DatabaseObject[] r) { left = r; });
		Host.Step(1);
		// Once the list has been shown, no Raids rows remain for this player.
		Assert.Empty(left);

		// Revenge on the shielded raider shows playerShielded and hides the list instead of
		// starting a raid.
		Click(rows[0], "Revenge");
		Host.Step(2);
		RaidPanelManager panel = GameObject.Find("BeenRaided(Clone)").GetComponent<RaidPanelManager>();
		Assert.True(Get<GameObject>(panel, "playerShielded").activeSelf);
		Assert.False(panel.transform.Find("List").gameObject.activeSelf);
		Click(panel, "CloseShielded");
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		ItemManager.Instance.AddDarkMatter(5);
		Click(rows[1], "Revenge");
		// A revenge raid costs 10. With 5 dark matter it stops at NeedMorePanel; with 10 it starts
		// against "rival" and leaves 0.
		Assert.Equal("10", Get<UILabel>(hud, "raidCostLabel").text);
		Click(hud, "RaidContinue");
		Click(hud, "RaidContinue");
		Assert.NotNull(GameObject.Find("NeedMorePanel"));
		ItemManager.Instance.AddDarkMatter(5);
		Click(rows[1], "Revenge");
		Click(hud, "RaidContinue");
		Click(hud, "RaidContinue");
		Host.Step(8);
		Assert.Equal("MP Level 1", Application.loadedLevelName);
		Assert.Equal("rival", server.RaidingKey);
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		// EndRaid returns to the editor scene.
		Click(GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>(), "EndRaid");
		Host.Step(6);
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void WithNoBaseToRaidTheRaidIsUnavailableAndNothingIsCharged()
	{
		BaseTests.EnterBase();
		// The only stored rival is shielded, so there is no base to match.
		Rival("guarded", "Guard", 7, true);
		MPHUDManager hud = GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>();
		ItemManager.Instance.AddDarkMatter(100);
		Click(hud, "Attack");
		Click(hud, "RaidContinue");
		Click(hud, "RaidContinue");
		Host.Step(5);
		Assert.True(Get<GameObject>(hud, "raidUnavailable").activeSelf);
		// raidUnavailable is shown, the 100 dark matter is untouched, and the editor scene stays
		// loaded.
		Assert.Equal(100, ItemManager.Instance.GetDarkMatter());
		Assert.Equal("MP Editor", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}
}
