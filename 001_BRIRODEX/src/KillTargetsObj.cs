/*
 * Tracks targets that must be destroyed. Without multiplayer mode the targets come from the
 * inspector list. With UseMultiplayerBehavior, Start rebuilds the list from scene objects with the
 * tag chosen by mpType, and Update retries a single-object search while the list is empty and
 * doOnce is unset. Each target gets a HUD marker at the same index in icons. CheckObjective
 * removes targets that are destroyed, or whose TowerObject has a null liveObjects, together with
 * their markers, and returns true once none remain.
 */
using UnityEngine;
using System.Collections.Generic;

public class KillTargetsObj : Objective {

	public List<GameObject> targets;	// List of targets
	public bool UseMultiplayerBehavior;							// For MP Tagging
	public enum MPBuildingType			// MP Building Types
	{
		Base = 0,
		DMStorage,
		DMCollector
	};
	public MPBuildingType mpType;

	Camera UICamera;
	ObjectivePopoutManager objManager;
	int totalCount;

	/// <summary>
	/// Set once a multiplayer search has found at least one target; in multiplayer mode
	/// CheckObjective will not report completion while this is false, so an empty list before
	/// buildings appear does not count as a win.
	/// </summary>
	bool doOnce;

	/// <summary>
	/// Only empties the list; unlike CollectObj, the target objects themselves are left in the
	/// scene.
	/// </summary>
	void OnDestroy () {
		targets.Clear();
		targets.TrimExcess();
	}

	// Use this for initialization
	void Start () {
		base.Start();
		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		UICamera = hud.camera;

		// GameObject.Find returns null when nothing is named ObjectivePopout, so GetComponent here
		// needs that object in the scene.
		objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();


		if(UseMultiplayerBehavior)
		{
			// Inspector-assigned targets are discarded in multiplayer mode.
			targets = new List<GameObject>();

			switch(mpType)
			{
			case MPBuildingType.Base:
				GameObject[] bases  = GameObject.FindGameObjectsWithTag("MP_Base");
				if(bases != null)
				{
					for(int i = 0; i < bases.Length; i++)
						targets.Add(bases[i]);

					// doOnce marks that a search found buildings; an empty result leaves the Update
					// retry running, since FindGameObjectsWithTag returns an empty array rather than null.
					doOnce = bases.Length > 0;
				}
				break;

			case MPBuildingType.DMCollector:
				GameObject[] collectors  = GameObject.FindGameObjectsWithTag("MP_DMCollector");
				if(collectors != null)
				{
					for(int i = 0; i < collectors.Length; i++)
						targets.Add(collectors[i]);

					doOnce = collectors.Length > 0;
				}
				break;
			case MPBuildingType.DMStorage:
				GameObject[] storage  = GameObject.FindGameObjectsWithTag("MP_GoldCollector");
				if(storage != null)
				{
					for(int i = 0; i < storage.Length; i++)
						targets.Add(storage[i]);

					doOnce = storage.Length > 0;
				}
				break;
			}

		}


		// One marker per target, in the same order, so icons[i] belongs to targets[i], which
		// CheckObjective relies on when removing both.
		icons = new List<GameObject>();

		if(objType != ObjectiveType.None)
		{
			for(int i = 0; i < targets.Count; i++)
			{
				GameObject newIcon;

				if(objType == ObjectiveType.Primary)
					newIcon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
				else
					newIcon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));

				newIcon.transform.parent = UICamera.transform;
				newIcon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
				newIcon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
				newIcon.GetComponent<UIFollowTarget>().target = targets[i].transform;
				icons.Add(newIcon);
			}
		}

		if(objType == ObjectiveType.Secondary)
			isOptional = true;

		totalCount = targets.Count;
	}
	
	// Update is called once per frame
	void Update () {

		if(UseMultiplayerBehavior)
		{
			// FindGameObjectWithTag returns at most one object, so a successful retry yields
			// exactly one target and sets doOnce, which stops further retries.
			if(targets.Count == 0 && doOnce == false)
			{
				targets = new List<GameObject>();

				switch(mpType)
				{
				case MPBuildingType.Base:
					GameObject obj  =  GameObject.FindGameObjectWithTag("MP_Base");
					if(obj != null)
					{
						targets.Add(obj);
						doOnce = true;
					}
					break;
				
				case MPBuildingType.DMCollector:
					obj  =  GameObject.FindGameObjectWithTag("MP_DMCollector");
					if(obj != null)
					{
						targets.Add(obj);
						doOnce = true;
					}
					break;
				case MPBuildingType.DMStorage:
					obj  =  GameObject.FindGameObjectWithTag("MP_DMStorage");
					if(obj != null)
					{
						targets.Add(obj);
						doOnce = true;
					}
					break;
				}

				//icon stuff
				icons = new List<GameObject>();
				
				if(objType != ObjectiveType.None)
				{
					for(int i = 0; i < targets.Count; i++)
					{
						GameObject newIcon;
						
						if(objType == ObjectiveType.Primary)
							newIcon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
						else
							newIcon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));
						
						newIcon.transform.parent = UICamera.transform;
						newIcon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
						newIcon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
						newIcon.GetComponent<UIFollowTarget>().target = targets[i].transform;
						icons.Add(newIcon);
					}
				}
				
				totalCount = targets.Count;
			}
		}
	
	}

	public override bool CheckObjective()
	{
		for(int i = 0; i < targets.Count; i++)
		{
			// A destroyed target is removed; otherwise the target count drops through the tower
			// check.
			if(targets[i] == null)
			{
				targets.Remove(targets[i]);

				// Start makes markers for every type except None, so here Secondary markers are
				// removed as well, unlike in CollectObj.
				if(objType != ObjectiveType.None)
				{
					GameObject icon = icons[i];
					icons.Remove(icon);
					Destroy(icon);
				}
			}
			else  if(targets[i].tag != "Enemies")
			{
				// Only reached for live targets not tagged Enemies; a target without a TowerObject
				// stays in the list until it is destroyed.
				TowerObject tower = targets[i].GetComponent<TowerObject>();
		
				if(tower != null)
				{
		
					if(tower.liveObjects == null)
					{
						targets.Remove(targets[i]);
						
						if(objType != ObjectiveType.None)
						{
							GameObject icon = icons[i];
							icons.Remove(icon);
							Destroy(icon);
						}
					}
				}
			}
		}

		if(UseMultiplayerBehavior)
		{
			if(targets.Count == 0 && doOnce == true)
			{
				return true;
			}
		}
		else
		{
			if(targets.Count == 0)
			{
				return true;
			}
		}


		return false;
	}

	/// <summary>
	/// Maps keywords in objectiveName to a completion caption, checked in order with the first
	/// match winning: a name containing both Towers and Tanks gives Towers Destroyed, and an
	/// unmatched name gives Eliminated.
	/// </summary>
	private string GetEndString()
	{
		string endString = string.Empty;

		Debug.Log(objectiveName);

		if(objectiveName.Contains("Harvesters"))
		{
			endString = "Dark Matter Harvesters Destroyed";
		}
		else if(objectiveName.Contains("Towers"))
		{
			endString = "Towers Destroyed";
		}
		else if(objectiveName.Contains("Aliens") || objectiveName.Contains("Invaders"))
		{
			endString = "Aliens Eliminated";
		}
		else if(objectiveName.Contains("Robot Monkeys"))
		{
			endString = "Robot Monkeys Eliminated";
		}
		else if(objectiveName.Contains("Tanks"))
		{
			endString = "Tanks Destroyed";
		}
		else if(objectiveName.Contains("Shield"))
		{
			endString = "Shield Generators Destroyed";
		}
		else if(objectiveName.Contains("Portals") || objectiveName.Contains("Armory"))
		{
			endString = "Portals Destroyed";
		}
		else if(objectiveName.Contains("Slaves"))
		{
			endString = "Slaves Freed";
		}
		else if(objectiveName.Contains("Devices"))
		{
			endString = "Devices Destroyed";
		}
		else
		{
			endString = "Eliminated";
		}

		return endString;
	}
}
