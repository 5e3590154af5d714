using PlayerIOClient;
using UnityEngine;
using Xunit;

/// <summary>
/// F1: the first-run tutorial in Level 1-1; F2: the multiplayer tutorial.
/// </summary>
public class TutorialTests : GameTest
{
	HUDManager m_Hud;

	/// <summary>The tutorial's comm link prefab (Resources "Tutorial/Tutorial UI") with its panel, arrows and pointer.</summary>
	static void CommLinkPrefab(string path = "Tutorial/Tutorial UI")
	{
		GameObject ui = Level.Prefab(path, null, "Panel", "Arrow", "Arrow2", "Arrow3", "Arrow4", "Arrow5", "Pointer",
			"BlackHoleArrow", "GrenadeArrow", "AGArrow", "BlackHoleOffset", "GrenadeOffset", "ShotgunOffset");
		TutorialCommLink link = ui.AddComponent<TutorialCommLink>();
		Transform t = ui.transform;
		link.CommLink = t.Find("Panel").gameObject;
		link.m_text = Child<UILabel>("Text", link.CommLink);
		link.m_button = Child<UIButton>("Button", link.CommLink);
		link.m_buttontext = Child<UILabel>("Label", link.m_button.gameObject);
		link.m_arrow = t.Find("Arrow").gameObject.AddComponent<UISprite>();
		link.m_arrow2 = t.Find("Arrow2").gameObject.AddComponent<UISprite>();
		link.m_arrow3 = t.Find("Arrow3").gameObject.AddComponent<UISprite>();
		link.m_arrow4 = t.Find("Arrow4").gameObject.AddComponent<UISprite>();
		link.m_arrow5 = t.Find("Arrow5").gameObject.AddComponent<UISprite>();
		foreach (UISprite arrow in new[] { link.m_arrow2, link.m_arrow3, link.m_arrow4, link.m_arrow5 })
		{
			arrow.gameObject.AddComponent<Animation>();
		}
		link.m_Pointer = t.Find("Pointer").gameObject.AddComponent<UIFollowTarget>();
		link.m_BlackHoleArrow = t.Find("BlackHoleArrow").gameObject.AddComponent<UISprite>();
		link.m_GrenadeArrow = t.Find("GrenadeArrow").gameObject.AddComponent<UISprite>();
		link.m_AGArrow = t.Find("AGArrow").gameObject.AddComponent<UISprite>();
		link._blackHoleOffset = t.Find("BlackHoleOffset").gameObject;
		link._GrenadeOffset = t.Find("GrenadeOffset").gameObject;
		link._ShotgunOffset = t.Find("ShotgunOffset").gameObject;
	}

	/// <summary>Level 1-1 with its intro and the tutorial object.</summary>
	void FirstMission()
	{
		CommLinkPrefab();
		m_Hud = Level.Mission("Level 1-1", null, () =>
		{
			Level.Intro();
			new GameObject("TutorialManager").AddComponent<TutorialManager>().tag = "Tutorial";
		});
	}

	static void Tap()
	{
		Host.SetMouse(new Vector3(300, 300, 0), true);
		Host.Step(1);
		Host.SetMouse(new Vector3(300, 300, 0), false);
		Host.Step(1);
	}

	[Fact]
	public void FirstRunTutorialStepsThroughItsPagesGatesTheHudAndSavesCompletion()
	{
		FirstMission();
		Host.Step(140);
		TutorialManager tutorial = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
		TutorialCommLink link = tutorial.m_CommLink.GetComponent<TutorialCommLink>();
		Assert.Equal(33, tutorial.m_Steps.Count);
		Assert.True(tutorial.hasStarted);
		Assert.Equal(0, tutorial.m_nIndex);
		Assert.StartsWith("Welcome to the Revolution Soldier!", link.m_text.text);
		Assert.True(link.m_arrow.gameObject.activeSelf);
		Assert.Equal(new Vector3(163.5105f, 145.998f, 0), link.m_arrow.transform.localPosition);

		Tap();
		Assert.Equal(1, tutorial.m_nIndex);
		Assert.Equal("Now to attack, TAP on the alien scum! ", link.m_text.text);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialStarted"));
		Tap();
		Assert.Equal(1, tutorial.m_nIndex);

		// The store and the compass refuse to open before the store step.
		Click(m_Hud, "Store");
		Click(m_Hud, "Compass");
		Assert.Null(GameObject.Find("MissionStorePanel"));
		Assert.Null(GameObject.Find("ObjectivePanel"));
		while (tutorial.m_nIndex < 7)
		{
			Click(link, "Next");
		}
		Assert.StartsWith("Intelligence indictates", link.m_text.text);
		Assert.True(Level.Combat.m_bPaused);
		Click(m_Hud, "Store");
		Assert.NotNull(GameObject.Find("MissionStorePanel"));
		Assert.Equal(TutorialStep.TutorialAction.AddGrenade, tutorial.GetCurrentStep().m_Action);

		while (tutorial.m_nIndex < 20)
		{
			Click(link, "Next");
		}
		// Level done: the results, mission, store and squad screens follow, the tutorial kept alive.
		Host.SetScene("MissionScreen", () => new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera");
		Host.LoadScene("MissionScreen");
		Host.Step(2);
		Assert.Same(tutorial, GameObject.FindGameObjectWithTag("Tutorial").GetComponent<TutorialManager>());
		while (tutorial.m_nIndex < 32)
		{
			Click(link, "Next");
		}
		Assert.True(tutorial.FinishedLevel() && tutorial.WaitingForLevelSelect());
		Assert.False(PlayerPrefs.HasKey("tutorialComplete"));
		Click(link, "Next");
		Host.Step(1);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialComplete"));
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Assert.Null(GameObject.Find("Tutorial UI(Clone)"));
		Level.Clean();
	}

	[Fact]
	public void OwningTheShotgunEndsTheTutorialAndItDoesNotRunAgain()
	{
		WeaponItem sbd = ItemManager.Instance.GetWeaponByName("Silent But Deadly");
		PlayerPrefs.SetInt(sbd.itemID, 1);
		sbd.UpdateIsOwned();
		FirstMission();
		Host.Step(140);
		TutorialManager tutorial = GameObject.Find("TutorialManager").GetComponent<TutorialManager>();
		while (tutorial.m_nIndex < 27)
		{
			tutorial.NextPage();
		}
		Assert.True(tutorial.BuyingShotGun());
		tutorial.NextPage();
		Assert.Equal(27, tutorial.m_nIndex);
		Assert.False(PlayerPrefs.HasKey("tutorialComplete"));
		Host.Step(50);
		Assert.Equal(1, PlayerPrefs.GetInt("tutorialComplete"));
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Level.Clean();

		int darkMatter = ItemManager.Instance.GetDarkMatter();
		Host.LoadScene("Level 1-1");
		Host.Step(200);
		Assert.Null(GameObject.FindGameObjectWithTag("Tutorial"));
		Assert.Null(GameObject.Find("Tutorial UI(Clone)"));
		Assert.Equal(darkMatter, ItemManager.Instance.GetDarkMatter());
		Level.Clean();
	}

	/// <summary>The player's base in the multiplayer editor, with the MP tutorial and the server controller.</summary>
	static MPTutorialManager BaseEditor()
	{
		MPTutorialManager.hasStarted = false;
		CommLinkPrefab("Tutorial/MPTutorial UI");
		Host.SetScene("MP Editor", () =>
		{
			GameObject hud = new GameObject("HUD Camera");
			hud.AddComponent<Camera>().tag = "HUDCamera";
			Level.Widget<UISprite>("TutorialArrow", hud);
			new GameObject("Bottom_Right").transform.parent = hud.transform;
			new GameObject("Bottom_Left").transform.parent = hud.transform;
			new GameObject("ServerController").AddComponent<ServerController>();
			new GameObject("MPEditorHUD").AddComponent<EditorHud>();
			new GameObject("TimeMachine").tag = "MP_Base";
			new GameObject("MPTutorialManager").AddComponent<MPTutorialManager>();
		});
		Host.LoadScene("MP Editor");
		return GameObject.Find("MPTutorialManager").GetComponent<MPTutorialManager>();
	}

	[Fact]
	public void MultiplayerTutorialGrantsTheStarterCurrencyRunsItsStepsAndEndsWithAFreeShield()
	{
		BigDB.ResetAll();
		MPTutorialManager tutorial = BaseEditor();
		Host.Step(10);
		Assert.Equal(24, tutorial.m_Steps.Count);
		Assert.True(MPEController.isTutorial);
		Assert.Equal(new[] { 1500, 500, 60 }, new[] { ItemManager.Instance.GetGold(), ItemManager.Instance.GetDarkMatter(), ItemManager.Instance.GetTimeGems() });
		Assert.Equal(1, GameObject.Find("MPEditorHUD").GetComponent<EditorHud>().updates);
		TutorialCommLink link = GameObject.Find("MPTutorialUI").GetComponent<TutorialCommLink>();
		Assert.Equal("Welcome to your new Time Base soldier!", link.m_text.text);

		Tap();
		Assert.Equal(MPTutorialStep.TutorialAction.OpenStore, tutorial.GetCurrentStep().m_Action);
		Assert.StartsWith("The Multiverse is threatening!", link.m_text.text);
		Tap();
		Assert.Equal(1, tutorial.m_nIndex);
		while (tutorial.m_nIndex < 18)
		{
			tutorial.NextPage();
		}
		Assert.Equal("Time to make a name for yourself! Pick a user name.", link.m_text.text);
		Assert.Equal("HUD Camera", GameObject.Find("MPTutorialInput").transform.parent.name);
		tutorial.NextPage();
		Assert.Same(GameObject.Find("TimeMachine").transform, link.m_Pointer.target);
		while (tutorial.m_nIndex < 23)
		{
			tutorial.NextPage();
		}
		Assert.False(PlayerPrefs.HasKey("MPtutorialComplete"));
		Host.Step(160);
		Assert.Equal(1, PlayerPrefs.GetInt("MPtutorialComplete"));
		Assert.False(MPEController.isTutorial);
		DatabaseObject row = null;
		new BigDB().Load("PlayerLevel", SystemInfo.deviceUniqueIdentifier, r => row = r);
		Assert.True(row.GetBool("isShielded"));
		Assert.InRange((row.GetDateTime("ShieldEndTime") - System.DateTime.UtcNow).TotalHours, 71.9, 72);
		Host.Step(50);
		Assert.Null(GameObject.Find("MPTutorialManager"));
		Assert.Null(GameObject.Find("MPTutorialUI"));
		Level.Clean();
	}

	[Fact]
	public void StarterCurrencyIsGrantedOnceAndAFinishedMultiplayerTutorialDoesNotRun()
	{
		// A player who finished it has the shield row on the server.
		BigDB.ResetAll();
		new BigDB().LoadOrCreate("PlayerLevel", SystemInfo.deviceUniqueIdentifier, row =>
		{
			row.Set("isShielded", false);
			row.Save();
		});
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		BaseEditor();
		Host.Step(10);
		Assert.Null(GameObject.Find("MPTutorialManager"));
		Assert.Equal(0, ItemManager.Instance.GetGold());

		PlayerPrefs.DeleteKey("MPtutorialComplete");
		PlayerPrefs.SetInt("hasAwardedTutorial", 1);
		MPTutorialManager tutorial = BaseEditor();
		Host.Step(10);
		Assert.Equal("Welcome to your new Time Base soldier!", tutorial.m_CommLink.GetComponent<TutorialCommLink>().m_text.text);
		Assert.Equal(0, ItemManager.Instance.GetGold());
		Assert.Equal(0, ItemManager.Instance.GetDarkMatter());
		Level.Clean();
	}
}

/// <summary>Stands for the base editor's HUD (its own job): counts the currency refreshes it is sent.</summary>
class EditorHud : MonoBehaviour
{
	public int updates;

	void UpdateCurrency()
	{
		updates++;
	}
}
