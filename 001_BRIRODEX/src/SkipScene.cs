using UnityEngine;

/// <summary>
/// A tap on this object ends the evacuation sequence early, but only once the parent reports it is
/// in place.
/// </summary>
public class SkipScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
	
    void OnMouseDown()
    {
        Debug.Log("Pre-Registered");
        // Assumes the parent has an Evacuation component, since the lookup result is used without
        // a null check.
        if(transform.parent.GetComponent<Evacuation>().GetInPlace())
        {
            Debug.Log("Registered");
            transform.parent.GetComponent<Evacuation>().SetSkipEnd(true);
        }
	}
}
