/*
 * Checks the currencies and catalogues of the ItemManager singleton on a first run, then what
 * survives a simulated restart. Worked example: gold 0 + 1200 - 200 leaves 1000, and a 5000 spend
 * is refused. Time gems 50 - 20 leave 30, so spending 31 is refused. Each balance is saved under
 * its "Inv" key.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Currencies and the catalogues of ItemManager.
/// </summary>
public class EconomyTests : GameTest
{
	[Fact]
	public void NewPlayerCurrenciesAreAddedSpentSavedAndCataloguesLoad()
	{
		ItemManager items = ItemManager.Instance;
		Assert.Equal(0, items.GetGold());
		Assert.Equal(0, items.GetDarkMatter());
		Assert.Equal(50, items.GetTimeGems());

		items.AddGold(1200);
		Assert.True(items.SpendGold(200));
		Assert.False(items.SpendGold(5000));
		items.AddDarkMatter(700);
		Assert.True(items.SpendDarkMatter(500));
		Assert.True(items.SpendTimeGem(20));
		Assert.False(items.SpendTimeGem(31));
		Assert.Equal(1000, PlayerPrefs.GetInt("InvGold"));
		Assert.Equal(200, PlayerPrefs.GetInt("InvDarkMatter"));
		Assert.Equal(30, PlayerPrefs.GetInt("InvTimeGem"));

		Assert.Equal("BlackBeard", items.GetCharacterByName("Blackbeard").prefabName);
		Assert.True(items.GetCharacterByName("Retro").isOwned);
		Assert.False(items.GetCharacterByName("Cleopatra").isOwned);
		Assert.Equal("Shotgun", items.GetWeaponByName("Shotgun").prefabName);
		Assert.Equal("Cleopatra", items.GetStoreItemByID("TG_006").itemName);
		Assert.Equal("Speed Boost", items.GetAbilityByID("TG104").itemName);
		Assert.Equal(2, items.GetAbilityUpgrade("TG104").abilityLevel);
	}

	[Fact]
	public void BoughtLevelsAndCappedGoldAreReadBackAfterARestart()
	{
		ItemManager items = ItemManager.Instance;
		CharacterItem cleopatra = items.GetCharacterByName("Cleopatra");
		Assert.False(cleopatra.isOwned);
		Assert.Equal(8000, cleopatra.price);
		// Saving level 2 marks the character owned and changes its stats: health becomes 150 and
		// price goes from 8000 to 4000. Gold is capped, so adding 150000000 leaves 100000000.
		items.SaveItemLevel(cleopatra, 2);
		Assert.True(cleopatra.isOwned);
		Assert.Equal(150, cleopatra.maxHealth);
		Assert.Equal(4000, cleopatra.price);
		items.AddGold(150000000);
		Assert.Equal(100000000, items.GetGold());

		Host.PersistentDataPath = Host.PersistentDataPath;
		// The old instance's finalizer is suppressed so it cannot save over the data. Clearing
		// _instance makes the next Instance call build a new object from what was saved.
		System.GC.SuppressFinalize(items);
		typeof(ItemManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		Assert.Equal(100000000, ItemManager.Instance.GetGold());
		CharacterItem saved = ItemManager.Instance.GetCharacterByName("Cleopatra");
		Assert.True(saved.isOwned);
		Assert.Equal(2, saved.curLevel);
	}
}
