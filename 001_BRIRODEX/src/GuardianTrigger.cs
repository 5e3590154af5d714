/*
 * Plays a one-shot end animation the first time a collider on either of two layers enters or stays
 * in this trigger, then disables its own collider; hasTriggered keeps the two handlers from
 * playing it twice.
 */
using UnityEngine;

public class GuardianTrigger : MonoBehaviour {

	public Animation m_Animation;

	private bool hasTriggered;

	void OnTriggerStay(Collider other)
	{
		if(other.gameObject.layer == 16 ||
		   other.gameObject.layer == 20)
		{
			if(!hasTriggered)
			{
				m_Animation.Stop();
				m_Animation.Play("ANM_MarkerTGEnd01");
				collider.enabled = false;
				hasTriggered = true;
			}
		}


	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.layer == 16 ||
		   other.gameObject.layer == 20)
		{
			if(!hasTriggered)
			{
				m_Animation.Stop();
				m_Animation.Play("ANM_MarkerTGEnd01");
				collider.enabled = false;
				hasTriggered = true;
			}
		}
	}
}
