/*
 * Marks an area that sends the UFO found by name "UFO Spotter" to search it. When a Player- or
 * Companions-tagged collider enters, or when TriggerNow's delay runs out, an inactive area resets
 * the UFO, has its parent manager clear the active flag of every sibling area, and then marks
 * itself active. Either way the UFO is sent to this area's first child position, and leaving the
 * trigger tells the UFO the player left.
 */
using UnityEngine;
using System.Collections;

public class UFOTrigger : MonoBehaviour 
{
	GameObject UFO;
	bool active;
	
	// Use this for initialization
	void Start () 
	{
		UFO = GameObject.Find("UFO Spotter");
	}

	public void SetActivity(bool state)
	{
		active = state;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void TriggerNow(float delay)
	{
		StartCoroutine(TriggerNowRoutine(delay));
	}

	IEnumerator TriggerNowRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(!active)
		{
			UFO.GetComponent<UFOTransition>().Reset();
			// The manager clears the flag of every child, this one included, so active has to be
			// set after this call and not before.
			transform.parent.GetComponent<UFOTriggerManager>().SetNewAreaActive(this.gameObject);
			active = true;
		}
		
		UFO.GetComponent<UFOTransition>().moveToSearch(this.gameObject, transform.GetChild(0).transform.position);
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
		{
			if(!active)
			{
				UFO.GetComponent<UFOTransition>().Reset();
				transform.parent.GetComponent<UFOTriggerManager>().SetNewAreaActive(this.gameObject);
				active = true;
			}

			UFO.GetComponent<UFOTransition>().moveToSearch(this.gameObject, transform.GetChild(0).transform.position);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
		{
			UFO.GetComponent<UFOTransition>().PlayerOutOfRange();
		}
	}
}
