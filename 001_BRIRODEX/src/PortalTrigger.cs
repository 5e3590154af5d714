using UnityEngine;

/// <summary>
/// Starts the parent barracks spawning when a player, companion or layer-20 object enters; the
/// parent must have PortalBarracks.
/// </summary>
public class PortalTrigger : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnTriggerEnter(Collider other)
	{
		// Once set, spawning is never turned off from here.
		if(other.gameObject.tag == "Player" || other.gameObject.tag =="Companions" || other.gameObject.layer == 20)
		{
			this.transform.parent.GetComponent<PortalBarracks>().startSpawning = true;
		}
	}
}
