using System;
using System.Collections.Generic;
using UnityEngine;

public class SurviveObj : Objective
{
    public List<GameObject> survivors;  // assinged from script that carries survive

	Camera UICamera;
	ObjectivePopoutManager objManager;
	/// <summary>
	/// Taken from survivors.Count in Start, so the list must be assigned before Start runs.
	/// </summary>
	int totalCount;

    // Use this for initialization
    void Start()
    {
        base.Start();
        UICamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
        objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();
			  
        icons = null;
		
        if (this.objType == Objective.ObjectiveType.Secondary)
        {
            isOptional = true;
        }

        // get total survive count
        totalCount = survivors.Count;
    }

    // Update is called once per frame
    void Update()
    {

    }
    
    public override bool CheckObjective()
    {        
        // return immediately if still waiting for survive target to trigger us
        if (survivors.Count != totalCount)
        {
            return false;
        }        
        
        // clear any null objs
        for (int i=0; i<survivors.Count; i++)
        {
            if (survivors[i] == null)
            {
                survivors.Remove(survivors[i]);
            }
        }
        
        // final check to see if all surviving things are still in the list
        if (survivors.Count == totalCount && endStarted)
        {
            return true;
        }
        else if (survivors.Count < totalCount)  // if objs are gone then fail the objective
        {
            isFailed = true;
            
            // add to popoutqueue and display
            objManager.AddObjectiveToShow(this);
            objManager.DisplayMissionStatus();
        }
        
        return false;
    }

    /// <summary>
    /// The first matching keyword wins, so a name with both "Harvesters" and "Towers" gets the
    /// harvester text. Unmatched names give "Eliminated".
    /// </summary>
    private String GetEndString()
    {
        String endStr = string.Empty;
        Debug.Log(objectiveName);
        if (objectiveName.Contains("Harvesters"))
            endStr = "Dark Matter Harvesters Destroyed";
        else if (objectiveName.Contains("Towers"))
            endStr = "Towers Destroyed";
        else if (objectiveName.Contains("Aliens") || objectiveName.Contains("Invaders"))
            endStr = "Aliens Eliminated";
        else if (objectiveName.Contains("Robot Monkeys"))
            endStr = "Robot Monkeys Eliminated";
        else if (objectiveName.Contains("Tanks"))
            endStr = "Tanks Destroyed";
        else if (objectiveName.Contains("Shield"))
            endStr = "Shield Generators Destroyed";
        else if (objectiveName.Contains("Portals") || objectiveName.Contains("Armory"))
            endStr = "Portals Destroyed";
        else if (objectiveName.Contains("Slaves"))
            endStr = "Slaves Freed";
        else if (objectiveName.Contains("Devices"))
            endStr = "Devices Destroyed";
        else
            endStr = "Eliminated";

        return endStr;
    }
}
