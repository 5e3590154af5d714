/*
 * Drives the main menu, scene loading, background music, the settings panel, the rate prompt, the
 * no-internet warning and the debug menu through xUnit facts built on GameTest's host. Static
 * builders (Music, LoadingScene, MainMenu, Settings, Store) put each screen together by hand.
 * Where a builder starts from an inactive GameObject, the fields are filled through Set before
 * SetActive(true), so the component's Awake sees the finished setup. Each fact steps the host,
 * clicks named buttons and checks labels, PlayerPrefs and scene names, and most facts end by
 * requiring Host.Errors to be empty. PlayerPrefs carry state from one step of a fact to the next,
 * for example the music choice that a second MusicManager reads.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Main menu, scene loading, music, settings, rate prompt, no-internet warning, debug menu.
/// </summary>
public class MenuTests : GameTest
{
	/// <summary>The music object the first scene holds ("BackgroundMusic", tag "Music") and its chapter prefabs.</summary>
	static MusicManager Music()
	{
		// Each chapter name becomes a prefab registered under "Music/<chapter>"; the facts later
		// find its clone by name, such as "Egypt(Clone)".
		foreach (string chapter in new[] { "Colonial", "Egypt", "Viking" })
		{
			GameObject prefab = Host.CreatePrefab(chapter);
			// The music prefabs loop, as their AudioSource's inspector says.
			Set(prefab.AddComponent<AudioSource>(), "m_Loop", true).volume = 0.25f;
			Host.SetPrefab("Music/" + chapter, prefab);
		}
		// Built inactive so that MusicManager's Awake waits until SetActive(true), after the tag
		// has been set.
		GameObject go = Inactive("BackgroundMusic");
		go.tag = "Music";
		MusicManager music = go.AddComponent<MusicManager>();
		go.SetActive(true);
		return music;
	}

	/// <summary>The loading scene: its progress label, loader and loading UI.</summary>
	static void LoadingScene(List<string> shown)
	{
		// Host.SetScene registers a builder that runs when "LoadingScene" is loaded, so these
		// objects appear when LoadManager moves to that scene, not when this helper runs.
		Host.SetScene("LoadingScene", () =>
		{
			UILabel label = Make<UILabel>("PercentageLabel");
			Make<LoadingUIManager>("LoadingUI");
			Make<LevelLoader>("Loader");
			// The Recorder sits on the label's own GameObject but writes into the fact's list, and
			// that list is a plain C# object the fact still holds after the scene changes.
			label.gameObject.AddComponent<Recorder>().Set(label, shown);
		});
	}

	/// <summary>Keeps each text the label shows, frame by frame (the player's eye).</summary>
	class Recorder : MonoBehaviour
	{
		UILabel m_Label;
		List<string> m_Shown;

		public void Set(UILabel label, List<string> shown)
		{
			m_Label = label;
			m_Shown = shown;
		}

		/// <summary>
		/// LateUpdate runs after every Update of the frame, so it sees the text the loading code
		/// set that frame. A text is appended only when it differs from the last entry, so a label
		/// that stays at "30%" for many frames is recorded once.
		/// </summary>
		void LateUpdate()
		{
			// An empty list takes the first text without comparison, which is how "0%\nLoading..."
			// becomes the first entry.
			if (m_Shown.Count == 0 || m_Shown[m_Shown.Count - 1] != m_Label.text)
			{
				m_Shown.Add(m_Label.text);
			}
		}
	}

	/// <summary>
	/// Builds the play screen with every panel, currency label and time-gem popup handed to
	/// PlayScreenManager through Set. Activating it and stepping once lets its Awake and Start run
	/// before the fact reads the labels.
	/// </summary>
	static PlayScreenManager MainMenu()
	{
		// The string is discarded; what matters is that the GameManager.Instance getter runs
		// before the menu is built.
		GameManager.Instance.ToString();
		GameObject go = Inactive("PlayScreen");
		PlayScreenManager menu = go.AddComponent<PlayScreenManager>();
		// Placeholder objects for the panel fields; the facts read their activeSelf to see which
		// panel the menu chose, such as singleplayerNotStarted when no FurthestCompleted is saved.
		foreach (string f in new[] { "rewardScreen", "treasurePanel", "multiplayerStarted", "multiplayerNotStarted", "singleplayerStarted", "singleplayerNotStarted", "socialNetworking", "socialNetworkingAndroid", "rewardScreenAndroid", "m_GameCenter" })
		{
			Set(menu, f, new GameObject(f));
		}
		foreach (string f in new[] { "timeGemLabel", "darkMatterLabel", "goldLabel", "shieldLabel" })
		{
			Set(menu, f, Make<UILabel>(f, go));
		}
		// These two fields take Transforms rather than GameObjects, and each popup carries a child
		// named "highlight".
		foreach (string f in new[] { "earnTimeGems", "earnTimeGemsAndroid" })
		{
			GameObject popup = new GameObject(f);
			new GameObject("highlight").transform.parent = popup.transform;
			Set(menu, f, popup.transform);
		}
		go.SetActive(true);
		Host.Step();
		return menu;
	}

	[Fact]
	public void MainMenuShowsCurrenciesAndStartsTheStoryForANewPlayer()
	{
		// Gold added before the menu is built shows as "300"; the fact expects "0" dark matter and
		// "50" time gems for a new player.
		ItemManager.Instance.AddGold(300);
		PlayScreenManager menu = MainMenu();
		Assert.Equal("300", Get<UILabel>(menu, "goldLabel").text);
		Assert.Equal("0", Get<UILabel>(menu, "darkMatterLabel").text);
		Assert.Equal("50", Get<UILabel>(menu, "timeGemLabel").text);
		Assert.True(Get<GameObject>(menu, "singleplayerNotStarted").activeSelf);

		Click(menu, "Treasures");
		Assert.True(Get<GameObject>(menu, "treasurePanel").activeSelf);
		// Dark matter is added while the treasure panel is open and read after Back, so closing
		// the panel is expected to have refreshed the labels to "40".
		ItemManager.Instance.AddDarkMatter(40);
		Click(menu, "Back");
		Assert.False(Get<GameObject>(menu, "treasurePanel").activeSelf);
		Assert.Equal("40", Get<UILabel>(menu, "darkMatterLabel").text);

		// For a new player PlayStory leads to the comic cutscene scene with multiplayer off; the
		// Step lets the pending load happen.
		Click(menu, "PlayStory");
		Host.Step();
		Assert.Equal("ComicCutsceneTest01", Application.loadedLevelName);
		Assert.False(GameManager.Instance.m_isMultiplayer);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MainMenuSendsAReturningPlayerToMissionSelectAndOpensChallengeAndBase()
	{
		// FurthestCompleted "1-3" marks a returning player, so Mission().goToMissionSelect is set
		// and PlayStory targets "MissionScreen" instead of the cutscene.
		PlayerPrefs.SetString("FurthestCompleted", "1-3");
		PlayScreenManager menu = MainMenu();
		Assert.True(Mission().goToMissionSelect);
		Assert.True(Get<GameObject>(menu, "singleplayerStarted").activeSelf);
		Click(menu, "PlayStory");
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);

		// PlayChallenge and MPEditor each overwrite the mission state: first battle mode in
		// "Viking Arena" through SquadSetup, then a four-member time raid in multiplayer through
		// "MP Editor".
		Click(menu, "PlayChallenge");
		Assert.True(Mission().m_bBattleMode);
		Assert.Equal("Viking Arena", Mission().levelToLoad);
		Assert.Equal("SquadSetup", LoadManager.Instance.ScenetoLoad);

		Click(menu, "MPEditor");
		Assert.True(Mission().m_bTimeRaid);
		Assert.Equal(4, Mission().squadSize);
		Assert.True(GameManager.Instance.m_isMultiplayer);
		Assert.Equal("MP Editor", LoadManager.Instance.ScenetoLoad);
		// ScenetoLoad holds the final destination, while after the Step the loaded level is the
		// intermediate "LoadingScene".
		Host.Step();
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void LoadingGoesThroughTheLoadingSceneWithProgressAndMusicFades()
	{
		// The music object is built before the first Step, and the fact expects its AudioSource to
		// still be playing after MissionScreen has loaded.
		MusicManager music = Music();
		GameManager.Instance.ToString();
		List<string> shown = new List<string>();
		LoadingScene(shown);
		bool built = false;
		// The flag records that the MissionScreen builder ran, that is, that the loader really
		// loaded the scene.
		Host.SetScene("MissionScreen", () => built = true);
		Host.Step();
		AudioSource bgm = music.m_Audio.GetComponent<AudioSource>();
		Assert.Equal(0.25f, music.m_fVolume);

		LoadManager.Instance.LoadScene("MissionScreen", true);
		// Ten steps into the load the volume must already be below its starting 0.25, which shows
		// the fade-out has begun.
		Host.Step(10);
		Assert.True(bgm.volume < 0.25f);
		// At most 100 steps, so a load that never finishes fails the asserts instead of hanging
		// the run.
		for (int i = 0; i < 100 && Application.loadedLevelName != "MissionScreen"; i++)
		{
			Host.Step();
		}
		Assert.True(built);
		// The recorded texts rise in steps of 30% from 0% to 90%. Because the Recorder drops
		// repeats, each value appears once however many frames it stays on screen.
		Assert.Equal(new[] { "0%\nLoading...", "30%\nLoading...", "60%\nLoading...", "90%\nLoading..." }, shown);
		Assert.NotNull(GameObject.Find("MissionController"));
		// Thirty more steps let the loading UI remove itself and the music settle at 0.15
		// (compared to three decimals), below the 0.25 it started at.
		Host.Step(30);
		Assert.Empty(Object.FindObjectsOfType(typeof(LoadingUIManager)));
		Assert.Equal(0.15f, bgm.volume, 3);
		Assert.True(bgm.isPlaying);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void MusicFollowsTheChapterAndTheSavedOnOffChoice()
	{
		MusicManager music = Music();
		Host.Step();
		// After ChangeMusic(2, true) and 40 steps, the Egypt clone is the single AudioSource
		// anywhere under the music object, playing at the prefab's 0.25.
		music.ChangeMusic(2, true);
		Host.Step(40);
		Assert.Equal("Egypt(Clone)", music.m_Audio.name);
		Assert.Single(music.GetComponentsInChildren<AudioSource>());
		AudioSource egypt = music.m_Audio.GetComponent<AudioSource>();
		Assert.True(egypt.isPlaying);
		Assert.Equal(0.25f, egypt.volume);

		// The pause panel's MusicButton, used inside a level, stops the Egypt source and saves
		// PlayMusic as 0.
		Host.LoadScene("Level 1-1");
		ObjectivePanelManager pause = Make<ObjectivePanelManager>("ObjectivePanel");
		Host.Step();
		Click(pause, "MusicButton");
		Assert.False(egypt.isPlaying);
		Assert.Equal(0, PlayerPrefs.GetInt("PlayMusic"));

		// The next launch's music object obeys the saved choice, whatever the chapter.
		Object.Destroy(music.gameObject);
		Host.Step();
		music = Music();
		// No Step follows construction, yet ChangeMusic(3) already reflects PlayMusic 0:
		// GetMusicToggle is false and the new source is not playing.
		music.ChangeMusic(3);
		Assert.False(music.GetMusicToggle());
		Assert.False(music.m_Audio.GetComponent<AudioSource>().isPlaying);
		Assert.Empty(Host.Errors);
	}

	/// <summary>The settings panel (opened over the menu), its On/Off label pairs and fonts.</summary>
	static SettingsPanelManager Settings(UIFont large)
	{
		// Fields are wired while the object is inactive; the Step after activation lets the
		// manager's start-up apply the saved choices before the fact reads them.
		GameObject go = Inactive("SettingsPanel");
		SettingsPanelManager settings = go.AddComponent<SettingsPanelManager>();
		Set(settings, "large", large);
		Set(settings, "normal", Make<UIFont>("Normal"));
		// Each of the four settings gets an On and an Off label, such as "musicOn" and "musicOff";
		// the facts read which one of the pair holds the large font.
		foreach (string f in new[] { "music", "sfx", "record", "aim" })
		{
			Set(settings, f + "OnLabel", Make<UILabel>(f + "On", go));
			Set(settings, f + "OffLabel", Make<UILabel>(f + "Off", go));
		}
		Set(settings, "btnLegal", new GameObject("Legal"));
		Set(settings, "legalButtons", Inactive("LegalButtons"));
		go.SetActive(true);
		Host.Step();
		return settings;
	}

	[Fact]
	public void SettingsTogglesAreSavedAndLinksAndSupportMailGoOut()
	{
		MusicManager music = Music();
		UIFont large = Make<UIFont>("Large");
		// A fresh panel is expected to start with RecordVideo 1, AimAssist 0 and the large font on
		// the music On label.
		SettingsPanelManager settings = Settings(large);
		Assert.Same(large, settings.musicOnLabel.font);
		Assert.Equal(1, PlayerPrefs.GetInt("RecordVideo"));
		Assert.Equal(0, PlayerPrefs.GetInt("AimAssist"));

		// Each toggle saves its PlayerPrefs key and moves the large font to the clicked label;
		// MusicOff and MusicOn also stop and restart the music built above.
		Click(settings, "MusicOff");
		Assert.Same(large, settings.musicOffLabel.font);
		Assert.Equal(0, PlayerPrefs.GetInt("PlayMusic"));
		Assert.False(music.m_Audio.GetComponent<AudioSource>().isPlaying);
		Click(settings, "MusicOn");
		Assert.Equal(1, PlayerPrefs.GetInt("PlayMusic"));
		Assert.True(music.m_Audio.GetComponent<AudioSource>().isPlaying);
		Click(settings, "AimAssistOn");
		Assert.Equal(1, PlayerPrefs.GetInt("AimAssist"));
		Assert.Same(large, settings.aimOnLabel.font);
		Click(settings, "RecordOff");
		Assert.Equal(0, PlayerPrefs.GetInt("RecordVideo"));
		Assert.Same(large, settings.recordOffLabel.font);
		Click(settings, "SfxOn");
		Assert.Same(large, settings.sfxOnLabel.font);

		// Support, Twitter and Facebook are checked through what the host records: the last entry
		// in EtceteraAndroid.Emails and Host.LastOpenedURL.
		Click(settings, "Support");
		Assert.Equal("support@studio.example: Customer Support", EtceteraAndroid.Emails[EtceteraAndroid.Emails.Count - 1]);
		Click(settings, "Twitter");
		Assert.Equal("https://twitter.com/ExampleStudio", Host.LastOpenedURL);
		Click(settings, "Facebook");
		Assert.StartsWith("https://www.facebook.com/", Host.LastOpenedURL);
		// Legal swaps the single Legal button for the LegalButtons group.
		Click(settings, "Legal");
		Assert.True(settings.legalButtons.activeSelf);
		Assert.False(settings.btnLegal.activeSelf);
		// After Close and a Step the panel is destroyed, and Unity's overloaded == then reports it
		// as null even though the C# reference remains.
		Click(settings, "Close");
		Host.Step();
		Assert.True(settings == null);

		// Opened again, the panel shows the saved choices.
		settings = Settings(large);
		Assert.Same(large, settings.musicOnLabel.font);
		Assert.Same(large, settings.aimOnLabel.font);
		Assert.Same(large, settings.recordOffLabel.font);
		Assert.Equal(0, PlayerPrefs.GetInt("RecordVideo"));
		Assert.Empty(Host.Errors);
	}

	/// <summary>The store screen before squad setup, with the squad setup panel beside it (inactive; its own
	/// squad scene is not built here, so its Start logs errors once it opens).</summary>
	static StoreManager Store()
	{
		// The rate prompt is a registered prefab, so the facts find the spawned copy by its
		// RateAppManager type.
		GameObject popup = Host.CreatePrefab("RateAppPopup");
		popup.AddComponent<RateAppManager>();
		Host.SetPrefab("HUD/RateAppPopup", popup);
		new GameObject("HUDCamera").tag = "HUDCamera";
		StoreManager store = Make<StoreManager>("Store");
		// Each store panel is created and then switched off through reflection on the public field
		// of the same name, so the store starts with all five panels hidden.
		foreach (string f in new[] { "treasurePanel", "guardiansPanel", "weaponsPanel", "boostsPanel", "specialsPanel" })
		{
			Set(store, f, Make<UIPanel>(f, store.gameObject));
			((UIPanel)store.GetType().GetField(f).GetValue(store)).gameObject.SetActive(false);
		}
		store.charPanel = new GameObject("CharacterPanel");
		// The squad setup stays inactive here; the rate fact expects it to be active once the
		// prompt has been answered.
		GameObject squad = Inactive("SquadSetup");
		store.squadSetup = squad.AddComponent<SquadSetupManager>();
		store.squadSetup.nextBtn = new GameObject("Next");
		store.squadSetup.nextBtn.AddComponent<BoxCollider>();
		store.squadSetup.goldText = Make<UILabel>("Gold", squad);
		store.squadSetup.orbText = Make<UILabel>("Orbs", squad);
		store.squadSetup.timeGemText = Make<UILabel>("Gems", squad);
		return store;
	}

	[Fact]
	public void RatePromptShowsOnceBeforeLevelOneThreeAndRemembersTheAnswer()
	{
		GameManager.Instance.ToString();
		// AskedForReview moves through these values in the asserts: 1 once the prompt has shown, 3
		// after Yes, and 1 again after No following a reset to 0.
		Mission().levelToLoad = "Level 1-3";
		Click(Store(), "Next");
		RateAppManager prompt = (RateAppManager)Object.FindObjectsOfType(typeof(RateAppManager))[0];
		Assert.Equal(1, PlayerPrefs.GetInt("AskedForReview"));
		// Yes opens the store-listing URL, destroys the prompt and lets the flow continue to the
		// now active squad setup.
		Click(prompt, "Yes");
		Host.Step();
		Assert.Equal("market://details?id=com.gamestudio.ntp", Host.LastOpenedURL);
		Assert.Equal(3, PlayerPrefs.GetInt("AskedForReview"));
		Assert.Empty(Object.FindObjectsOfType(typeof(RateAppManager)));
		Assert.True(GameObject.Find("SquadSetup").activeSelf);

		// With AskedForReview at 3, a second Next shows no prompt.
		Click(Store(), "Next");
		Assert.Empty(Object.FindObjectsOfType(typeof(RateAppManager)));

		// Resetting the key to 0 isolates the level check: "Level 1-4" gets no prompt and "Level
		// 1-3" does.
		PlayerPrefs.SetInt("AskedForReview", 0);
		Mission().levelToLoad = "Level 1-4";
		Click(Store(), "Next");
		Assert.Empty(Object.FindObjectsOfType(typeof(RateAppManager)));
		Mission().levelToLoad = "Level 1-3";
		Click(Store(), "Next");
		prompt = (RateAppManager)Object.FindObjectsOfType(typeof(RateAppManager))[0];
		// No sends a support email instead of opening the store page, and AskedForReview stays at
		// 1.
		Click(prompt, "No");
		Host.Step();
		Assert.Equal("info@gamestudio.example: Customer Support", EtceteraAndroid.Emails[EtceteraAndroid.Emails.Count - 1]);
		Assert.Equal(1, PlayerPrefs.GetInt("AskedForReview"));
		Assert.Empty(Object.FindObjectsOfType(typeof(RateAppManager)));
	}

	[Fact]
	public void NoInternetWarningShowsInTheRaidAndClosesToTheMissionScreen()
	{
		GameManager.Instance.ToString();
		ServerController server = Make<ServerController>("ServerController");
		// The failed-load flag is set before the warning is activated. The window is still hidden
		// after 5 steps, is shown by 15, and the server flag has been cleared by then.
		server.hasFailedLoading = true;
		GameObject noInternet = Inactive("NoInternet");
		NoInternetManager warning = noInternet.AddComponent<NoInternetManager>();
		GameObject window = Inactive("Window", noInternet);
		Set(warning, "windowContainer", window);
		noInternet.SetActive(true);
		Make<MPManager>("MPManager");
		Host.Step(5);
		Assert.False(window.activeSelf);
		Host.Step(10);
		Assert.True(window.activeSelf);
		Assert.False(server.hasFailedLoading);

		// Close goes through LoadingScene toward MissionScreen, the same two-stage load the menu
		// facts see.
		Click(warning, "Close");
		Host.Step();
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void DebugMenuChangesQualityCameraWeaponsAndSpawnsEnemies()
	{
		// The QualityCamera on the tagged main camera is what the Shadows and Bloom clicks are
		// checked against.
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		QualityCamera quality = cam.AddComponent<QualityCamera>();
		Make<Landscape>("Terrain").tag = "Landscape";
		foreach (string pickup in new[] { "Antimatter", "GoldCoin" })
		{
			GameObject prefab = Host.CreatePrefab("Pickup_" + pickup);
			prefab.AddComponent(pickup == "Antimatter" ? typeof(Antimatter) : typeof(GoldCoin));
			Host.SetPrefab("Pickups/Pickup_" + pickup, prefab);
		}
		Make<CombatManager>("Combat Manager");
		// The player is dropped in once the level runs (a bare one: its pathing is tested with squad combat).
		Host.Step();
		// The UFO sits at x = 50, and Add Enemy is expected to place the Grunt at height 15 with x
		// between 45 and 55.
		new GameObject("UFO").transform.position = new Vector3(50, 0, 50);
		Make<UILabel>("CameraLabel");
		new GameObject("Weapons");
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		// Set returns the Player after giving it the Katana as its weapon; after a Toggle Weapon
		// the Katana is expected under "Weapons" and the new weapon under the player.
		Player ninja = Set(player.AddComponent<Player>(), "weapon", Make<Weapon>("Katana", player));

		GameObject go = Inactive("DebugMenu");
		DebugMenu debug = go.AddComponent<DebugMenu>();
		// Shadows and bloom both start true, so the first Shadows click can be seen turning off
		// shadows alone.
		debug.shadows = true;
		debug.bloom = true;
		debug.enemiesLabel = Make<UILabel>("Enemies", go);
		debug.weaponLabel = Make<UILabel>("Weapon", go);
		debug.flash = new GameObject("Flash");
		debug.flash.AddComponent<ParticleSystem>();
		debug.en = Host.CreatePrefab("Grunt");
		// With two cameras, Change Camera alternates: first "Side", then back to "Top".
		debug.m_Cameras = new[] { new GameObject("Top"), new GameObject("Side") };
		// With three weapons, Toggle Weapon cycles Laser, Shotgun, Cannon: the first toggle shows
		// Shotgun and two more wrap back to Laser.
		debug.weapons = new[] { Make<Weapon>("Laser"), Make<Weapon>("Shotgun"), Make<Weapon>("Cannon") };
		go.SetActive(true);
		Host.Step();

		Click(debug, "Shadows");
		Assert.False(quality.shadows);
		Assert.True(quality.bloom);
		Click(debug, "Bloom");
		Click(debug, "Shadows");
		Assert.True(quality.shadows);
		Assert.False(quality.bloom);
		Click(debug, "Change Camera");
		Assert.Equal("Side", GameObject.Find("CameraLabel").GetComponent<UILabel>().text);
		Click(debug, "Change Camera");
		Assert.Equal("Top", GameObject.Find("CameraLabel").GetComponent<UILabel>().text);
		Click(debug, "Add Enemy");
		Assert.Equal("Enemies: 1", debug.enemiesLabel.text);
		GameObject grunt = GameObject.Find("Grunt(Clone)");
		Assert.Equal(15f, grunt.transform.position.y);
		Assert.InRange(grunt.transform.position.x, 45f, 55f);
		Click(debug, "Toggle Weapon");
		Assert.Equal("Shotgun", debug.weaponLabel.text);
		Assert.Same(player.transform, ninja.weapon.transform.parent);
		Assert.Equal("Weapons", GameObject.Find("Katana").transform.parent.name);
		Click(debug, "Toggle Weapon");
		Click(debug, "Toggle Weapon");
		Assert.Equal("Laser", debug.weaponLabel.text);
		// KillAllEnemies is checked only for raising no errors.
		Click(debug, "KillAllEnemies");
		Assert.Empty(Host.Errors);
	}
}
