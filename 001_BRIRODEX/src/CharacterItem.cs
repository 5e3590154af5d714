using UnityEngine;

/// <summary>
/// A time guardian of the squad store, from itemXML/characters.xml: upgrade rows are {cost, health},
/// store rows the health bar shown for each level.
/// </summary>
public class CharacterItem : StoreItem
{
	public const int MAXLEVELS = 12;

	public string prefabName = string.Empty;
	public string abilityName = string.Empty;
	public string defaultWeapon = string.Empty;
	public string characterInfo = string.Empty;
	public string unlock = string.Empty;
	public int sortIndex;
	public bool isEquipped;
	public int maxHealth;
	public int[][] upgradeValues = new int[MAXLEVELS][];
	public int[] storeValues = new int[MAXLEVELS];

	public CharacterItem()
	{
		itemType = "Characters";
	}

	public int maxLevel
	{
		get { return CountLevels(upgradeValues); }
	}

	public void UpdateLevelValues()
	{
		int level = Mathf.Clamp(curLevel, 1, maxLevel);
		maxHealth = upgradeValues[level - 1][1];
		UpdatePrice(upgradeValues, maxLevel);
	}
}
