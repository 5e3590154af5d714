using UnityEngine;
using Holoville.HOTween;

public class SquadShopManager : MonoBehaviour {
	
	public GameObject charPanel;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void HandleClick(string name)
	{
		switch(name)
		{
		case "Next":
			Debug.Log("Tweening");
			gameObject.SetActive(false);
			// Activates the grandparent, so the panel's whole container becomes visible.
			charPanel.transform.parent.parent.gameObject.SetActive(true);
			// Slides the panel to its parent's origin over one second.
			HOTween.To(charPanel.transform, 1f, "localPosition", Vector3.zero);
			break;
		}
	}
}
