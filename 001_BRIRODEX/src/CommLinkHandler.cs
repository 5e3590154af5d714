/*
 * Shows the comm-link message: a HOTween sequence slides the container to the local origin over
 * fadeTime and then holds for waitTime, while Update raises the alpha of the child widgets. When
 * the sequence completes it calls FadeOut, and Update then lowers alpha over one second, parks the
 * container at x -1100 and kills the sequence. UpdateCommLinkText changes the text and either
 * replays the running sequence or resets and starts a new one.
 */
using UnityEngine;
using Holoville.HOTween;

public class CommLinkHandler : MonoBehaviour {

	public Transform commContainer;
	public Transform waveContainer;
	public UILabel textLabel;
	
	public float waitTime = 7f;
	private float fadeTime = 1f;
	/// <summary>
	/// Shared by both fades and reset to zero by FadeIn and FadeOut; Update advances it only while
	/// a fade flag is set.
	/// </summary>
	private float timer;
	private float fadeAmount;
	private Vector3 startPos;
	private bool fadeIn;
	public bool fadeOut;
	
	private Sequence animSeq;
	
	public void AnimateCommLink()
	{
		// An empty label skips the whole animation.
		if(textLabel.text != string.Empty)
		{
			startPos = commContainer.transform.localPosition;
			animSeq = new Sequence(new SequenceParms().OnComplete(FadeOut));
			animSeq.Append(HOTween.To(commContainer,fadeTime,"localPosition",Vector3.zero));
			animSeq.AppendInterval(waitTime);
			animSeq.Play();
			FadeIn(fadeTime);
		}
	}
	
	public void ResetCommLink()
	{
		// Puts the container back off screen and restores full alpha on every active child widget.
		commContainer.transform.localPosition = new Vector3(-1100,0,0);
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		foreach(UIWidget wid in widgets)
		{
			wid.color = new Color(wid.color.r,wid.color.g,wid.color.b,1);
		}
	}
	
	public void AnimateWaveRewards()
	{
		startPos = commContainer.transform.localPosition;
		animSeq = new Sequence(new SequenceParms().OnComplete(FadeOut));
		animSeq.Append(HOTween.To(waveContainer,fadeTime,"localPosition",Vector3.zero));
		animSeq.AppendInterval(waitTime);
		animSeq.Play();
		FadeIn(fadeTime);
	}
	
	public void ResetWaveRewards()
	{
		FadeOut();
	}
	
	public void UpdateCommLinkText(string newText)
	{
		if(textLabel == null)
		{
			UILabel[] labels = transform.GetComponentsInChildren<UILabel>();
			foreach(UILabel label in labels)
			{
				if(label.transform.name == "TextLabel")
				{
					textLabel = label;	
				}
			}
		}
		
		textLabel.text = newText;
		// An x of exactly 0 means the slide-in has finished and the message is on screen.
		if(commContainer.transform.localPosition.x == 0)
		{
			//Animation is on screen
			animSeq.Restart();
		}
		else
		{
			ResetCommLink();
			AnimateCommLink();
		}
	}
	
	// Use this for initialization
	void Start () {
		if(textLabel == null)
		{
			UILabel[] labels = transform.GetComponentsInChildren<UILabel>();
			foreach(UILabel label in labels)
			{
				if(label.transform.name == "TextLabel")
				{
					textLabel = label;	
				}
			}
		}
		
		if(GameObject.Find("MissionController") != null)
		{
			GameObject missioncontroller = GameObject.Find("MissionController");
			if(!missioncontroller.GetComponent<MissionController>().m_bBattleMode 	
					&& textLabel.text == string.Empty)
			{
				textLabel.text = GameObject.Find("MissionController").GetComponent<MissionController>().commLinkText;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(fadeIn)
		{
			timer += Time.deltaTime;
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			foreach(UIWidget wid in widgets)
			{
				Color wColor = wid.color;
				// With fadeTime 1, fadeAmount is 1, so alpha equals elapsed seconds; with a fade
				// length of 2, fadeAmount is 0.5 and alpha reaches 1 after 2 seconds.
				wid.color = new Color(wColor.r,wColor.g,wColor.b,fadeAmount * timer);
			}
			
			if(fadeAmount * timer >= 1)
				fadeIn = false;
		}
		if(fadeOut)
		{
			timer += Time.deltaTime;
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
			foreach(UIWidget wid in widgets)
			{
				Color wColor = wid.color;
				wid.color = new Color(wColor.r,wColor.g,wColor.b,1 - fadeAmount * timer);
			}
			if(1 - fadeAmount * timer <= 0)
			{
				fadeOut = false;
				commContainer.transform.localPosition = new Vector3(-1100,0,0);
				animSeq.Kill();
			}
		}
	}
	
	void OnDestroy()
	{
		if(animSeq != null)
		{
			// Completing the sequence comes before killing it; HOTween.Kill() afterwards removes
			// every HOTween tween, not only this one.
			HOTween.Complete(animSeq);
			animSeq.Kill();
			animSeq = null;
		}
		
		HOTween.Kill();
	}
	
	void FadeIn(float fadeLength)
	{
		// A destroyed component compares equal to null in Unity, so a completion callback arriving
		// during or after OnDestroy does not start a fade.
		if(this != null)
		{
			timer = 0;
			fadeAmount = 1 / fadeLength;
			fadeIn = true;
		}
	}
	
	void FadeOut()
	{
		Debug.Log("Fade Out Called");
		if(this != null)
		{
			timer = 0;
			fadeAmount = 1;
			fadeOut = true;
		}
	}
}
