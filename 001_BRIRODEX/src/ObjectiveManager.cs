/*
 * Drives the Objective components on this object's children. Start collects them and creates the
 * objective HUD. Update first runs the end check, then, while showObjectives is set, feeds
 * incomplete objectives to the popout from the last index down, and finally polls them all in
 * CheckAllObjectives. Completing an end objective, or in multiplayer all required objectives, sets
 * endStarted; EndTriggered turns that into a message to the Evacuation object and SetEnd on every
 * objective.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectiveManager : MonoBehaviour {

	bool showObjectives;
	GameObject objHUD;
	public List<Objective> objectiveList = new List<Objective>();
	int displayIndex;
	public ObjectivePopoutManager objPopout;
	/// <summary>
	/// Starting at 5 makes the first popout entry appear on the first Update after ShowObjectives
	/// instead of 0.1 seconds later.
	/// </summary>
	float timer = 5.0f;
	List<Objective> completedObjectives;
	public bool UseMultiplayerBehavior;
	public bool endStarted;
	bool triggerOnce;




	void OnDestroy () {
		for(int i = 0; i < objectiveList.Count; i++)
		{
			Destroy(objectiveList[i]);
		}

		objectiveList.Clear();
		objectiveList.TrimExcess();

		if(completedObjectives != null)
		{
			for(int i = 0; i < completedObjectives.Count; i++)
			{
				Destroy(completedObjectives[i]);
			}
			
			completedObjectives.Clear();
			completedObjectives.TrimExcess();
		}
	}
	void Start () {
		GameObject obj = GameManager.Instance.m_MissionController;
		MissionController missionControl = obj.GetComponent<MissionController>();

		foreach(Transform child in transform)
		{
			// Children without an Objective are skipped.
			Objective childObjective = child.GetComponent<Objective>();
			if(childObjective != null)
				objectiveList.Add(childObjective);
		}

		// Display walks the list backwards from here to 0; with no objectives this is -1 and the
		// display finishes immediately.
		displayIndex = objectiveList.Count - 1;

		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		objHUD = (GameObject)Instantiate(Resources.Load("HUD/ObjectiveHUD"));

		objHUD.transform.parent = hud.transform;
		
		// Objectives are shown at once only when the cutscene object has no AutoPlaySequence among
		// its children.
		if(GameObject.Find("Level Start/Cutscene").GetComponentInChildren<AutoPlaySequence>() == null)
			ShowObjectives();
	}

	public ObjectivePopoutManager getObjPop()
	{
		return objPopout;
	}

	public void ShowObjectives()
	{
		if(UseMultiplayerBehavior == false)
		{
			showObjectives = true;
			objPopout.gameObject.SetActive(true);
		
		}


	}

	public bool EndTriggered()
	{
		// Runs every frame once endStarted is set, so the message is sent repeatedly; triggerOnce
		// limits only the analytics events to one send.
		if(endStarted)
		{
			GameObject endObj = GameObject.Find("Evacuation");

			if(endObj != null)
			{
				if(Application.loadedLevelName == "MP Level 1")
				{
					Debug.Log("Called");
					endObj.SendMessage("ActivateMPSuccess", 3);
					if(triggerOnce == false)
					{
						GA.API.Design.NewEvent("Win Count: 3 Stars");
						FlurryBinding.logEvent("Win Count: 3 Stars", false);
						triggerOnce = true;
					}
				}
				else
					endObj.SendMessage("ActivateEvacuation");
			}


			for(int i = 0; i < objectiveList.Count; i++)
			{
				objectiveList[i].GetComponent<Objective>().SetEnd(true);
			}

			return true;
		}

		return false;
	}



	// Update is called once per frame
	void Update () {
		EndTriggered();

		if(showObjectives)
		{
			timer += Time.deltaTime;

			// One objective every 0.1 seconds; completed and TimerOnly objectives are skipped but
			// still use up a step.
			if(timer >= 0.1f && displayIndex >= 0)
			{

				if(!objectiveList[displayIndex].IsComplete() && objectiveList[displayIndex].objType != Objective.ObjectiveType.TimerOnly)
				{
					objPopout.AddObjectiveToShow(objectiveList[displayIndex]);
				}

				displayIndex--;
				timer = 0.0f;
			}

			if(displayIndex < 0)
			{
				objPopout.ReorderObjectives();
				objPopout.DisplayMissionStatus();
				showObjectives = false;
			}


		}


		CheckAllObjectives();



	}

	public void DisplayObjectiveEvent()
	{
		foreach(Objective obj in objectiveList)
		{
			if(!obj.IsComplete())
				objPopout.AddObjectiveToShow(obj);

		}

		objPopout.ReorderObjectives();
		objPopout.DisplayMissionStatus();
		objPopout.SwitchToObjectiveLayer();
	}

	// Check for any objective completions so you can do something about it
	public void CheckAllObjectives()
	{

		for(int i = 0; i < objectiveList.Count; i++)
		{
			// The IsComplete check completes each objective once, even though CheckObjective keeps
			// returning true after the goal is met.
			if((objectiveList[i].CheckObjective()) && (objectiveList[i].IsComplete() == false))
			{
				objectiveList[i].CompleteMission();


				if(objectiveList[i].endObjective)
				{
					endStarted = true;
				}
				else if(UseMultiplayerBehavior)
				{
					if(MissionsComplete())
					{
						Debug.Log("The end");
						endStarted = true;
					}
				
				
				}

				// While required objectives remain, the one just completed is shown (end
				// objectives excepted); once all are done, nothing is shown here.
				if(MissionsComplete() == false)
				{
					if(objectiveList[i].endObjective == false)
						objPopout.AddObjectiveToShow(objectiveList[i]);
					
					objPopout.DisplayMissionStatus();
				}
			}
		}


	}


	/// <summary>
	/// Optional objectives are ignored, so a list with no required objectives counts as complete.
	/// </summary>
	public bool MissionsComplete()
	{
		bool completed = true;

		foreach(Objective obj in objectiveList)
		{
			if(obj.IsOptional() == false)
			{
				if(obj.IsComplete() == false)
				{
					completed = false;
				}
			}
		}

		if(completed)
			Debug.Log("All COMPLETE");

		return completed;
	}
}
