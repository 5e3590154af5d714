/*
 * Builds the MissionScreen scene by hand (music object, difficulty checkboxes, an eight-button
 * mission list and three chapter holders) and checks how the chapter screen (LevelSelectManager)
 * and the mission list (MissionManager) react to saved progress. The two managers are wired to
 * each other and share one back button and one play button, so clicks move the player between the
 * two screens. Progress comes in through PlayerPrefs ("FurthestCompleted", "Scroll_1-2",
 * "GameEnded") or through MissionController calls made in a level scene before MissionScreen
 * loads. The facts read labels, sprite names, overlay colours and which mission markers are open.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Chapter select; mission select (the MissionScreen scene).
/// </summary>
public class MissionSelectTests : GameTest
{
	/// <summary>
	/// Filled by MissionScreen; a second call in the same fact replaces them.
	/// </summary>
	LevelSelectManager m_Chapters;
	MissionManager m_Missions;
	MusicManager m_Music;

	/// <summary>The MissionScreen scene: music kept from the menu, the chapter screen, the mission list (inactive until a chapter opens).</summary>
	void MissionScreen(string furthest)
	{
		// Null leaves FurthestCompleted as it is: unset for a new player, or whatever the earlier
		// steps of the fact stored.
		if (furthest != null)
		{
			PlayerPrefs.SetString("FurthestCompleted", furthest);
		}
		// The same chapter music prefabs as the menu facts, without the loop flag; the chapter
		// facts check which clone plays once a chapter opens.
		foreach (string chapter in new[] { "Colonial", "Egypt", "Viking" })
		{
			GameObject prefab = Host.CreatePrefab(chapter);
			prefab.AddComponent<AudioSource>().volume = 0.25f;
			Host.SetPrefab("Music/" + chapter, prefab);
		}
		GameObject music = Inactive("BackgroundMusic");
		music.tag = "Music";
		m_Music = music.AddComponent<MusicManager>();
		music.SetActive(true);
		GameManager.Instance.ToString();

		// The checkboxes and objective labels are never handed to a field; the facts find them by
		// name, such as "Difficulty_Hard" and "Objective_1".
		GameObject checkboxes = new GameObject("Checkboxes");
		foreach (string level in new[] { "Easy", "Normal", "Hard" })
		{
			Make<UICheckbox>("Difficulty_" + level, checkboxes);
		}
		Make<UILabel>("Objective_1");
		Make<UILabel>("Objective_2");

		GameObject select = Inactive("MissionSelect");
		m_Missions = select.AddComponent<MissionManager>();
		m_Missions.missions = new GameObject[8];
		// Each mission is a marker sprite under a button that has a BoxCollider; Open() reads
		// both, and chapter 1's list leaves the eighth button inactive.
		for (int i = 0; i < 8; i++)
		{
			GameObject button = new GameObject("Mission_" + (i + 1));
			button.transform.parent = select.transform;
			button.AddComponent<BoxCollider>();
			m_Missions.missions[i] = new GameObject("Mission_" + (i + 1) + "_Marker");
			m_Missions.missions[i].transform.parent = button.transform;
			m_Missions.missions[i].AddComponent<UISlicedSprite>();
		}
		// The first marker starts out as both the selected marker and the default marker.
		m_Missions.currentSelectedMarker = m_Missions.missions[0].GetComponent<UISprite>();
		m_Missions.defaultMarker = m_Missions.missions[0];
		m_Missions.missionInfo = new GameObject("MissionInfo").transform;
		m_Missions.missionTitle = Make<UILabel>("Title", select);
		m_Missions.missionTitle.font = Make<UIFont>("Font");
		m_Missions.squadSize = Make<UILabel>("SquadSize", select);
		m_Missions.missionNumber = Make<UILabel>("MissionNumber", select);
		m_Missions.chronoCount = Make<UILabel>("ChronoCount", select);
		m_Missions.ninjaScrolls = Make<UILabel>("NinjaScrolls", select);
		m_Missions.collectiblesPanel = Inactive("CollectiblesPanel");
		m_Missions.backButton = new GameObject("Back");
		m_Missions.playButton = new GameObject("btn_Play");

		GameObject chapters = Inactive("LevelSelect");
		m_Chapters = chapters.AddComponent<LevelSelectManager>();
		m_Missions.levelSelect = chapters;
		m_Chapters.missionManager = m_Missions;
		m_Chapters.chapterHolders = new GameObject[3];
		m_Chapters.chapterAtlas = new UIAtlas[3];
		// Each holder has a "Locked" child and an "Unlocked_n" child holding the chapter image and
		// the overlay sprite; the facts read which child is active and the overlay's colour.
		for (int i = 0; i < 3; i++)
		{
			GameObject holder = new GameObject("Chapter" + (i + 1));
			holder.transform.parent = chapters.transform;
			new GameObject("Locked").transform.parent = holder.transform;
			GameObject unlocked = new GameObject("Unlocked_" + (i + 1));
			unlocked.transform.parent = holder.transform;
			Make<UISprite>("chapterImage", unlocked);
			Make<UISprite>("Sprite (levelOverlay)", unlocked);
			m_Chapters.chapterHolders[i] = holder;
			m_Chapters.chapterAtlas[i] = Make<UIAtlas>("Chapter" + (i + 1) + " Atlas");
		}
		m_Chapters.chapterBackground = Make<UISprite>("Background");
		m_Chapters.chapterTitle = Make<UILabel>("ChapterTitle");
		m_Chapters.chapterText = Make<UILabel>("ChapterText");
		m_Chapters.chapterImage = Make<UISprite>("ChapterImage");
		m_Chapters.currentSelected = m_Chapters.chapterHolders[0].transform.Find("Unlocked_1/Sprite (levelOverlay)").GetComponent<UISprite>();
		m_Chapters.handImage = Make<UISprite>("Hand");
		// Both screens are given the same Back and Play objects.
		m_Chapters.backButton = m_Missions.backButton;
		m_Chapters.playButton = m_Missions.playButton;
		chapters.SetActive(true);
		// Two steps let both managers start; when progress is saved, the mission list is already
		// open by the end of them.
		Host.Step(2);
	}

	/// <summary>
	/// n is the chapter's 1-based number, and child is a path under its holder, such as
	/// "Unlocked_2/chapterImage".
	/// </summary>
	GameObject Chapter(int n, string child)
	{
		return m_Chapters.chapterHolders[n - 1].transform.Find(child).gameObject;
	}

	[Fact]
	public void ChapterSelectUnlocksChaptersByProgressAndOpensTheChosenMissionList()
	{
		// With "2-3" saved, chapter 1's Locked child is off, chapter 2 is unlocked with the
		// "chapter2" image, and chapter 3 stays locked.
		MissionScreen("2-3");
		Assert.False(Chapter(1, "Locked").activeSelf);
		Assert.True(Chapter(2, "Unlocked_2").activeSelf);
		Assert.Equal("chapter2", Chapter(2, "Unlocked_2/chapterImage").GetComponent<UISprite>().spriteName);
		Assert.True(Chapter(3, "Locked").activeSelf);
		Assert.False(Chapter(3, "Unlocked_3").activeSelf);

		// The furthest chapter opens by itself, on the next mission.
		Assert.False(m_Chapters.gameObject.activeSelf);
		Assert.True(m_Missions.gameObject.activeSelf);
		Assert.Equal("Level 2-4", Mission().currentMission);
		// Chapter 2's list has 6 entries here and chapter 1's has 7 later; after 40 steps the
		// music has switched to the Egypt clone.
		Assert.Equal(6, m_Missions.missionsList.Count);
		Assert.Equal("chapter2_background", m_Chapters.chapterBackground.spriteName);
		Host.Step(40);
		Assert.Equal("Egypt(Clone)", m_Music.m_Audio.name);

		Click(m_Missions, "Back");
		Assert.True(m_Chapters.gameObject.activeSelf);
		// Clicking chapter 1's Unlocked_1 reopens the list on "Level 1-1". The seventh marker
		// shows "complete", the eighth button stays inactive, and after 60 steps the Colonial
		// clone plays.
		Click(m_Chapters, "Unlocked_1");
		Assert.True(m_Missions.gameObject.activeSelf);
		Assert.Equal("Colonial America", m_Chapters.chapterTitle.text);
		Assert.Equal(7, m_Missions.missionsList.Count);
		Assert.Equal("Level 1-1", Mission().currentMission);
		Assert.Equal("Welcome to the Revolution", m_Missions.missionTitle.text);
		Assert.Equal("complete", m_Missions.missions[6].GetComponent<UISprite>().spriteName);
		Assert.False(m_Missions.missions[7].transform.parent.gameObject.activeSelf);
		Host.Step(60);
		Assert.Equal("Colonial(Clone)", m_Music.m_Audio.name);
		Assert.Empty(Host.Errors);
	}

	/// <summary>
	/// A marker counts as open when it is active and its parent button's collider is enabled; an
	/// active marker on a disabled button is closed.
	/// </summary>
	static bool Open(GameObject marker)
	{
		return marker.activeSelf && marker.transform.parent.collider.enabled;
	}

	[Fact]
	public void MissionSelectShowsInfoAndCollectiblesAndPlaysTheChosenMissionAtItsDifficulty()
	{
		// Scroll_1-2 is stored before the scene is built, so mission 2 later reads "1/1" while
		// mission 4 reads "0/1".
		PlayerPrefs.SetInt("Scroll_1-2", 1);
		MissionScreen("1-3");
		// With "1-3" done, the list opens on mission 4 (index 3), which is marked
		// "missionSelected". Index 4 is not open, and Easy is the checked difficulty.
		Assert.Equal("Valley Forge", m_Missions.missionTitle.text);
		Assert.Equal("Mission 4:", m_Missions.missionNumber.text);
		Assert.Equal("0/1", m_Missions.ninjaScrolls.text);
		Assert.True(Open(m_Missions.missions[3]));
		Assert.False(Open(m_Missions.missions[4]));
		Assert.Equal("missionSelected", m_Missions.missions[3].GetComponent<UISprite>().spriteName);
		Assert.Equal("complete", m_Missions.missions[0].GetComponent<UISprite>().spriteName);
		Assert.True(GameObject.Find("Difficulty_Easy").GetComponent<UICheckbox>().isChecked);

		// Selecting mission 2 fills its title, first objective, squad size and collectible counts
		// and sets Mission().chronoNotFound, and mission 4's marker goes back to "missionMarker".
		Click(m_Missions, "Mission_2");
		Assert.Equal("Midnight Ride", m_Missions.missionTitle.text);
		Assert.Equal("Reach the church", GameObject.Find("Objective_1").GetComponent<UILabel>().text);
		Assert.Equal("2", m_Missions.squadSize.text);
		Assert.Equal("1/1", m_Missions.ninjaScrolls.text);
		Assert.Equal("0/1", m_Missions.chronoCount.text);
		Assert.True(Mission().chronoNotFound);
		Assert.Equal("missionMarker", m_Missions.missions[3].GetComponent<UISprite>().spriteName);

		Click(m_Missions, "Collectibles");
		Assert.True(m_Missions.collectiblesPanel.activeSelf);
		// The difficulty is read from the checkboxes when Play is clicked: Hard gives "Hard" and
		// PlayerPrefs Difficulty 2. The comm-link text is built from the number, title and
		// objective, as in "Mission 2: Midnight Ride. Reach the church!".
		GameObject.Find("Difficulty_Easy").GetComponent<UICheckbox>().isChecked = false;
		GameObject.Find("Difficulty_Hard").GetComponent<UICheckbox>().isChecked = true;
		Click(m_Missions, "btn_Play");
		Assert.Equal("Level 1-2", Mission().levelToLoad);
		Assert.Equal(2, Mission().squadSize);
		Assert.Equal("Hard", Mission().difficulty);
		Assert.Equal("Mission 2: Midnight Ride. Reach the church!", Mission().commLinkText);
		Assert.Equal(2, PlayerPrefs.GetInt("Difficulty"));
		Assert.Equal("SquadSetup", LoadManager.Instance.ScenetoLoad);
		// ScenetoLoad is SquadSetup, while after 40 steps the loaded level is LoadingScene on the
		// way there.
		Host.Step(40);
		Assert.Equal("LoadingScene", Application.loadedLevelName);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void NewPlayerHasOnlyTheFirstMissionUntilTheTutorialIsQuitAndAFinishedChapterOpensTheNext()
	{
		// With nothing saved, mission 1 is open, mission 2 is not, and chapter 2 is locked.
		MissionScreen(null);
		Assert.True(Open(m_Missions.missions[0]));
		Assert.False(Open(m_Missions.missions[1]));
		Assert.True(Chapter(2, "Locked").activeSelf);
		// The fact creates the QuitTutorial object itself; the click and a Step destroy it, after
		// which mission 7 (index 6) is open.
		new GameObject("QuitTutorial");
		Click(m_Missions, "QuitTutorial");
		Host.Step();
		Assert.Null(GameObject.Find("QuitTutorial"));
		Assert.True(Open(m_Missions.missions[6]));
		Assert.Empty(Host.Errors);

		// After Host.Reset a second MissionScreen call replaces both managers. With GameEnded 1
		// and "1-7" done, the end-of-game popup spawns with PopupDisplayed set to 1, chapter 2
		// opens on "Level 2-1" and chapter 3 stays locked.
		Host.Reset();
		PlayerPrefs.SetInt("GameEnded", 1);
		MissionScreen("1-7");
		Assert.NotNull(GameObject.Find("EndOfGamePopup(Clone)"));
		Assert.Equal(1, PlayerPrefs.GetInt("PopupDisplayed"));
		Assert.True(Chapter(2, "Unlocked_2").activeSelf);
		Assert.False(Chapter(3, "Unlocked_3").activeSelf);
		Assert.Equal("Level 2-1", Mission().currentMission);
		Assert.Equal("Sands of Time", m_Missions.missionTitle.text);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AfterAWonMissionTheNextOneIsSelectedAndBackStillReachesTheChapters()
	{
		Host.LoadScene("Level 1-2");
		// The mission screen was visited before the mission.
		Mission().m_bInit = true;
		// Progress is written from inside a level through Mission(): SaveMissionInfo names the
		// next level and PostMissionUpdate(true) records the win. The mission screen then shows
		// mission 3 with index 2 open and index 3 closed.
		Mission().SaveMissionInfo("Level 1-2", "Level 1-3");
		Mission().levelToLoad = "Level 1-2";
		Mission().PostMissionUpdate(true);
		Host.LoadScene("MissionScreen");
		MissionScreen(null);
		Assert.True(m_Missions.gameObject.activeSelf);
		Assert.Equal("Crossing the Delaware", m_Missions.missionTitle.text);
		Assert.True(Open(m_Missions.missions[2]));
		Assert.False(Open(m_Missions.missions[3]));

		// Back from a list that opened this way still returns to the chapter screen and hides the
		// list.
		Click(m_Missions, "Back");
		Assert.True(m_Chapters.gameObject.activeSelf);
		Assert.False(m_Missions.gameObject.activeSelf);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void AfterTheLastMissionOfAChapterIsWonThatChapterIsSelected()
	{
		Host.LoadScene("Level 2-7");
		// Chapter 2's list of seven missions was open before the mission.
		Mission().m_bInit = true;
		// chapterMissions 7 with "Level 2-7" makes this the chapter's last mission; after the win
		// the fact expects chapter 2's overlay green and chapter 3's white.
		Mission().chapterMissions = 7;
		Mission().SaveMissionInfo("Level 2-7", string.Empty);
		Mission().levelToLoad = "Level 2-7";
		Mission().PostMissionUpdate(true);
		Host.LoadScene("MissionScreen");
		MissionScreen(null);
		Assert.Equal(Color.green, Chapter(2, "Unlocked_2/Sprite (levelOverlay)").GetComponent<UISprite>().color);
		Assert.Equal(Color.white, Chapter(3, "Unlocked_3/Sprite (levelOverlay)").GetComponent<UISprite>().color);
		Assert.Empty(Host.Errors);
	}
}
