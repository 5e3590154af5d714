/*
 * Completes when every listed machine is active: while frozen is true each machine is read through
 * its FrozenMachine component, otherwise through TeslaMachine. Update unfreezes the machines'
 * FrozenMachine components once the FGK object has been destroyed. Start places one HUD marker per
 * machine, and the first successful CheckObjective destroys them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpObj : Objective {

	public List<GameObject> machines;
	public GameObject FGK;
	Camera UICamera;
	ObjectivePopoutManager objManager;
	bool doOnce;

	/// <summary>
	/// Selects which machine component CheckObjective reads; this class does not change it.
	/// </summary>
	public bool frozen = true;

	/// <summary>
	/// Clears only the list; the machines stay in the scene.
	/// </summary>
	void OnDestroy () {
		machines.Clear();
		machines.TrimExcess();
	}

	// Use this for initialization
	void Start () {
		base.Start();
		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		UICamera = hud.camera;
		
		objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();
		
		icons = new List<GameObject>();
		if(objType != ObjectiveType.None)
		{
			for(int i = 0; i < machines.Count; i++)
			{
				GameObject newIcon;
				
				if(objType == ObjectiveType.Primary)
					newIcon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
				else
					newIcon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));
				
				newIcon.transform.parent = UICamera.transform;
				newIcon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
				newIcon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
				newIcon.GetComponent<UIFollowTarget>().target = machines[i].transform;

				//keep map icons shown while visible in 3-2
				if(Application.loadedLevelName == "Level 3-2")
				{
					newIcon.GetComponent<UIFollowTarget>().disableIfVisible = false;
				}
				icons.Add(newIcon);
			}
		}
		
		if(objType == ObjectiveType.Secondary)
			isOptional = true;
	}
	
	// Update is called once per frame
	void Update () {

		//when fally gets felled the machines unfreeze (tutorial bug)
		if(FGK == null && doOnce == false && frozen)
		{
			for(int i = 0; i < machines.Count; i++)
			{
				// Every machine needs a FrozenMachine component, otherwise GetComponent returns
				// null and this assignment throws.
				machines[i].GetComponent<FrozenMachine>().frozen = false;
			}
		}

	}
	
	public override bool CheckObjective()
	{
		for(int i = 0; i < machines.Count; i++)
		{
			if(frozen)
			{
				if(machines[i].GetComponent<FrozenMachine>().active == false)
				{
					// Any inactive machine ends the check early, so the markers stay until all
					// machines are active.
					return false;
				}
			}
			else
			{
				if(machines[i].GetComponent<TeslaMachine>().active == false)
				{
					return false;
				}
			}
		}

		if(Application.loadedLevelName == "Level 3-2" && icons.Count > 0)
		{
			icons[0].GetComponent<UIFollowTarget>().disableIfVisible = true;
		}

		// Removing while counting down keeps the remaining indices in place, so every icon is
		// removed on completion.
		for(int i = icons.Count - 1; i >= 0; i--)
		{
			GameObject icon = icons[i];
			icons.Remove(icon);
			Destroy(icon);
		}

		// Later calls still return true while all machines stay active; the markers are already
		// gone, and ObjectiveManager's IsComplete check keeps completion from repeating.
		return true;
	}

	/// <summary>
	/// Same keyword-to-caption mapping as KillTargetsObj.GetEndString: tested in order, the first
	/// match wins, and an unmatched name gives Eliminated.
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
