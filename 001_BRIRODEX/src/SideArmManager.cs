/*
 * Shows one UI slot for each MissionController side arm with uses left, and adds uses by name,
 * creating the entry from ItemManager when it is missing. Both entry points finish by refreshing
 * the slots and re-centring their container.
 */
using UnityEngine;

public class SideArmManager : MonoBehaviour {

	public AbilityHandler[] sideArmSlots;
	
	public Transform container;
	
	int weaponIterator;
	
	Transform storeButton;
	
	GameObject missionCon;

	void Awake () 
	{
		storeButton = GameObject.Find("Store").transform;
	}
	void Start () 
	{
		missionCon = GameObject.Find("MissionController");
		UpdateSideArms();
		
	}
	
	/// <summary>
	/// Adds uses to the entry with a matching name. Otherwise it fetches the item from ItemManager,
	/// sets its uses to increaseCount, and adds it only if its name is non-empty.
	/// </summary>
	public void IncreaseSideArmUses(string sideArmName, int increaseCount)
	{
		int iterator = 0;
		bool found = false;
		if(missionCon == null)
		{
			missionCon = GameObject.Find("MissionController");
		}
		foreach(MissionItem mi in missionCon.GetComponent<MissionController>().sideArms)
		{
			if(mi.itemName == sideArmName)
			{
				mi.numUses += increaseCount;
				found = true;
				break;
			}
			++iterator;
		}
		if(!found)
		{
			MissionItem newItem = ItemManager.Instance.GetSideArmByName(sideArmName);
			newItem.numUses = increaseCount;
			if(newItem.itemName != string.Empty)
			{
				missionCon.GetComponent<MissionController>().sideArms.Add(newItem);	
			}
		}
		
		UpdateSideArms();
	}
	
	public void UpdateSideArms()
	{
		if(missionCon == null)
		{
			return;
		}
		int slotCount = 0;
		foreach(AbilityHandler i in sideArmSlots)
		{
			i.gameObject.SetActive(false);
		}
		if(missionCon.GetComponent<MissionController>().sideArms.Count!=0)
		{			
			// Slot i always shows sideArms[i], so an entry with zero uses leaves its slot hidden
			// instead of shifting later entries down.
			for(int i = 0; i < missionCon.GetComponent<MissionController>().sideArms.Count; ++i)
			{
				if(missionCon.GetComponent<MissionController>().sideArms[i].numUses > 0)
				{
					slotCount++;
					sideArmSlots[i].gameObject.SetActive(true);
					sideArmSlots[i].UpdateHandler(missionCon.GetComponent<MissionController>().sideArms[i]);
				}
			}
		}
		// Integer maths shifts the container left by a third of 115 per slot. For 2 slots, -230/3
		// truncates to -76.
		if(slotCount > 0)
			container.localPosition = new Vector3((-115 * slotCount) /3, 30, 0);
		GetComponentInChildren<UIGrid>().repositionNow = true;
		
	} 
	
}
