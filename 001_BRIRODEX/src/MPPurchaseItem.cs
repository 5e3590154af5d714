/*
 * Holds inspector-set data for one purchasable item: sprite, name, info, cost and currency,
 * limits, build time and HQ requirement.
 */
using UnityEngine;

public class MPPurchaseItem : MonoBehaviour
{
	public string spriteName;
	public string itemName;
	public string itemInfo;
	public int itemCost;
	public enum CostEnum {Gold, DM, TimeGem};
	public CostEnum costType;
	public int maxCount;
	public int buildTime;
	public int hqLevelReq;

	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
