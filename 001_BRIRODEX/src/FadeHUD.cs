/*
 * Fades in the HUD camera's widgets, either after a fixed delay (FadeInHUD) or after a popup
 * (FadeInHUDWait). Both hide the cutscene UI root. While hudFading is set, Update advances timer,
 * and the coroutine copies timer into widget alpha every 0.1 seconds until it reaches 1. The popup
 * path then waits for "SBDPopup" to disappear, shows objectives and plays the intro comm link;
 * playedIntroLink limits that link to one play per component.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class FadeHUD : MonoBehaviour {
	GameObject hudCam;
	bool hudFading = false;
	float timer;
	bool playedIntroLink = false;
	// Use this for initialization
	void Awake () {
		hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
	}
	
	// Update is called once per frame
	void Update () {
		if(hudFading)
		{
			timer += Time.deltaTime;
		}
	}
	
	public void StartFadeInAfterPopup()
	{
		// Stopping all coroutines first keeps two fades from running at once on the shared timer
		// and flag.
		StopAllCoroutines();
		StartCoroutine(FadeInHUDWait());
	}
	
	public void StartFadeIn(int delay)
	{
		StopAllCoroutines();
		StartCoroutine(FadeInHUD(delay));
	}
	
	IEnumerator FadeInHUDWait()
	{
		if(GameObject.Find("UI Root (2D) - Cutscene UI") != null)
		{
			GameObject.Find("UI Root (2D) - Cutscene UI").SetActive(false);	
		}
		yield return new WaitForSeconds(2f);
		hudFading = true;
		timer = 0;
		bool faded = false;
		while(!faded)
		{
			UIWidget[] widgets = hudCam.GetComponentsInChildren<UIWidget>();
			foreach (UIWidget widget in widgets)
			{
				// Widgets tagged Persist or HealthBar keep their alpha, but the collider on every
				// widget's parent is re-enabled.
				if(widget.gameObject.tag != "Persist" && widget.gameObject.tag != "HealthBar")
				{
					Color widgColor = widget.color;
					widget.color = new Color(widgColor.r, widgColor.g, widgColor.b, timer);
				}
				if(widget.transform.parent.collider != null)
					widget.transform.parent.collider.enabled = true;
			}
			// Checked after the pass, so the last pass runs with timer at or past 1, leaving
			// widgets fully opaque.
			if(widgets.Length == 0 || timer >= 1f)
			{
				faded = true;
				hudFading = false;
			}
			yield return new WaitForSeconds(.1f);
		}
		
		GameObject temp = GameObject.Find("SBDPopup");
		
		// Polls every half second until no "SBDPopup" object is found.
		while(temp != null)
		{
			yield return new WaitForSeconds(.5f);
			temp = GameObject.Find("SBDPopup");
		}
		
		GameObject.Find("ObjManager").GetComponent<ObjectiveManager>().ShowObjectives();
		yield return new WaitForSeconds(2f);
		if(GameObject.Find("CommLink") != null && !playedIntroLink)
		{
			GameObject.Find("CommLink").GetComponent<CommLinkHandler>().AnimateCommLink();
			playedIntroLink = true;
		}
	}
	
	public IEnumerator FadeInHUD(int delay)
	{
		if(GameObject.Find("UI Root (2D) - Cutscene UI") != null)
		{
			GameObject.Find("UI Root (2D) - Cutscene UI").SetActive(false);	
		}
		
		yield return new WaitForSeconds((float)delay);
		
		// In this path the comm link starts before the HUD fade rather than after it.
		if(GameObject.Find("CommLink") != null && !playedIntroLink)
		{
			GameObject.Find("CommLink").GetComponent<CommLinkHandler>().AnimateCommLink();
			playedIntroLink = true;
		}
		hudFading = true;
		timer = 0;
		bool faded = false;
		while(!faded)
		{
			UIWidget[] widgets = hudCam.GetComponentsInChildren<UIWidget>();
			foreach (UIWidget widget in widgets)
			{
				if(widget.gameObject.tag != "Persist" && widget.gameObject.tag != "HealthBar")
				{
					Color widgColor = widget.color;
					widget.color = new Color(widgColor.r, widgColor.g, widgColor.b, timer);
				}
				if(widget.transform.parent.collider != null)
					widget.transform.parent.collider.enabled = true;
			}
			if(widgets.Length == 0 || timer >= 1f)
			{
				faded = true;
				hudFading = false;
			}
			yield return new WaitForSeconds(.1f);
		}
	}
}
