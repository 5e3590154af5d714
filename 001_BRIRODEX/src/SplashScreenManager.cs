/*
 * Unless isLoadingMission is set, it plays the intro movie and its sound after 0.2 seconds, polls
 * every 0.1 seconds until the sound stops, and then loads PlayScreen. When isLoadingMission is
 * set, nothing plays, and a PlayGame click loads MissionScreen through LoadManager.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenManager : MonoBehaviour {
	
    public AudioSource _movieSound;
    public MobileMovieTexture _movie;
    public bool isLoadingMission = false;

    public string sceneToLoad = "";

	void Start ()
    {
        if (! isLoadingMission)
        {
	        StartCoroutine(WaitandLoad ());
        }
	}

    void HandleClick(string name)
    {
        if(name == "PlayGame" && isLoadingMission)
        {
            GameManager.Instance.ToString();
            LoadManager.Instance.LoadScene("MissionScreen" , true);
        }
    }
	
	IEnumerator WaitandLoad()
	{
        yield return new WaitForSeconds(0.2f);
        _movieSound.Play();
        _movie.Play();
		while(_movieSound.isPlaying)
		{
			yield return new WaitForSeconds(0.1f);
		} 
		GameManager.Instance.ToString();
		Application.LoadLevel("PlayScreen");
	}
}
