using UnityEngine;
using Xunit;

/// <summary>
/// F1: the first-run tutorial in Level 1-1; F2: the multiplayer tutorial.
/// </summary>
public class TutorialTests : GameTest
{
	HUDManager m_Hud;

	/// <summary>The tutorial's comm link prefab (Resources "Tutorial/Tutorial UI") with its panel, arrows and pointer.</summary>
	static void CommLinkPrefab()
	{
		GameObject ui = Level.Prefab("Tutorial/Tutorial UI", null, "Panel", "Arrow", "Arrow2", "Arrow3", "Arrow4", "Arrow5", "Pointer",
			"BlackHoleArrow", "GrenadeArrow", "AGArrow", "BlackHoleOffset", "GrenadeOffset", "ShotgunOffset");
		TutorialCommLink link = ui.AddComponent<TutorialCommLink>();
		Transform t = ui.transform;
		link.CommLink = t.Find("Panel").gameObject;
		link.m_text = Child<UILabel>(link.CommLink, "Text");
		link.m_button = Child<UIButton>(link.CommLink, "Button");
		link.m_buttontext = Child<UILabel>(link.m_button.gameObject, "Label");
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

	static T Child<T>(GameObject parent, string name) where T : Component
	{
		GameObject go = Host.CreatePrefab(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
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
}
