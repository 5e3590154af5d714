using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// E2: the mission HUD (currencies, store, compass, treasures, revive) and the pause menu.
/// </summary>
public class HudTests : GameTest
{
	HUDManager m_Hud;
	GameObject m_Store;

	/// <summary>A mission scene with the HUD bar, the music object and the panels the HUD loads.</summary>
	void Scene(string level, System.Action<GameObject> fill = null, System.Action more = null)
	{
		m_Store = Level.Prefab("HUD/MissionStorePanel", typeof(UIPanel));
		m_Store.AddComponent<StorePanel>();
		Level.Prefab("HUD/RevivePanel", typeof(ReviveManager));
		Level.Prefab("Music/Colonial", typeof(AudioSource));
		Level.Build(level, fill ?? (man => Level.Objective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal").transform.position = new Vector3(100, 0, 0)), more);
		Make<MusicManager>("Music").tag = "Music";
		new GameObject("parentAnchor").transform.parent = Level.Hud.transform;
		GameObject bar = Level.Hud.transform.Find("HUD").gameObject;
		m_Hud = bar.AddComponent<HUDManager>();
		m_Hud.goldLabel = Make<UILabel>("Gold", bar);
		m_Hud.dmLabel = Make<UILabel>("DarkMatter", bar);
		m_Hud.tgLabel = Make<UILabel>("TimeGems", bar);
		m_Hud.goldLabel.text = m_Hud.dmLabel.text = m_Hud.tgLabel.text = "0";
		m_Hud.currencyGO = new GameObject("Currency");
		m_Hud.treasures = new GameObject("TreasuresButton");
		m_Hud.treasures.SetActive(false);

		UIFont font = Level.Font;
		GameObject card = Level.Prefab("HUD/ObjectiveCard", null, "Header", "Info");
		card.transform.Find("Header").gameObject.AddComponent<UILabel>().font = font;
		card.transform.Find("Info").gameObject.AddComponent<UILabel>().font = font;
		GameObject pause = Level.Prefab("HUD/ObjectivePanel", null, "MissionLabel", "Map", "Missions", "AbortWindow");
		ObjectivePanelManager menu = pause.AddComponent<ObjectivePanelManager>();
		menu.missionLabel = pause.transform.Find("MissionLabel").gameObject.AddComponent<UILabel>();
		menu.missionMap = pause.transform.Find("Map");
		menu.missionTemp = card;
		menu.missionContainer = pause.transform.Find("Missions").gameObject;
		Set(menu, "abortWindow", pause.transform.Find("AbortWindow").gameObject).abortWindow().SetActive(false);
	}

	[Fact]
	public void HudCountsUpCurrenciesAndOpensTreasuresStoreAndRevive()
	{
		ItemManager.Instance.AddGold(500);
		ItemManager.Instance.AddDarkMatter(300);
		Scene("Level 2-1");
		Host.Step(2);
		Assert.NotEqual("500", m_Hud.goldLabel.text);
		Host.Step(40);
		Assert.Equal(new[] { "500", "300", "50" }, new[] { m_Hud.goldLabel.text, m_Hud.dmLabel.text, m_Hud.tgLabel.text });

		Click(m_Hud, "Treasures");
		Assert.NotNull(GameObject.Find("TreasuresPanel"));
		Click(m_Hud, "Store");
		GameObject store = GameObject.Find("MissionStorePanel");
		Assert.Equal(Level.Hud.transform, store.transform.parent);
		Assert.Equal(new List<string> { "UpdateCurrency", "UpdateItems" }, store.GetComponent<StorePanel>().calls);
		Assert.Equal(0f, Time.timeScale);

		m_Hud.OpenRevival(Level.Leader);
		ReviveManager revive = GameObject.Find("RevivePanel").GetComponent<ReviveManager>();
		Assert.Same(Level.Leader, revive.objectToRevive);
		Assert.True(Level.Combat.revivePanelShowing);
		Level.Clean();
	}

	[Fact]
	public void PauseMenuShowsCardsMapAndMusicAndAbortsToTheMissionScreen()
	{
		Scene("Level 2-1", man =>
		{
			Level.Objective<CollectObj>(man, "Collect", Objective.ObjectiveType.Secondary, "Collect the gem").collectables = new List<GameObject> { new GameObject("Gem") };
			Level.Objective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal");
		});
		Host.Step(5);
		Click(m_Hud, "Compass");
		ObjectivePanelManager menu = GameObject.Find("ObjectivePanel").GetComponent<ObjectivePanelManager>();
		Host.Step(1);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("World 2, Mission 1", menu.missionLabel.text);
		List<string> cards = new List<string>();
		foreach (Transform card in menu.missionContainer.transform)
		{
			cards.Add(card.Find("Header").GetComponent<UILabel>().text + ": " + card.Find("Info").GetComponent<UILabel>().text);
		}
		Assert.Equal(new List<string> { "Primary Objective: Reach the portal", "Bonus Objective: Collect the gem" }, cards);
		Assert.Equal("Map_2-1(Clone)", menu.missionMap.GetChild(0).name);

		Click(menu, "MusicButton");
		Assert.Equal(0, PlayerPrefs.GetInt("PlayMusic", 1));
		Click(menu, "Back");
		Host.Step(1);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("ObjectivePanel"));

		Click(m_Hud, "Compass");
		menu = GameObject.Find("ObjectivePanel").GetComponent<ObjectivePanelManager>();
		Click(menu, "Abort");
		Assert.True(menu.abortWindow().activeSelf);
		Click(menu, "Close");
		Assert.False(menu.abortWindow().activeSelf);
		Click(menu, "Abort");
		Click(menu, "Abort");
		MissionController mission = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		Assert.True(mission.goToMissionSelect);
		Assert.False(mission.completedMission);
		Assert.Equal(1, PlayerPrefs.GetInt("Attempts_2-1"));
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Level.Clean();
	}

	[Fact]
	public void AbortInARaidGoesToTheBaseEditor()
	{
		Scene("Level 2-1");
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().m_bTimeRaid = true;
		Host.Step(5);
		Click(m_Hud, "Compass");
		ObjectivePanelManager menu = GameObject.Find("ObjectivePanel").GetComponent<ObjectivePanelManager>();
		Click(menu, "Abort");
		Click(menu, "Abort");
		Assert.Equal("MP Editor", LoadManager.Instance.ScenetoLoad);
		Assert.Equal(0, PlayerPrefs.GetInt("Attempts_2-1"));
		Level.Clean();
	}

	/// <summary>The level's intro: the cutscene under Level Start with a portal-out event on the leader, the comm link, a HUD button.</summary>
	void Intro()
	{
		GameObject cut = GameObject.Find("Level Start/Cutscene");
		GameObject seq = Level.Inactive("Intro", cut);
		seq.tag = "Sequencer";
		USSequencer sequence = seq.AddComponent<USSequencer>();
		sequence.Duration = 3;
		USPlayPortalOutAnimEvent portal = Level.Inactive("PortalOut", seq).AddComponent<USPlayPortalOutAnimEvent>();
		portal.FireTime = 1;
		portal.AffectedObject = Level.Leader;
		Level.Inactive("PortalFx", Level.Leader);
		portal.gameObject.SetActive(true);
		seq.AddComponent<AutoPlaySequence>().sequence = sequence;
		seq.SetActive(true);
		Level.Popout.AddComponent<FadeHUD>();
		GameObject button = new GameObject("StoreButton");
		button.transform.parent = Level.Hud.transform.Find("HUD");
		button.AddComponent<BoxCollider>();
		Make<UISprite>("Background", button);
		CommLinkHandler comm = Level.Inactive("CommLink", Level.Hud).AddComponent<CommLinkHandler>();
		comm.commContainer = new GameObject("Container").transform;
		comm.commContainer.parent = comm.transform;
		comm.commContainer.localPosition = new Vector3(-1100, 0, 0);
		comm.textLabel = Make<UILabel>("TextLabel", comm.commContainer.gameObject);
		comm.textLabel.text = "";
		comm.gameObject.SetActive(true);
	}

	[Fact]
	public void IntroFreezesPlayRunsFadesTheHudInWithTheCommLinkAndOffersOnce()
	{
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().commLinkText = "Find the spy";
		Level.Prefab("BuyPopup", null);
		Scene("Level 1-3", null, Intro);
		Collider button = GameObject.Find("StoreButton").collider;
		UISprite sprite = button.GetComponentInChildren<UISprite>();
		Host.Step(10);
		Assert.Equal(0, Level.Hud.camera.cullingMask);
		Assert.False(Level.Leader.GetComponent<AstarAI>().enabled);
		Assert.False(Camera.main.GetComponent<CameraFollow>().enabled);
		Assert.Equal(0f, sprite.alpha);
		Assert.False(button.enabled);
		Host.Step(55);
		Assert.True(GameObject.Find("Intro").GetComponent<USSequencer>().IsPlaying);
		Assert.True(Level.Leader.transform.Find("PortalFx").gameObject.activeSelf);
		Assert.Empty(Level.Banners());

		Host.Step(60);
		Assert.Null(GameObject.Find("Intro"));
		Assert.NotEqual(0, Level.Hud.camera.cullingMask);
		Assert.True(Level.Leader.GetComponent<AstarAI>().enabled && Camera.main.GetComponent<CameraFollow>().enabled);
		Assert.Equal(Level.Hud.transform, GameObject.Find("BuyPopup(Clone)").transform.parent);
		Assert.Equal(1, PlayerPrefs.GetInt("OneTimeOffer"));
		Host.Step(10);
		Assert.Contains("PRIMARY OBJECTIVE: REACH THE PORTAL", Level.Banners());
		Host.Step(60);
		CommLinkHandler comm = GameObject.Find("CommLink").GetComponent<CommLinkHandler>();
		Assert.Equal("Find the spy", comm.textLabel.text);
		Host.Step(40);
		Assert.Equal(0f, comm.commContainer.localPosition.x);
		Assert.True(sprite.alpha >= 1f);
		Assert.True(button.enabled);
		Level.Clean();

		Host.LoadScene("Level 1-3");
		Host.Step(180);
		Assert.Null(GameObject.Find("BuyPopup(Clone)"));
		Level.Clean();
	}
}

/// <summary>Stands for the mission store panel prefab (its own job): records the messages the HUD sends it.</summary>
class StorePanel : MonoBehaviour
{
	public List<string> calls = new List<string>();

	void UpdateCurrency()
	{
		calls.Add("UpdateCurrency");
	}

	void UpdateItems()
	{
		calls.Add("UpdateItems");
	}
}

static class PauseMenu
{
	public static GameObject abortWindow(this ObjectivePanelManager menu)
	{
		return (GameObject)typeof(ObjectivePanelManager).GetField("abortWindow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);
	}
}
