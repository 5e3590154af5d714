using UnityEngine;

/// <summary>
/// Parent of the search areas; every child must carry a UFOTrigger.
/// </summary>
public class UFOTriggerManager : MonoBehaviour 
{

	// Use this for initialization
	void Start () 
	{
	
	}

	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Clears every child, the caller included; the caller marks itself active right after.
	/// </summary>
	public void SetNewAreaActive(GameObject caller)
	{
		foreach(Transform point in transform)
		{
			point.gameObject.GetComponent<UFOTrigger>().SetActivity(false);
		}
	}


}
