/*
 * Three plain data classes hold the saved state of placed level items: world position, rotation
 * and prefab name, plus per-kind fields such as production and boost, upgrade, build and removal
 * status with their times, and actor weapon stats. The classes hold data only and have no methods.
 */
using System;

namespace BRIRODEX {
public class LevelObjDatabase
{
	public UnityEngine.Vector3 _position;
	public UnityEngine.Quaternion _rotation;
	public string prefabName;
	public int productionValue;
	public DateTime _LastKnown;
	public int boostState;
	public DateTime boostTime;
	public int currentIndex;
	public int isUpgrading;
	public DateTime upgradeTime;
	public int isBuilding;
	public DateTime buildTime;
}

public class LevelActorDatabase
{
	public string WeaponName;
	public UnityEngine.Vector3 _position;
	public UnityEngine.Quaternion _rotation;
	public string prefabName;
	public int maxHealth;
	public int weaponLevel;
	public float weaponDamage;
	public float weaponFireRate;
	public float weaponRange;
}

public class LevelObstacleDatabase
{
	public UnityEngine.Vector3 _position;
	public UnityEngine.Quaternion _rotation;
	public string prefabName;
	public DateTime _LastKnown;
	public int isRemoving;
	public DateTime removeTime;
}

}
