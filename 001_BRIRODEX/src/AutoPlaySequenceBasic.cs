/*
 * Activates the listed cutscene objects at Start. Each frame it adds to a timer, and once the
 * timer reaches the zero delay with a sequence assigned, it plays the sequence. After the sequence
 * stops, it loads MissionScreen and disables itself.
 */
using UnityEngine;

public class AutoPlaySequenceBasic : MonoBehaviour 
{
	
	public USSequencer sequence;
	
	private float delay = 0;
	
	private float currentTime = 0f;
	
	private bool hasPlayed = false;


    public GameObject[] m_CutsceneObjects;
	
	// Use this for initialization
	void Start ()
	{
        ActivateCutsceneObjects();
		if(!sequence)
			return;
	}
    public void ActivateCutsceneObjects()
    {
        for (int i = 0; i < m_CutsceneObjects.Length; ++i)
        {
            m_CutsceneObjects[i].gameObject.SetActive(true);
        }
    }
	// Update is called once per frame
	void Update () 
	{
		if (hasPlayed && sequence.IsPlaying)
			return;

		if(hasPlayed)
		{
			LoadManager.Instance.LoadScene("MissionScreen", true);
			enabled = false;
			return;
		}
		
		currentTime += Time.deltaTime;
		if(currentTime >= delay && sequence)
		{
            ActivateCutsceneObjects();
			sequence.Play();
			hasPlayed = true;
		}
	}
}
