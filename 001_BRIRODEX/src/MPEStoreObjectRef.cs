/*
 * Maps store building types and prefab names to the structure prefabs assigned in the inspector,
 * creates instances of them, and hands new buildings to the controller's grid. Type-based calls
 * turn the enum into a prefab name with GetNameFromType, then search mpePrefabs by name. The
 * static instance is set in Awake, so it is not available before then.
 */
using UnityEngine;

public class MPEStoreObjectRef : MonoBehaviour
{
    [SerializeField]
    private MPEStructureItem[] mpePrefabs;

    /// <summary>
    /// Each Awake overwrites this, so with several instances the last one awakened is used.
    /// </summary>
    private static MPEStoreObjectRef _instance;
    public static MPEStoreObjectRef instance
    {
        get { return _instance; }
    }

    public enum bType
    {
        timeMachine,
        bunker,
        woodenTower,
        darkMatterCollector,
        goldCollector,
        darkMatterStorage,
        colonialBarn,
        colonialLarge,
        colonialSmall,
        stoneCover
    }

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Linear search by name. A duplicated name resolves to the first array entry, and an unknown
    /// name returns null.
    /// </summary>
    public GameObject GetPrefabByName(string prefabName)
    {
        GameObject obj = null;

        foreach (MPEStructureItem go in mpePrefabs)
        {
            if (go.name == prefabName)
            {
                obj = go.gameObject;
                break;
            }
        }

        return obj;
    }

    public GameObject GetPrefabByType(bType type)
    {
        string prefabName = GetNameFromType(type);
        return GetPrefabByName(prefabName);
    }

    /// <summary>
    /// Returns null when no prefab matches. The prefabs are stored as MPEStructureItem, so a new
    /// instance's root carries that component.
    /// </summary>
    public MPEStructureItem GetNewBuildingByName(string prefabName)
    {
        GameObject newBuilding = null;
        GameObject buildingPrefab = GetPrefabByName(prefabName);
        if (buildingPrefab != null)
        {
            newBuilding = (GameObject)Instantiate(buildingPrefab);  //create the Prefab
        }

        if (newBuilding == null)
        {
            return null;
        }
        return newBuilding.GetComponent<MPEStructureItem>();    //return it
    }

    public MPEStructureItem GetNewBuildingByType(bType type)
    {
        string prefabName = GetNameFromType(type);
        return GetNewBuildingByName(prefabName);
    }

    /// <summary>
    /// The structure is selected only if the grid finds an open spot. On failure it stays
    /// unselected and the false result is left to the caller.
    /// </summary>
    public bool PlaceNewBuilding(MPEStructureItem structure)
    {
        bool success = MPEController.instance.grid.PlaceInOpenSpot(structure, true);
        if(success)
        {
            MPEController.instance.SelectStoreObject(structure);
        }
        return success;
    }
    public void PlaceNewTimeGuardian(MPEStructureItem timeGuardian)
    {
        MPEController.instance.AddTimeGuardian(timeGuardian);

    }

    #region Helpers
    /// <summary>
    /// Every enum member has a case. A value outside the enum keeps the "null" string, which
    /// normally matches no prefab, so the lookups return null.
    /// </summary>
    string GetNameFromType(bType type)
    {
        string prefabName = "null";

        switch (type)
        {
            case bType.timeMachine:
                prefabName = "Base_MP";
                break;
            case bType.bunker:
                prefabName = "Bunker_MP";
                break;
            case bType.woodenTower:
                prefabName = "CoveredWoodenTower_MP";
                break;
            case bType.darkMatterCollector:
                prefabName = "DMCollector_MP";
                break;
            case bType.goldCollector:
                prefabName = "GoldCollector_MP";
                break;
            case bType.darkMatterStorage:
                prefabName = "DMStorage_MP";
                break;
            case bType.colonialBarn:
                prefabName = "PF_ColonialBarnTestV01_MP";
                break;
            case bType.colonialLarge:
                prefabName = "PF_ColonialLargeV02_MP";
                break;
            case bType.colonialSmall:
                prefabName = "PF_ColonialSmallV02_MP";
                break;
            case bType.stoneCover:
                prefabName = "PF_GenericStoneCoverV01_MP";
                break;
        }

        return prefabName;
    }
    #endregion
}
