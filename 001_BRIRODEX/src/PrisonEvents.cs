/*
 * Runs a destructible prison that is guarded by generators and pylons. While generators remain,
 * Update strips parts off the pylons as each generator's destroyed model appears. Once this
 * object's TowerObject reports destruction, Update collapses one pylon every half second, then
 * fires an optional follow-up event and destroys the prison. IsShielded is true while any
 * generator is still listed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PrisonEvents : MonoBehaviour
{
	public List<GameObject> generators;
	public List<GameObject> pilons;
	/// <summary>
	/// DestroyPilon moves pylons into this list, and SelfDestruct and OnDestroy clean them up.
	/// </summary>
	List<GameObject> destroyedPilons;
	public List<GameObject> blocker;
	TowerObject tObjectComp;
	InputManager iManagerComp;
	Collider colComp;
	float blowupTimer;
	public bool moveOccupantToExit;
    public GameObject occupant;
	public GameObject additionalEvent;

    public GameObject[] m_Explosions;

	public bool shielded;

    public AudioSource explosionSound;


	/// <summary>
	/// Destroys every listed generator, pylon, destroyed pylon and blocker together with this
	/// object.
	/// </summary>
	void OnDestroy()
	{
		for(int i = 0; i < generators.Count; ++i)
		{
			Destroy(generators[i]);
		}
		generators.Clear();
		generators.TrimExcess();

		for(int i = 0; i < pilons.Count; ++i)
		{
			Destroy(pilons[i]);
		}
		pilons.Clear();
		pilons.TrimExcess();

		for(int i = 0; i < destroyedPilons.Count; ++i)
		{
			Destroy(destroyedPilons[i]);
		}
		destroyedPilons.Clear();
		destroyedPilons.TrimExcess();

		for(int i = 0; i < blocker.Count; ++i)
		{
			Destroy(blocker[i]);
		}
		blocker.Clear();
		blocker.TrimExcess();
	}
	// Use this for initialization
	void Start () 
	{
		tObjectComp = gameObject.GetComponent<TowerObject>();
		iManagerComp = gameObject.GetComponent<InputManager>();
		colComp = gameObject.GetComponent<BoxCollider>();
		destroyedPilons = new List<GameObject>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(generators.Count > 0)
		{
			for(int i = 0; i < generators.Count; ++i)
			{
				if(generators[i] == null)
				{
					generators.RemoveAt(i);
				}

				if (i < generators.Count && generators[i] != null && generators[i].GetComponent<TowerObject>().destroyedObjects != null)
				{
					// A generator counts as destroyed once its destroyedObjects child is active,
					// and it is then dropped from the list.
					if ( generators[i].GetComponent<TowerObject>().destroyedObjects.activeSelf )
					{
						if(shielded)
						{
							// Finds the pylon nearest this generator and removes its fourth child.
							// If every pylon is 999 or more units away, index 0 is used.
							int closestPilon = 0;
							float xDist = 999.0f;
							for(int pilonIter = 0; pilonIter < pilons.Count; ++pilonIter)
							{
								float temp = Vector3.Distance(generators[i].transform.position, pilons[pilonIter].transform.position);
								if(temp < xDist)
								{
									xDist = temp;
									closestPilon = pilonIter;
								}
							}
							
							if(pilons[closestPilon].transform.childCount > 3)
							{
								Destroy(pilons[closestPilon].transform.GetChild(3).gameObject);
							}
						}
						generators.Remove(generators[i]);
					}
				}
			}
		}
		else
		{
			// With no generators left, each pylon loses its fourth child while it still has more
			// than three children.
			if(pilons.Count > 0)
			{
				for(int i = 0; i < pilons.Count; ++i)
				{
					if(pilons[i] != null && pilons[i].transform.childCount > 3)
					{
						Destroy(pilons[i].transform.GetChild(3).gameObject);
					}
				}
			}
		}
		
		if(tObjectComp.GetDestructionStatus())
		{
			// Timing example: with three pylons left when destruction starts, the pylons go at
			// about 0.5, 1.0 and 1.5 seconds, and the follow-up and SelfDestruct come at about
			// 2.0.
			blowupTimer += Time.deltaTime;
			if(blowupTimer >= 0.5f)
			{
				if(pilons.Count > 0)
				{
					DestroyPilon(0);
				}
				else
				{
					// The follow-up is chosen by the first matching component. A PortalTank is
					// activated and opened, an AutoPlaySequenceMid is played and its own
					// follow-up's EndTimerTrigger paused, and a TeslaMachine loses its shield.
					if(additionalEvent != null)
					{
						if(additionalEvent.GetComponent<PortalTank>() != null)
						{
							additionalEvent.SetActive(true);
							additionalEvent.GetComponent<PortalTank>().OpenPortal();
						}
						else if(additionalEvent.GetComponent<AutoPlaySequenceMid>() != null)
						{
							additionalEvent.GetComponent<AutoPlaySequenceMid>().PlayTheSequence();
							if(additionalEvent.GetComponent<AutoPlaySequenceMid>().additionalEvent != null)
							{
								additionalEvent.GetComponent<AutoPlaySequenceMid>().additionalEvent.GetComponent<EndTimerTrigger>().Pause();
							}
						}
						else if(additionalEvent.GetComponent<TeslaMachine>()!= null)
						{
							additionalEvent.GetComponent<TeslaMachine>().shielded = false;
						}
                    }
					SelfDestruct();
				}
				blowupTimer = 0.0f;
			}
		}
	}
	
	/// <summary>
	/// Shows children 0 and 2, plays the animation under child 2, destroys child 1 and moves the
	/// pylon to destroyedPilons. The indexes of later pylons shift down by one.
	/// </summary>
	public void DestroyPilon(int index)
    {
        pilons[index].transform.GetChild(0).gameObject.SetActive(true);
        pilons[index].transform.GetChild(2).gameObject.SetActive(true);

        Animation anim = pilons[index].transform.GetChild(2).gameObject.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
        StartCoroutine(Disablepilon(anim));

        Destroy(pilons[index].transform.GetChild(1).gameObject);
		destroyedPilons.Add(pilons[index]);
		pilons.Remove(pilons[index]);
	}

    /// <summary>
    /// Restarts the explosion sound, then hides the animated object once its animation stops.
    /// </summary>
    IEnumerator Disablepilon(Animation temp)
    {
        explosionSound.Stop();
        explosionSound.Play();

        temp.Play();
        while ( temp.isPlaying )
        {
            yield return null;
        }
        temp.gameObject.SetActive(false);
    }
	
	public void SelfDestruct()
	{
		// The occupant is released only when one is set and moveOccupantToExit is on.
		if(occupant != null && moveOccupantToExit)
		{
			occupant.GetComponent<MoveToExit>().startMoving = true;
		}

		for(int i = 0; i < destroyedPilons.Count;++i)
		{
			Destroy(destroyedPilons[i].transform.GetChild(1).gameObject);
			destroyedPilons.Remove(destroyedPilons[i]);
		}

        for (int i = 0; i < m_Explosions.Length; ++i)
        {
            m_Explosions[i].gameObject.SetActive(false);
        } 

		Destroy(this.gameObject);
	}
	
	public bool IsShielded()
	{
		if(generators.Count > 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}
