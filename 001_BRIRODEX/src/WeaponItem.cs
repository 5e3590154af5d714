using UnityEngine;

/// <summary>
/// A weapon of the squad store, from itemXML/weapons.xml: upgrade rows are {cost, damage, range,
/// fireRate, accuracy}, store rows the {damage, range, accuracy} bars shown for each level.
/// </summary>
public class WeaponItem : StoreItem
{
	public const int MAXLEVELS = 15;

	public string prefabName = string.Empty;
	public string isDefault = "false";
	public string defaultWeapon = "false";
	public string weaponInfo = string.Empty;
	public string unlock = string.Empty;
	public int sortIndex;
	public bool isEquipped;
	public float damage;
	public float range;
	public float fireRate;
	public float accuracy;
	public int[][] upgradeValues = new int[MAXLEVELS][];
	public int[][] storeValues = new int[MAXLEVELS][];

	public WeaponItem()
	{
		itemType = "Weapons";
	}

	public int maxLevel
	{
		get { return CountLevels(upgradeValues); }
	}

	public void UpdateLevelValues()
	{
		int[] row = upgradeValues[Mathf.Clamp(curLevel, 1, maxLevel) - 1];
		damage = row[1];
		range = row[2];
		fireRate = row[3];
		accuracy = row[4];
		UpdatePrice(upgradeValues, maxLevel);
	}
}
