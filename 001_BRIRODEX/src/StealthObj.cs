/*
 * Tracks a stealth objective. Trigger scripts set its start and completion flags. Each frame the
 * objective fails if the combat manager reports attackers before completion, and that failure is
 * queued to the popout. CheckObjective reports success only when the objective is completed and
 * has not failed.
 */
using UnityEngine;

public class StealthObj : Objective
{
    bool startObjTracking;
    bool completed;
    CombatManager c_manager;
    public ObjectiveManager objPopout;
    // Use this for initialization
    void Start()
    {
        base.Start();
        c_manager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
        
        if (this.objType == Objective.ObjectiveType.Secondary)
        {
            isOptional = true;
        }
        objPopout = transform.parent.GetComponent<ObjectiveManager>();
    }

    public void SetStart(bool state)
    {
        startObjTracking = state;
    }

    public bool GetStart()
    {
        return startObjTracking;
    }

    public void SetComplete(bool state)
    {
        completed = state;
    }

    public bool GetComplete()
    {
        return completed;
    }

    // Update is called once per frame
    void Update()
    {  
        // Checking isFailed first means the popout is queued on one frame only. Once completed is
        // set, this objective can no longer fail here.
        if (!isFailed && !c_manager.noAttackers() && !completed)
        {
            isFailed = true;

            // add to popoutqueue and display
            objPopout.getObjPop().AddObjectiveToShow(this);
            objPopout.getObjPop().DisplayMissionStatus();
        }
    }

    /// <summary>
    /// Failure takes precedence, so an objective that failed and was later completed still returns
    /// false.
    /// </summary>
    public override bool CheckObjective()
    {
        if (isFailed)
            return false;

        if (completed)
        {
            return true;
        }

        return false;
    }

}
