using UnityEngine;

public class StealthStartTrigger : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        // Only the Player tag starts tracking, and only the first entry sets it.
        if (other.gameObject.tag == "Player" && !transform.parent.GetComponent<StealthObj>().GetStart())
            transform.parent.GetComponent<StealthObj>().SetStart(true);
    }
}
