/*
 * Sets the end-reached flag on the parent TimerObj when a Player- or Companions-tagged collider
 * enters, or on a direct call. Pause sets that timer's pause flag instead.
 */
using UnityEngine;

public class EndTimerTrigger : MonoBehaviour {

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Companions")
        {
            transform.parent.GetComponent<TimerObj>().SetEndReached(true);
        }
    }

    public void TriggerTheEnd()
    {
        transform.parent.GetComponent<TimerObj>().SetEndReached(true);
    }
    
    public void Pause()
    {
        transform.parent.GetComponent<TimerObj>().pause = true;
	}

}
