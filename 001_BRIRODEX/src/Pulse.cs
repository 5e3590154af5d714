/*
 * Makes an object pulse: Start stores its starting scale and a 15×15×1 target, and Update tweens
 * linearly toward the other scale whenever the object sits at one of them.
 */
using UnityEngine;

public class Pulse : MonoBehaviour {
	private Vector3 originalScale;
	private Vector3 newScale;
	
	
	// Use this for initialization
	void Start () {
		originalScale = transform.localScale;
		newScale = new Vector3(15.0f,15.0f,1.0f);
	}
	
	// Update is called once per frame
	void Update () {
		if(transform.localScale == originalScale)
			iTween.ScaleTo(gameObject, iTween.Hash("scale", newScale, "speed", 20.0f, "delay", 0.0f, 
													  "easetype", iTween.EaseType.linear));
		
			
		else if(transform.localScale == newScale)
			iTween.ScaleTo(gameObject, iTween.Hash("scale", originalScale, "speed", 20.0f, "delay", 0.0f, 
													  "easetype", iTween.EaseType.linear));
		
	}
}
