using UnityEngine;

/// <summary>
/// Moves the spotter between its home position and search points with iTween, and keeps the
/// spotlight and light shaft in step with that state.
/// </summary>
public class UFOTransition : MonoBehaviour 
{
	private Vector3 searchSpot;
	bool inPosition; //indicates the UFO has reached its position and can do its own thing
	GameObject spotLight; //reference to the light gameObject for modification when moving
	GameObject lightShaft;
	GameObject currentSearchArea;
	bool finishedSearch;
	/// <summary>
	/// Home position captured in Start; Update does nothing while the craft sits exactly here.
	/// </summary>
	Vector3 originalPosition;
	
	// Use this for initialization
	void Start () 
	{
		originalPosition = transform.position;

		// Both children must exist by these names or Start throws.
		spotLight = transform.FindChild("Spotlight").gameObject;
		lightShaft = transform.FindChild("Shaft").gameObject;
	
	}

	public void SetFinish(bool state)
	{
		finishedSearch = state;
	}

	public GameObject GetShaft()
	{
		return lightShaft;
	}

	// Update is called once per frame
	void Update () 
	{
		//If UFO is already at the original position, don't do anything
		if(transform.position == originalPosition)
			return;

		if(finishedSearch)
		{
			spotLight.transform.position = new Vector3(transform.position.x, spotLight.transform.position.y, transform.position.z);
			// Return home at a fixed speed, so the trip time grows with distance; searches use a
			// fixed two-second time instead.
			iTween.MoveTo(gameObject, iTween.Hash("position", originalPosition, "speed", 16.0f,
			                                      "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));

			inPosition = false;
			spotLight.GetComponent<SpotlightSweep>().SetInPosition(false);
			lightShaft.SetActive(false);
			spotLight.GetComponent<SpotlightSweep>().SetSearching(false);
			// Pointing searchSpot at home keeps the arrival check below from starting a sweep once
			// the craft gets back.
			searchSpot = originalPosition;
			// Stops any sweep tween on the light before it is moved back under the craft.
			iTween.Stop(spotLight);
			finishedSearch = false;
		}

		//Check to see when the UFO had reached an area to search the area
		if (transform.position == searchSpot && !finishedSearch)
		{
			//Indicate the UFO is starting to search
			inPosition = true;
			spotLight.GetComponent<SpotlightSweep>().SetInPosition(true);
			lightShaft.SetActive(true);

			//Point at the center of the area
			transform.LookAt(currentSearchArea.transform);
			
			// Keep only the yaw, so the craft turns toward the area without tilting.
			Vector3 rot = transform.rotation.eulerAngles;
			rot.z = 0;
			rot.x = 0;
			transform.rotation = Quaternion.Euler(rot);
		}
		else
		{
			spotLight.GetComponent<SpotlightSweep>().SetInPosition(false);
			lightShaft.SetActive(false);
		}
		
		// Mirrors the spotlight through the shaft so the shaft points away from the light; the
		// added 90 degrees on x lines the shaft model up with that direction.
		Vector3 pos = (2.0f * lightShaft.transform.position - spotLight.transform.position);
		lightShaft.transform.LookAt(pos);
		Vector3 rot2 = lightShaft.transform.rotation.eulerAngles;
		rot2.x += 90;

		lightShaft.transform.rotation = Quaternion.Euler(rot2);
	

	}

	//Triggered from the search element of the game. Call this function with the GameObject of the 
	//search area and the Vector3 of the number to search for. Can be an element in an array.
	public void moveToSearch(GameObject searchArea, Vector3 searchPoint)
	{
		//check to see if UFO is in the same position, if it isn't, then it isn't in position
		if(transform.position != new Vector3(searchPoint.x, searchPoint.y, searchPoint.z))
			inPosition = false;

		//If the UFO isn't in position, and a search is called through, this will force it to move to designated position
		if(!inPosition)
		{
			currentSearchArea = searchArea;
			searchSpot = new Vector3(searchPoint.x, searchPoint.y, searchPoint.z);
			// The sweep starts 0.8 units above the area's centre.
			spotLight.GetComponent<SpotlightSweep>().SetSearchStart(new Vector3(searchArea.transform.position.x, searchArea.transform.position.y+0.8f, searchArea.transform.position.z));

			iTween.MoveTo(gameObject, iTween.Hash("position", searchSpot, "time", 2.0f,
			                                      "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));
		}
	}

	/// <summary>
	/// Stops the sweep and hides the shaft without moving the craft; called before a new area takes
	/// over.
	/// </summary>
	public void Reset()
	{
		iTween.Stop(spotLight);
		spotLight.transform.position = new Vector3(transform.position.x, spotLight.transform.position.y, transform.position.z);
		inPosition = false;
		spotLight.GetComponent<SpotlightSweep>().SetInPosition(false);
		lightShaft.SetActive(false);
		spotLight.GetComponent<SpotlightSweep>().SetSearching(false);
	}

	public void PlayerOutOfRange()
	{
		spotLight.GetComponent<SpotlightSweep>().PlayerLeftArea();
	}

}
