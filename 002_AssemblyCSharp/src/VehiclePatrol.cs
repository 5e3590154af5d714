using UnityEngine;
using System.Collections.Generic;

public class VehiclePatrol : MonoBehaviour {
	
	private List<GameObject> patrolNodes;
	public 	GameObject patrolPathParent;
	private Vector3 refVelocity = Vector3.zero;
	private int nodeCounter;
	private bool switchRoute;
	private bool pausePatrol = true;
	private Transform currentTarget;
	private bool startTriggered;
	public bool portalTank;
	
	//unity method called when object is destroyed
	private void OnDestroy(){
		for(int i=0;i<patrolNodes.Count;i++){
			Destroy(patrolNodes[i]);
			patrolNodes[i] = null;
		}
		patrolNodes.Clear();
		patrolNodes.TrimExcess();
		patrolNodes = null;
		patrolPathParent = null;
	}
	
	// Use this for initialization
	void Start () {
		//add the transform child in to the list. 
		patrolNodes = new List<GameObject>();
		if(patrolPathParent != null){
			foreach(Transform childTran in patrolPathParent.transform){
				patrolNodes.Add(childTran.gameObject);
			}
		}
		// Targeting itself gives a distance of 0, so the first unpaused frame picks a node at
		// once.
		currentTarget = transform;
	}
	
	public void pause(bool state){
		pausePatrol = state;
	}
	
	public void startPatrol(bool state){
		startTriggered = state;
	}
	
	/// <summary>
	/// Update is called once per frame.
	/// </summary>
	void Update () {
		// Portal tanks skip all patrol movement and the level-keeping rotation.
		if(!portalTank){
			// Until startPatrol(true), pause(false) is overridden every frame.
			if(startTriggered == false){
				pausePatrol = true;
				iTween.Pause (gameObject);
			}
			if(pausePatrol){
				iTween.Pause (gameObject);
			}
			else{
				iTween.Resume (gameObject);
			}
			if(pausePatrol == false && patrolPathParent != null){
				
				// Only horizontal distance counts, because the target's height is replaced by the
				// vehicle's own; within 1 unit counts as arrived.
				if( Vector3.Distance(transform.position, new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z)) <= 1f)
				{	
					// With 3 nodes the targets run 0, 1, 2, then back 1, 0 and forward again.
					if( nodeCounter >= (patrolNodes.Count - 1) ) //loop started from backwards
					{
						switchRoute = true;
					}
					else if( nodeCounter <= 0 ) // loop started from forward
					{
						switchRoute = false;
					}
					
					
					
					if(switchRoute == false){ //follow forward loop
						currentTarget = patrolNodes[nodeCounter].transform;
						nodeCounter++;
					}
					else{ //follow backwards loop
						currentTarget = patrolNodes[nodeCounter].transform;
						nodeCounter = Mathf.Max(nodeCounter - 1, 0);
					}
					
					//move tank to new location
					iTween.MoveTo (gameObject, iTween.Hash("position", new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z), "speed", 10f, "delay", 0f, "easetype", iTween.EaseType.linear));
				}
			}
			//look towards the target direction.
			iTween.LookUpdate(gameObject, iTween.Hash("looktarget", currentTarget.position, "speed", 1f, "easetype", iTween.EaseType.linear, "delay", 0f));
			//ensure that the tank do not roll
			Vector3 tmpRot = transform.eulerAngles;
			// Keeps only the yaw that LookUpdate produced, so the vehicle stays level.
			tmpRot.z = 0f;
			tmpRot.x = 0f;
			transform.rotation = Quaternion.Euler(tmpRot);
		}
	}
}
