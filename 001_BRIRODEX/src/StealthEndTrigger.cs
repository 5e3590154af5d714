using UnityEngine;

public class StealthEndTrigger : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter(Collider other)
    {
        // The GetComplete guard makes this run once per objective. Completion is set even after a
        // failure, but the achievement is reported only if the objective never failed.
        if (other.gameObject.tag == "Player" && !transform.parent.GetComponent<StealthObj>().GetComplete())
        {
            transform.parent.GetComponent<StealthObj>().SetComplete(true);
            // Run the achievement condition check to check for the stealth achievement
            if (!transform.parent.GetComponent<StealthObj>().IsFailed())
                AchievementManager.Instance.ReportStealthUnlock();
        }
    }
}
