/*
 * Tests of the post-mission results panel. PanelPrefab registers a panel with seven score rows and
 * an unlock callout. Finish builds a mission with one main and two optional objectives, completes
 * "Bonus", sets success and sends DisplayMissionComplete, so that after 150 steps the panel is up.
 * The tests read the row texts, the gold and PlayerPrefs written, and the scene LoadManager is
 * told to load after Next.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The results panel after a mission.
/// </summary>
public class ResultsTests : HudSceneTest
{
	/// <summary>The results panel the mission-end banner opens: score rows, the unlock callout, the buttons.</summary>
	static void PanelPrefab()
	{
		GameObject prefab = Host.CreatePrefab("PostMissionPanel");
		prefab.AddComponent<AudioSource>();
		PostMissionManager results = prefab.AddComponent<PostMissionManager>();
		string[] rows = { "0_MainScore", "1_BonusScore", "2_FirstAttempt", "3_NoDeaths", "4_ChronoFacts", "5_TimeScore", "6_Total" };
		results.scoreLabels = new UILabel[rows.Length];
		for (int i = 0; i < rows.Length; i++)
		{
			// Each score label sits under its own RowN object, so a row can be hidden through the
			// label's parent, as the failed-mission test checks for row 4.
			results.scoreLabels[i] = Child<UILabel>(rows[i], Child("Row" + i, prefab));
			results.scoreLabels[i].text = "0";
		}
		// The total is the same label as row 6, not a separate one.
		results.totalScore = results.scoreLabels[6];
		results.missionStatusSprite = Child<UISprite>("Status", prefab);
		results.unlockPanel = Child("UnlockPanel", prefab);
		Child("aka", results.unlockPanel);
		results.nameLabel = Child<UILabel>("Name", results.unlockPanel);
		results.nicknameLabel = Child<UILabel>("Nickname", results.unlockPanel);
		results.itemTypeLabel = Child<UILabel>("ItemType", results.unlockPanel);
		results.unlockTitleLabel = Child<UISprite>("UnlockTitle", results.unlockPanel);
		results.unlockLoader = Child("UnlockLoader", results.unlockPanel);
		results.fireworks = Child("Fireworks", prefab);
		results.endMissionSound = Child<AudioSource>("EndSound", prefab);
		Host.SetPrefab("HUD/PostMissionPanel", prefab);
	}

	/// <summary>The mission, its objectives (the main one, two bonus ones) and the mission's end as the evacuation sends it.</summary>
	PostMissionManager Finish(string level, bool success)
	{
		PanelPrefab();
		BuildMission(level, 1, delegate
		{
			new GameObject("Cutscene").transform.parent = new GameObject("Level Start").transform;
			GameObject objectives = GameObject.Find("ObjManager");
			foreach (string name in new[] { "Main", "Bonus", "Bonus2" })
			{
				Objective objective = Child<Objective>(name, objectives);
				objective.objectiveName = name;
				// Only "Main" is required; the two bonus objectives are optional.
				objective.isOptional = name != "Main";
			}
			objectives.AddComponent<ObjectiveManager>().objPopout = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();
		});
		// The "Bonus" objective is completed before the end, so every mission here carries bonus
		// score.
		GameObject.Find("ObjManager/Bonus").GetComponent<Objective>().CompleteMission();
		Host.Step(60);
		// missionSuccess is set before the end message is sent.
		m_Combat.missionSuccess = success;
		GameObject.Find("ObjectivePopout").SendMessage("DisplayMissionComplete", success);
		Host.Step(150);
		return GameObject.Find("PostMissionPanel").GetComponent<PostMissionManager>();
	}

	[Fact]
	public void ScoreFromMissionRewardsIsPaidAndNextOpensTheMissionScreen()
	{
		MissionController con = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		con.SaveMissionInfo("Level 1-4", "Level 1-5");
		con.collectedFacts = 2;
		PostMissionManager results = Finish("Level 1-4", true);
		string[] scores = System.Array.ConvertAll(results.scoreLabels, l => l.text);
		// The total of 1100 is 600 + 150 + 200 + 50 + 100; the "0:04" time row is not part of it.
		// The same 1100 is paid as gold.
		Assert.Equal(new[] { "600", "150", "200", "50", "100", "0:04", "1100" }, scores);
		Assert.Equal(1100, PlayerPrefs.GetInt("InvGold"));
		Assert.Equal("missionSuccess", results.missionStatusSprite.spriteName);
		Assert.Equal("Paul Revere", results.nameLabel.text);
		Assert.Equal("The Rider", results.nicknameLabel.text);
		Assert.Equal("unlockedFree", results.unlockTitleLabel.spriteName);
		Assert.True(results.unlockPanel.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("achGuardianUnlock"));
		Assert.Equal(1, PlayerPrefs.GetInt("Paul Revereach"));
		Assert.Equal(1, PlayerPrefs.GetInt("achFirstAttempt"));

		Click(results, "Next");
		Host.Step(3);
		// Next records 1-4 as furthest completed and moves to Level 1-5, the next mission given to
		// SaveMissionInfo.
		Assert.Equal("1-4", PlayerPrefs.GetString("FurthestCompleted"));
		Assert.Equal("Level 1-5", m_Con.currentMission);
		Assert.Equal("Level 1-5", m_Con.GetNextMission());
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void FailedMissionPaysOnlyTheBonusAndUnlocksNothing()
	{
		PostMissionManager results = Finish("Level 1-3", false);
		// A failed mission shows only the bonus of 143, hides row 4, pays 143 gold and offers no
		// unlock.
		Assert.Equal(new[] { "0", "143", "0", "0" }, System.Array.ConvertAll(results.scoreLabels, l => l.text)[0..4]);
		Assert.False(results.scoreLabels[4].transform.parent.gameObject.activeSelf);
		Assert.Equal("143", results.totalScore.text);
		Assert.Equal(143, ItemManager.Instance.GetGold());
		Assert.False(results.unlockPanel.activeSelf);

		Click(results, "Next");
		Host.Step(3);
		// The attempt is still counted, but FurthestCompleted is not written.
		Assert.Equal(1, PlayerPrefs.GetInt("Attempts_1-3"));
		Assert.False(PlayerPrefs.HasKey("FurthestCompleted"));
		Assert.Equal("MissionScreen", LoadManager.Instance.ScenetoLoad);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void RetriedMissionWithAWeaponUnlockGoesOnToItsOutro()
	{
		PlayerPrefs.SetInt("Attempts_1-3", 2);
		PostMissionManager results = Finish("Level 1-3", true);
		// Since there were two earlier attempts, the first-attempt row is 0 and no first-attempt
		// achievement is written.
		Assert.Equal("0", results.scoreLabels[2].text);
		Assert.Equal("Machine Gun", results.nameLabel.text);
		Assert.Equal("Weapon", results.itemTypeLabel.text);
		// A weapon unlock shows its item type and hides the nickname.
		Assert.False(results.nicknameLabel.gameObject.activeSelf);
		Assert.False(PlayerPrefs.HasKey("achFirstAttempt"));

		Click(results, "Next");
		// Next is clicked twice before the outro scene is chosen, and the attempt count rises from
		// 2 to 3.
		Click(results, "Next");
		Host.Step(3);
		Assert.Equal(3, PlayerPrefs.GetInt("Attempts_1-3"));
		Assert.Equal("Level 1-3 Outro", LoadManager.Instance.ScenetoLoad);
		Assert.Empty(Host.Errors);
	}

	[Fact]
	public void ScoreIsSharedOnFacebookAndTwitterOnceSignedIn()
	{
		FacebookAndroid.SignOutUser();
		TwitterAndroid.SignOutUser();
		Host.Online = true;
		Make<ServerController>("ServerController");
		Host.Step();
		PostMissionManager results = Finish("Level 1-4", true);
		int views = Kamcord.ViewsShown;

		// While signed out, the Facebook button posts nothing; each service posts only once signed
		// in, so exactly one post is made to each.
		Click(results, "Facebook");
		Assert.Empty(Facebook.Posts);
		FacebookAndroid.SignInUser();
		Click(results, "Facebook");
		Click(results, "Twitter");
		TwitterAndroid.SignInUser("squad");
		Click(results, "Twitter");
		Click(results, "Kamcord");

		string post = Assert.Single(Facebook.Posts);
		Assert.StartsWith("I just scored 1000, and a time of 0:04 in ", post);
		Assert.Contains(": World 1, Mission 4!", post);
		Assert.StartsWith("I just scored 1000, in 0:04 in @ExampleGameStudio World 1, Mission 4!", Assert.Single(TwitterAndroid.Posts));
		// The last button raises the shown-views count by one.
		Assert.Equal(views + 1, Kamcord.ViewsShown);
		Assert.Empty(Host.Errors);
	}
}
