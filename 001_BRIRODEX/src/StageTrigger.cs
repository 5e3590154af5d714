using UnityEngine;

public class StageTrigger : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        // Heroes, companions or anything on layer 20 start spawning, so the parent must have a
        // StagePortal.
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions" || other.gameObject.layer == 20)
        {
            transform.parent.GetComponent<StagePortal>().startSpawning = true;
        }
    }
}
