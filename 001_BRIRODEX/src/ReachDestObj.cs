using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Completes when the current player comes within completionRange of this object; the HUD icon
/// follows this transform.
/// </summary>
public class ReachDestObj : Objective {

	GameObject player;
	Camera UICamera;
	public float completionRange;

	// Use this for initialization
	void Start () {
		base.Start();
		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		UICamera = hud.camera;
		
		icons = new List<GameObject>();
		
		if(objType != ObjectiveType.None)
		{
			GameObject newIcon;

			if(objType == ObjectiveType.Primary)
				newIcon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
			else
				newIcon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));

			newIcon.transform.parent = UICamera.transform;
			newIcon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
			newIcon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
			newIcon.GetComponent<UIFollowTarget>().target = transform;
			icons.Add(newIcon);
		}
		
		if(objType == ObjectiveType.Secondary)
			isOptional = true;

	}
	
	// Update is called once per frame
	void Update () {

		//cover tick issues at the start
		if(player == null || player.GetComponent<AstarAI>().GetHasDied() || player.GetComponent<AstarAI>().GetFrozen())
		{
			player = GameObject.Find("Combat Manager").GetComponent<CombatManager>().getNextPlayer();
		}


		//Set to 10 meters if uninitialized
		if(completionRange <= 0.0f)
		{
			completionRange = 10.0f;
		}
	}

	public override bool CheckObjective()
	{
		//check if the player is within the range
		if(player != null)
		{
			if(Vector3.Distance(transform.position, player.transform.position) < completionRange)
			{
				//destroy the icon and return true
				if(icons.Count > 0)
				{
					GameObject icon = icons[0];
					icons.Remove(icon);
					Destroy(icon);

					return true;
				}
			}
		}


		return false;
	}
}
