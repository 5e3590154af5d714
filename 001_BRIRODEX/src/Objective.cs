/*
 * Base for mission objectives. Subclasses override CheckObjective to report whether their goal is
 * met, while ObjectiveManager and ProgressiveObj read and set the shared flags (complete, failed,
 * optional, end started) through these accessors. icons holds the HUD markers a subclass creates,
 * so all of them can be shown or hidden together.
 */
using UnityEngine;
using System.Collections.Generic;

public class Objective : MonoBehaviour {

	bool activeMission;
	public bool isOptional;
	public string objectiveName;
	public List<GameObject> icons;
	public bool endObjective;
	protected bool endStarted;
	protected bool isComplete;
	protected bool isFailed;

	void OnDestroy () {
		if(icons != null)
		{
			icons.Clear();
			icons.TrimExcess();
		}


	}

	/// <summary>
	/// Subclasses call this as base.Start; it only gives icons a fresh empty list.
	/// </summary>
	public void Start () {
		icons = new List<GameObject>();
	}

	public void setActive(bool state)
	{
		activeMission = state;
	}

	public void SetIconsVisible(bool state)
	{
		for(int i = 0; i < icons.Count; i++)
			icons[i].SetActive(state);

	}

	public bool EndTriggered()
	{
		return endStarted;
	}

	public void SetEnd(bool state)
	{
		endStarted = state;
	}

	public bool IsOptional()
	{
		return isOptional;
	}

	public bool IsComplete()
	{
		return isComplete;
	}

	public bool IsFailed()
	{
		return isFailed;
	}
	public void SetFailed(bool state)
	{
		isFailed = state;
	}

	public void CompleteMission()
	{
		isComplete = true;
		setActive(false);
	}

	// Update is called once per frame
	void Update () {
	
	}

	public virtual bool CheckObjective()
	{
		return false;
	}
	
	public virtual void UpdateIcon()
	{

	}

	public List<GameObject> getIconList()
	{
		return icons;
	}

	public enum ObjectiveType
	{
		Primary,
		Secondary,
		Persistant,
		TimerOnly,
		None
	}
	
	public ObjectiveType objType;
}
