/*
 * Chains the Objective components on its children into a sequence where only the current step is
 * active. Start collects them and hides all but the first. Each Update, CheckObjectiveChain
 * completes the current step when its check succeeds, or skips it when it failed and is not
 * Primary, then activates the next step and takes its name. The chain is complete when every step
 * is complete, or failed and not Primary.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressiveObj : Objective {

	public List<Objective> progressiveList;

	ObjectivePopoutManager objPopout;
	ObjectiveManager objManager;

	int currentObjectiveIndex;
	bool nextObjective;
	float timer;
	// Use this for initialization
	void Start () {
		progressiveList = new List<Objective>();

		foreach(Transform child in transform)
		{
			// Child order sets the sequence, so the first child is the first step.
			progressiveList.Add(child.GetComponent<Objective>());
		}

		SetObjectivesActive();

		// Needs at least one child, and the parent must hold the ObjectiveManager.
		objectiveName = progressiveList[0].objectiveName;
		objManager = transform.parent.GetComponent<ObjectiveManager>();
		objPopout = objManager.getObjPop();
	}

	public void SetObjectivesActive()
	{
		if(progressiveList.Count > 1)
		{
			for(int i = 1; i < progressiveList.Count; i++)
			{
				progressiveList[i].SetIconsVisible(false);
				progressiveList[i].gameObject.SetActive(false);
			}
		}
	}

	// Update is called once per frame
	void Update () {
		if(nextObjective)
		{
			timer += Time.deltaTime;

			// Fires on the first Update after a step change in which deltaTime is above zero,
			// showing the new step and setting the manager's endStarted.
			if(timer > 0.0f)
			{
				objPopout.AddObjectiveToShow(progressiveList[currentObjectiveIndex]);
				timer = 0.0f;
				nextObjective= false;
				objManager.endStarted = true;
				objPopout.DisplayMissionStatus();
			}
		}

		CheckObjectiveChain();
	}

	public override bool CheckObjective()
	{

		for(int i = 0; i < progressiveList.Count; i++)
		{
			if(!progressiveList[i].IsComplete() &&
			   !(progressiveList[i].IsFailed() && progressiveList[i].objType != ObjectiveType.Primary))
				return false;
		}

		return true;
	}

	public void CheckObjectiveChain()
	{



		if(progressiveList[currentObjectiveIndex].CheckObjective() && !progressiveList[currentObjectiveIndex].IsComplete())
		{
			progressiveList[currentObjectiveIndex].CompleteMission();
			objPopout.AddObjectiveToShow(progressiveList[currentObjectiveIndex]);
			objPopout.DisplayMissionStatus();

			// On the last step the index stays put, and the IsComplete check stops that step from
			// completing twice.
			if(currentObjectiveIndex + 1 < progressiveList.Count)
			{
				currentObjectiveIndex++;

				progressiveList[currentObjectiveIndex].gameObject.SetActive(true);
				progressiveList[currentObjectiveIndex].SetIconsVisible(true);
				objectiveName = progressiveList[currentObjectiveIndex].objectiveName;
				nextObjective = true;
			}


		}
		else if(progressiveList[currentObjectiveIndex].IsFailed() &&
		        progressiveList[currentObjectiveIndex].objType != ObjectiveType.Primary)
		{
			progressiveList[currentObjectiveIndex].gameObject.SetActive(false);
			
			if(currentObjectiveIndex + 1 < progressiveList.Count)
			{
				currentObjectiveIndex++;
				
				progressiveList[currentObjectiveIndex].gameObject.SetActive(true);
				progressiveList[currentObjectiveIndex].SetIconsVisible(true);
				objectiveName = progressiveList[currentObjectiveIndex].objectiveName;
				nextObjective = true;
			}
		}
	}
}
