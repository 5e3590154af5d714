/*
 * Drives the on-screen tutorial comm-link panel and its pointer arrows. Start records the panel's
 * authored local position, parks it at the origin and hides the three offset markers.
 * AnimateCommLink then places the panel at the recorded x and z with the target's y and tweens it
 * to the target over one second. Update pulses the alpha of the pointer sprite and two arrows
 * while blinking is on. A click asks the TutorialManager on the object tagged "Tutorial" for the
 * next page, and OnDestroy finishes and kills every running tween.
 */
using UnityEngine;
using Holoville.HOTween;

public class TutorialCommLink : MonoBehaviour 
{
	public GameObject CommLink;
	public Transform CommlinkTrans;
	public UILabel m_text;
	public GameObject CommLinkBG;
	public UILabel m_buttontext;
	public UIButton m_button;
	public UISprite m_arrow;
	public UISprite m_arrow2;
	public UISprite m_arrow3;
	public UISprite m_arrow4;
	public UISprite m_arrow5;
	public UIFollowTarget m_Pointer;
	public UISprite m_BlackHoleArrow;
	public UISprite m_GrenadeArrow;
	public UISprite m_AGArrow;
	public float waitTime = 7f;
	private bool fadeIn = true;
	/// <summary>
	/// Authored panel position, captured in Start before the panel is moved to the origin.
	/// </summary>
	private Vector3 startPos;
	private bool blinkArrow;
	private float m_fAlpha = 1.0f;
	private float m_fAlpha2 = 1.0f;
	private float m_fMod2 = -1.5f;
	private float m_fStart2 = 1.5f;
	private float m_fStart = 3.0f;
	private float m_fMod = -1.5f;
	private UIWidget[] Arrows;

	private Sequence animSeq;

	public GameObject _blackHoleOffset;
	public GameObject _GrenadeOffset;
	public GameObject _ShotgunOffset;

	void Start()
	{
		startPos = CommLink.transform.localPosition;
		CommlinkTrans = CommLink.transform;
		CommlinkTrans.transform.localPosition = Vector3.zero;
		Arrows = m_arrow.GetComponentsInChildren<UIWidget>();

		// A negative step makes the first blink fade the arrows out from full opacity.
		m_fMod = -m_fStart;

		if(GameManager.OniPhone5())
		{
			_blackHoleOffset.transform.localPosition = new Vector3(170f, 0f, 0f);
		}
		// This check runs second, so if both device checks were true the iPhone 4 offset would
		// win.
		if(GameManager.OniPhone4())
		{
			_blackHoleOffset.transform.localPosition = new Vector3(60f,0f,0f);
		}

		_blackHoleOffset.SetActive(false);
		_GrenadeOffset.SetActive(false);
		_ShotgunOffset.SetActive(false);

	}

	public void HandleClick(string name)
	{
		GameObject.FindGameObjectWithTag("Tutorial").GetComponent<TutorialManager>().NextPage();
	}

	public void BlinkArrow(bool bEnabled)
	{
		blinkArrow = bEnabled;
		// Stopping the blink restores full opacity. Update then applies it only to the pointer, so
		// the two arrows keep their last alpha.
		if (!bEnabled)
		{
			m_fAlpha = 1.0f;
		}
	}

	public void AnimateCommLink(Vector3 endPos)
	{
		if (Application.loadedLevelName == "MissionScreen") // ONI-1456, fix position offset when going into tutorial mission
		{
			endPos.z = -472.3898f; 
		}
		if (CommLink.activeSelf)
		{
			// The tween begins at the recorded x and z but already at the target height.
			Vector3 v = startPos;
			v.y = endPos.y;
			CommLink.transform.localPosition = v;
			
			animSeq = new Sequence(new SequenceParms().OnComplete(FadeOut));
			animSeq.Append(HOTween.To(CommlinkTrans, 1.0f, "localPosition", endPos));
			animSeq.Play();
			
			FadeIn ();
		}
	}
	
	void OnDestroy()
	{
		if(animSeq != null)
		{
			animSeq.Complete();
			animSeq.Kill();
		}
		
		HOTween.Kill();
		
		animSeq = null;
	}
	
	void Update()
	{
		if(blinkArrow )
		{
			// With Unity's default fixed step of 0.02, each Update moves alpha by 0.06, so a fade
			// from 1 to 0.01 takes about 17 frames.
			m_fAlpha += m_fMod * Time.fixedDeltaTime;
			
			// Clamping at the bounds and flipping the sign makes alpha bounce between 0.01 and 1.
			if(m_fAlpha < 0.01f )
			{
				m_fMod = m_fStart;
				m_fAlpha = 0.01f;
			}
			
			if(m_fAlpha > 1.0f )
			{
				m_fMod = -m_fStart;
				m_fAlpha = 1.0f;
			}

			if(m_Pointer.gameObject.activeSelf)
			{
				// A sprite on the pointer itself is preferred; otherwise the first sprite in its
				// children is used.
				if(m_Pointer.GetComponent<UISprite>() != null)
				{
					m_Pointer.GetComponent<UISprite>().alpha = m_fAlpha;
				}
				else if(m_Pointer.GetComponentInChildren<UISprite>() != null)
				{
					m_Pointer.GetComponentInChildren<UISprite>().alpha = m_fAlpha;
				}
			}


				
			m_arrow.alpha = m_fAlpha;
			m_arrow2.alpha = m_fAlpha;
			
		}
		else
		{
			if(m_Pointer.gameObject.activeSelf)
			{
				if(m_Pointer.GetComponent<UISprite>() != null)
				{
					m_Pointer.GetComponent<UISprite>().alpha = m_fAlpha;
				}
				else
				{
					m_Pointer.GetComponentInChildren<UISprite>().alpha = m_fAlpha;
				}
			}
		}
	}	 
	
	void FadeIn()
	{
	}

	void FadeOut()
	{	
	}
}
