using UnityEngine;

/// <summary>
/// What every store catalogue entry shares: id, name, sprite, price, level and ownership.
/// ItemManager fills it from the itemXML files; a bought item's level is saved in PlayerPrefs
/// under its itemID, so holding that key means the item is owned.
/// </summary>
public class StoreItem
{
	public string itemID = string.Empty;
	public string itemName = string.Empty;
	public string spriteName = string.Empty;
	// "Characters", "Weapons", "Customizables" or "Abilities": also the Resources folder of the prefab
	public string itemType = string.Empty;
	public int price;
	public int curLevel = 1;
	public bool isOwned;

	public void UpdateIsOwned()
	{
		isOwned = PlayerPrefs.HasKey(itemID);
	}

	/// <summary>
	/// Levels are the filled rows of the upgrade table.
	/// </summary>
	protected static int CountLevels(int[][] upgradeValues)
	{
		int levels = 0;
		while (levels < upgradeValues.Length && upgradeValues[levels] != null)
		{
			levels++;
		}
		return levels;
	}

	/// <summary>
	/// Row i of the upgrade table holds the cost of reaching level i+1 in column 0: an item not owned
	/// costs row 0, an owned one the next level's row, and nothing once at its last level.
	/// </summary>
	protected void UpdatePrice(int[][] upgradeValues, int maxLevel)
	{
		if (!isOwned)
		{
			price = upgradeValues[0][0];
		}
		else if (curLevel < maxLevel)
		{
			price = upgradeValues[curLevel][0];
		}
		else
		{
			price = 0;
		}
	}
}
