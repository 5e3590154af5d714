using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The start: Unity's part for the first scene and no more. It builds the splash scene as the scene
/// file would (objects, components, inspector values), runs frames until the game asks for the
/// main menu, builds that scene, runs a few frames and prints what the player sees.
/// </summary>
public static class Program
{
	public static int Main()
	{
		Host.Quiet = true;
		Start();
		int frames = 0;
		while (Application.loadedLevelName != "PlayScreen" && frames < 600)
		{
			Host.Step();
			frames++;
		}
		Host.Step(5);
		Console.WriteLine("Scene: " + Application.loadedLevelName);
		foreach (string label in new string[] { "GoldLabel", "DarkMatterLabel", "TimeGemLabel" })
		{
			Console.WriteLine(label + ": " + GameObject.Find(label).GetComponent<UILabel>().text);
		}
		foreach (string error in Host.Errors)
		{
			Console.WriteLine("Error: " + error);
		}
		return Application.loadedLevelName == "PlayScreen" && Host.Errors.Count == 0 ? 0 : 1;
	}

	/// <summary>Registers the two scenes and the music prefab, then opens the splash scene as Unity does at launch.</summary>
	public static void Start()
	{
		GameObject music = Host.CreatePrefab("Colonial");
		music.AddComponent<AudioSource>();
		Host.SetPrefab("Music/Colonial", music);
		Host.SetScene("Splash", BuildSplash);
		Host.SetScene("PlayScreen", BuildPlayScreen);
		Host.LoadScene("Splash");
	}

	static void BuildSplash()
	{
		GameObject music = new GameObject("BGM");
		music.tag = "Music";
		music.AddComponent<MusicManager>();
		GameObject splash = new GameObject("SplashScreen");
		splash.SetActive(false);
		SplashScreenManager manager = splash.AddComponent<SplashScreenManager>();
		manager._movieSound = splash.AddComponent<AudioSource>();
		manager._movie = splash.AddComponent<MobileMovieTexture>();
		splash.SetActive(true);
	}

	static void BuildPlayScreen()
	{
		GameObject menu = new GameObject("PlayScreen");
		menu.SetActive(false);
		PlayScreenManager manager = menu.AddComponent<PlayScreenManager>();
		manager.m_GameCenter = Child("GameCenter", menu);
		foreach (string panel in new string[] { "socialNetworking", "socialNetworkingAndroid", "multiplayerStarted", "multiplayerNotStarted", "singleplayerStarted", "singleplayerNotStarted", "rewardScreen", "rewardScreenAndroid", "treasurePanel" })
		{
			Inspector(manager, panel, Child(panel, menu));
		}
		GameObject earn = Child("EarnTimeGems", menu);
		Child("highlight", earn).SetActive(false);
		Inspector(manager, "earnTimeGems", earn.transform);
		Inspector(manager, "earnTimeGemsAndroid", earn.transform);
		Inspector(manager, "goldLabel", Child("GoldLabel", menu).AddComponent<UILabel>());
		Inspector(manager, "darkMatterLabel", Child("DarkMatterLabel", menu).AddComponent<UILabel>());
		Inspector(manager, "timeGemLabel", Child("TimeGemLabel", menu).AddComponent<UILabel>());
		Inspector(manager, "shieldLabel", Child("ShieldLabel", menu).AddComponent<UILabel>());
		menu.SetActive(true);
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>A serialized field's value, as the scene file holds it.</summary>
	static void Inspector(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
	}
}
