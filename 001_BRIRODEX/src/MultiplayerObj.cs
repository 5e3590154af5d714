using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Raid objective: gives one star for each destroyed MP_Base, one more once at least half the
/// structures are gone, and XP from each base's upgrade level.
/// </summary>
public class MultiplayerObj : Objective {

	public List<GameObject> structures;	// List of targets
	private bool earned2Stars;
	private GameObject Base;
	private int starCount;

	Camera UICamera;
	ObjectivePopoutManager objManager;
	int totalCount;
	int towerCount;

	bool doOnce;

	// Use this for initialization
	void Start () {
		base.Start();
		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		UICamera = hud.camera;
		
		objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();

		structures = new List<GameObject>();
		GameObject holder = GameObject.FindGameObjectWithTag("MP_BuildingHolder");
		
		if(holder != null)
		{
			//each structure under the MP_BuildingHolder
			for(int i = 0; i < holder.transform.childCount;i++)
			{
				//filter structures 
				GameObject structure = holder.transform.GetChild(i).gameObject;
				if(CountsTowardRaid(structure))
				{
					structures.Add(holder.transform.GetChild(i).gameObject);
				}
			}
		}

		
		totalCount = structures.Count;

		if(totalCount != 0)
			doOnce = true;
	}

	/// <summary>
	/// Only bases, collectors, bunkers and towers count toward the raid total.
	/// </summary>
	bool CountsTowardRaid(GameObject structure)
	{
		return structure.tag == "MP_Base" 
		   || structure.tag == "MP_DMCollector" 
		   || structure.tag == "MP_GoldCollector"
		   || structure.name.Contains("Bunker_MP")
		   || structure.name.Contains("Tower_MP");
	}

	public float BuildingsCleared()
	{
		if(totalCount == 0)
			return 0.0f;

		// Share of starting structures removed, e.g. 3 left of 12 gives 100 - 25 = 75.
		float percentage = 100.0f - ((float)structures.Count  / (float)totalCount) * 100.0f;
		
		return percentage;
	}

	public int ReturnStarCount()
	{
		return starCount;
	}

	// Update is called once per frame
	void Update () {
		
		if(structures.Count == 0 && doOnce == false)
		{
			structures = new List<GameObject>();
			GameObject holder = GameObject.FindGameObjectWithTag("MP_BuildingHolder");
			
			if(holder != null)
			{
				//each structure under the MP_BuildingHolder
				for(int i = 0; i < holder.transform.childCount;i++)
				{
					// Like Start, this retry keeps only the structures that count toward the raid.
					GameObject structure = holder.transform.GetChild(i).gameObject;
					if(CountsTowardRaid(structure))
					{
						structures.Add(structure);
						doOnce = true;
					}
				}
			}

			totalCount = structures.Count;
		}
	}
	
	public override bool CheckObjective()
	{
	
			towerCount = 0;
			
			//count the structures
			for(int i = 0; i < structures.Count; i++)
			{
				if(structures[i] != null)
				{
					TowerObject tower = structures[i].GetComponent<TowerObject>();
					
					if(tower != null)
					{
						//if the building is part of the base and is dead remove it and add stars
						if(tower.liveObjects == null && tower.gameObject.tag == "MP_Base")
						{
							UpgradeStatCollection upgradeCollection = structures[i].GetComponent<UpgradeStatCollection>();
							GameObject statsHolder = GameObject.Find("PlayerStats");
							//add xp to the player
							if(upgradeCollection != null && statsHolder != null)
							{
							   // XP awarded is the level value at the base's current upgrade
							   // index.
							   statsHolder.GetComponent<PlayerLevelCollection>().AddXP(upgradeCollection.Level[upgradeCollection.currentIndex]);
							}
							//add the gold to the hud
							
							GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>().UpdateAvailableLoot(-1, -1,0);
							
							// Removing at i shifts the next structure into i, so it is skipped
							// until the next call.
							structures.Remove(structures[i]);
							//stardCount for the objective popup
							starCount++;
						}
						//just remove anythign that doesnt have livingObjects and it aint part of the sky base (it doesnt give any stars)
						else if(tower.liveObjects == null)
						{
							if(tower.gameObject.tag == "MP_GoldCollector")
							{
								GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>().UpdateAvailableLoot(0, -1, -1);
							}
							if(tower.gameObject.tag == "MP_DMCollector")
							{
								GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>().UpdateAvailableLoot(-1, 0, -1);
							}
							structures.Remove(structures[i]);
						}
						
						// Counts towers that still exist, including ones removed this pass; the
						// objective ends only after a pass that finds none.
						towerCount++;
					}
				}
		
			}
		


		// Integer division: with 5 structures the half-way star comes at 2 or fewer left.
		if(structures.Count <= totalCount / 2 && !earned2Stars)
		{
			starCount ++;
			earned2Stars = true;
		}

		if(towerCount == 0 && doOnce == true)
		{
			return true;
		}
		
		return false;
	}
}
