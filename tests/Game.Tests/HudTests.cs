/*
 * Builds a mission scene through the Level helper and drives the HUD and pause menu by button
 * names. The tests check labels, time scale, saved prefs and the next scene name held by
 * LoadManager. The intro tests add a cutscene through Level.Intro and check that offers show once
 * and leave out what the player owns. StorePanel records what the HUD sends the store prefab, and
 * PauseMenu reads the menu's private abort window.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The mission HUD (currencies, store, compass, treasures, revive) and the pause menu.
/// </summary>
public class HudTests : GameTest
{
	HUDManager m_Hud;

	/// <summary>
	/// Replaces m_Hud on each call, so a test that builds a second level reads the new HUD.
	/// </summary>
	void Scene(string level, System.Action<GameObject> fill = null, System.Action more = null)
	{
		m_Hud = Level.Mission(level, fill, more);
	}

	[Fact]
	public void HudCountsUpCurrenciesAndOpensTreasuresStoreAndRevive()
	{
		// Currencies are added before the scene, so the HUD counts up to them. After 2 steps gold
		// is not yet "500". After 40 more, all three labels show their totals, with time gems at
		// the new player's 50.
		ItemManager.Instance.AddGold(500);
		ItemManager.Instance.AddDarkMatter(300);
		Scene("Level 2-1");
		Host.Step(2);
		Assert.NotEqual("500", m_Hud.goldLabel.text);
		Host.Step(40);
		Assert.Equal(new[] { "500", "300", "50" }, new[] { m_Hud.goldLabel.text, m_Hud.dmLabel.text, m_Hud.tgLabel.text });

		Click(m_Hud, "Treasures");
		Assert.NotNull(GameObject.Find("TreasuresPanel"));
		// The store is parented under the HUD, receives UpdateCurrency then UpdateItems in that
		// order, and time stops while it is open.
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
		// Objectives are added secondary first, yet the cards list the primary objective first.
		Scene("Level 2-1", man =>
		{
			Level.AddObjective<CollectObj>(man, "Collect", Objective.ObjectiveType.Secondary, "Collect the gem").collectables = new List<GameObject> { new GameObject("Gem") };
			Level.AddObjective<ReachDestObj>(man, "Exit", Objective.ObjectiveType.Primary, "Reach the portal");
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

		// The music button saves PlayMusic as 0. Back followed by one step restores time scale 1
		// and removes the menu.
		Click(menu, "MusicButton");
		Assert.Equal(0, PlayerPrefs.GetInt("PlayMusic", 1));
		Click(menu, "Back");
		Host.Step(1);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("ObjectivePanel"));

		Click(m_Hud, "Compass");
		menu = GameObject.Find("ObjectivePanel").GetComponent<ObjectivePanelManager>();
		// Abort needs two clicks. The first opens the confirm window, which Close hides. The
		// second ends the mission, counts an attempt and chooses "MissionScreen".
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
		// In a raid the same double abort chooses "MP Editor" and counts no attempt.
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

	[Fact]
	public void IntroFreezesPlayRunsFadesTheHudInWithTheCommLinkAndOffersOnce()
	{
		GameManager.Instance.m_MissionController.GetComponent<MissionController>().commLinkText = "Find the spy";
		Level.Prefab("BuyPopup", null);
		Scene("Level 1-3", null, Level.Intro);
		Collider button = GameObject.Find("StoreButton").collider;
		UISprite sprite = button.GetComponentInChildren<UISprite>();
		// While the intro runs, the HUD camera culls everything and the leader's AI and the camera
		// follow are off. The store button is also faded to alpha 0 and disabled.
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

		// Once the sequencer's object is removed, the HUD and controls return, the offer popup
		// opens under the HUD, and OneTimeOffer is saved as 1. The objective banner, comm-link
		// text and slide, and button fade follow over later steps.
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

		// Loading the level again with OneTimeOffer already saved shows no popup.
		Host.LoadScene("Level 1-3");
		Host.Step(180);
		Assert.Null(GameObject.Find("BuyPopup(Clone)"));
		Level.Clean();
	}

	[Fact]
	public void ACutsceneSceneEndsOnTheMissionScreenWithoutPlayingAgain()
	{
		GameObject track = Host.CreatePrefab("Colonial");
		track.AddComponent<AudioSource>();
		Host.SetPrefab("Music/Colonial", track);
		GameObject music = Inactive("BackgroundMusic");
		music.tag = "Music";
		music.AddComponent<MusicManager>();
		music.SetActive(true);
		GameObject cutscene = Inactive("Cutscene");
		USSequencer sequence = cutscene.AddComponent<USSequencer>();
		// USSequencer clamps its running time at Duration and stops playing there. The auto-play
		// must then pick the mission screen rather than start the sequence again.
		sequence.Duration = 1f;
		AutoPlaySequenceBasic autoPlay = cutscene.AddComponent<AutoPlaySequenceBasic>();
		autoPlay.sequence = sequence;
		autoPlay.m_CutsceneObjects = new GameObject[0];
		cutscene.SetActive(true);
		Host.Step(2);
		Assert.True(sequence.IsPlaying);
		Host.Step(33);
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Assert.False(sequence.IsPlaying);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void IntroOffersLeaveOutWhatThePlayerOwns()
	{
		Level.Prefab("BuyPopup", null);
		Level.Prefab("BuyRemoveAdsPopup", null);
		// Owning Magnet leaves out the BuyPopup, yet OneTimeOffer is still saved as 1. BoughtNoAds
		// leaves out the ads popup and keeps OfferedNoAds at 0. Once that key is deleted,
		// reloading shows the ads popup and saves OfferedNoAds as 1.
		PlayerPrefs.SetInt("Magnet", 1);
		Scene("Level 1-3", null, Level.Intro);
		Host.Step(140);
		Assert.Null(GameObject.Find("BuyPopup(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("OneTimeOffer"));

		PlayerPrefs.SetInt("BoughtNoAds", 1);
		Scene("Level 1-4", null, Level.Intro);
		Host.Step(140);
		Assert.Null(GameObject.Find("BuyRemoveAdsPopup(Clone)"));
		Assert.Equal(0, PlayerPrefs.GetInt("OfferedNoAds"));
		PlayerPrefs.DeleteKey("BoughtNoAds");
		Host.LoadScene("Level 1-4");
		Host.Step(140);
		Assert.NotNull(GameObject.Find("BuyRemoveAdsPopup(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("OfferedNoAds"));
		Level.Clean();
	}
}

/// <summary>Stands for the mission store panel prefab (tested on its own): records the messages the HUD sends it.</summary>
class StorePanel : MonoBehaviour
{
	/// <summary>
	/// Messages are appended in arrival order, so the test can check their sequence.
	/// </summary>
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
	/// <summary>
	/// Reads the private abortWindow field by reflection. If that field is renamed, GetField
	/// returns null and the call throws.
	/// </summary>
	public static GameObject abortWindow(this ObjectivePanelManager menu)
	{
		return (GameObject)typeof(ObjectivePanelManager).GetField("abortWindow", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(menu);
	}
}
