/*
 * Starts the program with gold and dark matter saved in PlayerPrefs, checks that the splash scene
 * plays its audio, and then checks that the main menu shows the saved amounts, the music object
 * and a mission controller, with no logged errors.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The start, from the splash scene to the main menu.
/// </summary>
public class StartTests : GameTest
{
	[Fact]
	public void SplashPlaysThenMainMenuShowsSavedCurrencies()
	{
		PlayerPrefs.SetInt("InvGold", 1200);
		PlayerPrefs.SetInt("InvDarkMatter", 340);
		Program.Start();
		Host.Step(8);
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.True(GameObject.Find("SplashScreen").GetComponent<AudioSource>().isPlaying);

		Host.Step(60);
		Assert.Equal("PlayScreen", Application.loadedLevelName);
		Assert.Equal("1200", GameObject.Find("GoldLabel").GetComponent<UILabel>().text);
		Assert.Equal("340", GameObject.Find("DarkMatterLabel").GetComponent<UILabel>().text);
		// No time gems were saved before the start, so 50 is the starting amount the menu shows.
		Assert.Equal("50", GameObject.Find("TimeGemLabel").GetComponent<UILabel>().text);
		Assert.NotNull(GameObject.FindGameObjectWithTag("Music"));
		Assert.NotNull(GameManager.Instance.m_MissionController.GetComponent<MissionController>());
		Assert.Empty(Host.Errors);
	}
}
