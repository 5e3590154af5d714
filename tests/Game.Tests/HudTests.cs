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
	void Scene(string level, System.Action<GameObject> fill = null)
	{
		m_Store = Level.Prefab("HUD/MissionStorePanel", typeof(UIPanel));
		m_Store.AddComponent<StorePanel>();
		Level.Prefab("HUD/RevivePanel", typeof(ReviveManager), "Confirm");
		Level.Prefab("Music/Colonial", typeof(AudioSource));
		Level.Build(level, fill ?? (man => Level.Objective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal")));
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
		Assert.True(Camera.main.GetComponent<CameraFollow>().enabled);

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
