/*
 * Fills a bar from empty to full over duration seconds while showAnim is true. ShowBar only resets
 * the clock and progress, so the caller must also set showAnim.
 */
using UnityEngine;

public class UpgradeBarTimer : MonoBehaviour 
{
	[SerializeField]
	UIFilledSprite rebuildBar;

	public bool showAnim = false;

	private float tParam = 0f;
	private float startTime;
	
	public int duration = 5;
	
	// Use this for initialization
	void Start () 
	{
		rebuildBar.fillAmount = 0f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(showAnim == true)
		{
			rebuildBar.fillAmount = Mathf.Lerp(0f, 1f, tParam);
			if(tParam < 1f)
			{
				// Progress is worked out after the fill is set, so the bar lags a frame behind.
				// For example, with duration 5, 2.5 s after ShowBar gives 0.5.
				tParam = (Time.time - startTime) / duration;
			}
			else
			{
				showAnim = false;
			}
		}	
	}
	
	
	public void ShowBar()
	{
		startTime = Time.time;
		tParam = 0f;
	}
}
