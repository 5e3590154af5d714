using UnityEngine;

public class NoInternetManager : MonoBehaviour {
	
	[SerializeField] GameObject windowContainer;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void HandleClick(string buttonName)
	{
		if(buttonName == "Close")
		{
			// Closing the warning always returns to the mission screen.
			LoadManager.Instance.LoadScene("MissionScreen", true);
		}
	}
	
	public void DisplayNoConnectionWarning()
	{
		//bring up the window to let the player know he doesn't have connetion
		windowContainer.SetActive(true);
	}
}
