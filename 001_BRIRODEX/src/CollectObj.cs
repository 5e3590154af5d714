/*
 * Treats a list of scene objects as things to collect. Start places one HUD marker per collectable
 * under the HUD camera, each following its target from the main camera. CheckObjective drops
 * destroyed collectables and their markers, and reports completion once the list is empty. For a
 * missing collectable Start adds a null entry to icons, so icons keeps the same indices as
 * collectables.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollectObj : Objective {

	public List<GameObject> collectables;
	Camera UICamera;

	void OnDestroy () {
		for(int i = 0; i < collectables.Count; i++)
		{
			Destroy(collectables[i]);
				
		}

		collectables.Clear();
		collectables.TrimExcess();

		icons.Clear();
		icons.TrimExcess();
	}

	// Use this for initialization
	void Start () {
		base.Start();
		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		UICamera = hud.camera;

		icons = new List<GameObject>();
		if(objType != ObjectiveType.None)
		{
			for(int i = 0; i < collectables.Count; i++)
			{
				if(collectables[i] != null)
				{
					GameObject newIcon;

					if(objType == ObjectiveType.Primary)
						newIcon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
					else
						newIcon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));

					newIcon.transform.parent = UICamera.transform;
					newIcon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
					newIcon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
					newIcon.GetComponent<UIFollowTarget>().target = collectables[i].transform;
					icons.Add(newIcon);
				}
				else
				{
					icons.Add(null);
				}
			}
		}

		if(objType == ObjectiveType.Secondary)
			isOptional = true;

	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public override bool CheckObjective()
	{
		for(int i = 0; i < collectables.Count; i++)
		{
			// A collected (destroyed) object compares equal to null through Unity's equality
			// overload, which is how collection is detected.
			if(collectables[i] == null)
			{
				collectables.Remove(collectables[i]);

				if(objType != ObjectiveType.Secondary && objType != ObjectiveType.None)
				{
					GameObject icon = icons[i];
					icons.Remove(icon);
					Destroy(icon);
				}
			}
		}

		if(collectables.Count == 0)
		{
			return true;
		}

		return false;
	}
}
