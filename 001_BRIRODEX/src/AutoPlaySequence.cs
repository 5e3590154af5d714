/*
 * Plays a cutscene sequence when a level opens and hands control back to the player when it
 * finishes. Awake turns off camera shake and follow and blanks the HUD camera's culling mask, then
 * Start freezes combat and terrain input, fades the HUD widgets and starts PlaySequence after the
 * delay. Update waits until the sequence has played and stopped, then restores the saved culling
 * mask, the camera components, combat and input, and calls EndCutsceneDelayed. WaitForFade then
 * swaps cutscene characters, fades the fullscreen sprite, shows popups and objectives for some
 * levels, and destroys the other sequencers and this object.
 */
using UnityEngine;
using System.Collections;

public class AutoPlaySequence : MonoBehaviour {
	
	public USSequencer sequence;
	
	public float delay = 1.0f;
	
	/// <summary>
	/// Set only after sequence.Play, so Update can tell a sequence that has not started yet from
	/// one that has finished.
	/// </summary>
	private bool hasPlayed = false;

	private AstarAI player = null;
	
	private float timer = 0;
	
	private bool sequenceDone = false;
	
	/// <summary>
	/// Latches the teardown in Update so the restore steps run once.
	/// </summary>
	private bool cutsceneEnded = false;
	
	private CameraFollow cam;
	
	private GameObject screenFade;
	
	//Added to disable all UI drawing so we don't see the UI for a multitude of reasons
	private GameObject hudCam;
	
	/// <summary>
	/// Holds the HUD camera's mask from Awake while it is set to zero, which renders no layers, so
	/// Update can restore it after the cutscene.
	/// </summary>
	private int cullingMask;
	private Camera UICamera;
	
	public bool m_UsesUI;

    public AudioSource m_CutsceneFX;

    /// <summary>
    /// When true, WaitForFade moves the main camera back to the position recorded in Start.
    /// </summary>
    public bool bResetCamera;

    /// <summary>
    /// Recorded in Start before the sequence check, so it is set even when no sequence is assigned.
    /// </summary>
    private Vector3 camPosition;

	public GameObject m_UI;

	void Awake()
	{
		// With no sequence, Awake, Start and Update all leave the cameras, HUD and input
		// untouched.
		if(!sequence)
			return;
        Camera.main.GetComponent<CameraShake>().enabled = false;
        Camera.main.GetComponent<CameraFollow>().enabled = false;
		// Needs an object tagged HUDCamera that has a Camera.
		UICamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
		cullingMask = UICamera.cullingMask;
		UICamera.cullingMask = 0;
	}
	
	// Use this for initialization
	void Start ()
	{
        camPosition = Camera.main.transform.position;

		if(!sequence)
			return;
			
		player = GameObject.FindGameObjectWithTag("Player").GetComponent<AstarAI>();
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
		// Enemies, players and terrain input stay off for the cutscene, and Update turns them back
		// on.
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().TogglePlayers(false);
		Camera.main.GetComponent<TerrainInput>().ToggleInput(false);

		hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
		UIWidget[] hudUI = hudCam.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget current in hudUI)
		{
			// Widgets tagged Persist or HealthBar stay visible. All others keep their RGB and
			// tween to alpha 0 over 0.1 seconds.
			if(current.gameObject.tag != "Persist" && current.gameObject.tag != "HealthBar")
			{
				Color hudColor = current.color;
				TweenColor.Begin(current.gameObject, 0.1f, new Color(hudColor.r, hudColor.g, hudColor.b, 0));
				// The collider on the widget's parent is turned off so faded controls don't take
				// input.
				if(current.transform.parent.collider != null)
				{	
					current.transform.parent.collider.enabled = false;
				}
			}
		}
		StartCoroutine(PlaySequence());
        // In Level 3-7 the cutscene sound starts one second after the sequence does, at delay + 1
        // seconds.
        if (Application.loadedLevelName == "Level 3-7")
        {
            StartCoroutine(PlayAudio());
        }
	}

    IEnumerator PlayAudio()
    {
        yield return new WaitForSeconds(delay+1.0f);
        m_CutsceneFX.Play();
    }

	IEnumerator PlaySequence()
	{
		yield return new WaitForSeconds(delay);
		
		// Guards against playing the sequence a second time.
		if(!hasPlayed)
		{
            //Added to allow some scripts to run alongside an autoPlaySequence and be saved
            if (GetComponent<CutsceneManager>() != null)
            {
                // Each CutsceneManager on this object runs StartCutscene in component order, and
                // its result is yielded. The sequence plays only after the last one.
                CutsceneManager[] components = GetComponents<CutsceneManager>();
                for(int i = 0; i < components.Length; ++i)
                {
					yield return components[i].StartCutscene();
                }
            }
            sequence.Play();
			hasPlayed = true;
		}
	}

	public void EndCutscene()
	{
	}
	
	IEnumerator EndCutsceneNow()
	{
        if (GetComponent<CutsceneManager>() != null)
        {
            CutsceneManager[] components = GetComponents<CutsceneManager>();
            for (int i = components.Length-1; i > -1; --i)
            {
                Debug.Log(i);
                components[i].SwapCutsceneCharacters();
                yield return new WaitForEndOfFrame();
            }
        }
	}
	
	void EndCutsceneDelayed()
	{
		// Runs as a coroutine, so Update returns at once while the fade and level steps go on over
		// later frames.
		StartCoroutine(WaitForFade());
	}
	
	IEnumerator WaitForFade()
	{
        if (GetComponent<CutsceneManager>() != null)
        {
            CutsceneManager[] components = GetComponents<CutsceneManager>();
            // Characters are swapped back in the reverse of the order used at start.
            for (int i = components.Length-1; i > -1; --i)
            {
                components[i].SwapCutsceneCharacters();
            }
        }
        if(bResetCamera)
        {
            Camera.main.GetComponent<CameraFollow>().enabled = false;
            // Puts the camera back at the position from Start and resets CameraFollow before it is
            // enabled again.
            Camera.main.transform.position = camPosition;
            Camera.main.GetComponent<CameraFollow>().Reset();
            Camera.main.GetComponent<CameraFollow>().enabled = true;
        }

		// Waits one frame before looking for the fullscreen sprite.
		yield return null;

		GameObject tempObj = GameObject.Find("Fullscreen");
		if(tempObj != null)
		{
			UIFilledSprite blackScreen = tempObj.GetComponent<UIFilledSprite>();
			// Alpha drops by 0.5 × fixedDeltaTime each rendered frame. With fixedDeltaTime 0.02, a
			// full alpha of 1 takes 1 / 0.01 = 100 frames. Once it reaches 0 or below, it is
			// clamped to 0 and the object is deactivated.
			while(blackScreen.alpha > 0)
			{
				blackScreen.alpha -= 0.5f * Time.fixedDeltaTime;
				yield return null;
			}
			blackScreen.alpha = 0;
			tempObj.SetActive(false);
		}
		
		if( m_UsesUI && m_UI != null)
		{
			m_UI.SetActive(false);
		}
        if (Application.loadedLevelName == "Level 1-1")
        {
            // Player hit the "Skip Tutorial" button
            GameObject tutorial = GameObject.Find("TutorialManager");
            // In Level 1-1, if the tutorial has not finished, 1000 dark matter is granted.
            if (tutorial != null && !tutorial.GetComponent<TutorialManager>().FinishedLevel())
            {
                ItemManager.Instance.AddDarkMatter(1000);
            }
        }

        if (Application.loadedLevelName == "Level 1-3")
        {
            int nOffer = 0;
            // OneTimeOffer makes this popup appear once. If Magnet is 1, the popup is created and
            // destroyed straight away, but the flag is still saved.
            nOffer = PlayerPrefs.GetInt("OneTimeOffer", 0);
            bool bDelete = false;
            if(PlayerPrefs.GetInt("Magnet") == 1)
            {
                bDelete = true;
            }
            Debug.Log(nOffer + " is also " + bDelete);



            if (nOffer == 0)
            {
                GameObject tempObj2 = (GameObject)Instantiate((GameObject)Resources.Load("BuyPopup"));
                tempObj2.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
                tempObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                PlayerPrefs.SetInt("OneTimeOffer", 1);
                PlayerPrefs.Save();
                if (bDelete)
                {
                    GameObject.Destroy(tempObj2);
                }
            }
        }

        if (Application.loadedLevelName == "Level 1-2")
        {
            int nOffer = 0;
            // ObjectivePopupDisplay shows this popup the first time only.
            nOffer = PlayerPrefs.GetInt("ObjectivePopupDisplay", 0);



            if (nOffer == 0)
            {
                GameObject tempObj2 = (GameObject)Instantiate((GameObject)Resources.Load("ObjectivePopup"));
                tempObj2.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
                tempObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                PlayerPrefs.SetInt("ObjectivePopupDisplay", 1);
                PlayerPrefs.Save();
            }
        }
        if (Application.loadedLevelName == "Level 1-4")
        {
            int nOffer = 0;
            nOffer = PlayerPrefs.GetInt("OfferedNoAds", 0);
            bool bDelete = false;
            if (PlayerPrefs.GetInt("BoughtNoAds") == 1)
            {
                bDelete = true;
            }
            Debug.Log(nOffer + " is also " + bDelete);



            // The remove-ads popup appears only when it has not been offered and has not been
            // bought. The flag is saved only when the popup appears.
            if (nOffer == 0 && bDelete == false)
            {
                GameObject tempObj2 = (GameObject)Instantiate((GameObject)Resources.Load("BuyRemoveAdsPopup"));
                tempObj2.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
                tempObj2.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                PlayerPrefs.SetInt("OfferedNoAds", 1);
                PlayerPrefs.Save();
            }
        }
        if (Application.loadedLevelName == "Level 1-5")
        {
            int nOffer = 0;
            WeaponItem temp = ItemManager.Instance.GetWeaponByName("Silent But Deadly");
            bool bDelete = false;
            // If the weapon is not found, no popup is made and OneTimeOffer1 stays unset. If it is
            // owned, or its itemID preference is 1, the popup is destroyed at once but still
            // counts as offered.
            if(temp != null)
            {
                if(temp.isOwned)
                {
                    bDelete = true;
                }
                if (PlayerPrefs.GetInt(temp.itemID) == 1)
                {
                    bDelete = true;
                }
                nOffer = PlayerPrefs.GetInt("OneTimeOffer1", 0);



                if (nOffer == 0)
                {
                    GameObject tempObj3 = (GameObject)Instantiate((GameObject)Resources.Load("SBDPopup"));
                    tempObj3.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
                    tempObj3.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    tempObj3.name = "SBDPopup";
                    PlayerPrefs.SetInt("OneTimeOffer1", 1);
                    PlayerPrefs.Save();
                    if (bDelete)
                    {
                        GameObject.Destroy(tempObj3);
                    }
                }
            }
            
        }
        // Objectives are chosen by level. Levels other than 1-5 and 1-6 call StartFadeIn(2) and
        // show objectives. Level 1-6 calls StartFadeIn(0). Level 1-5 triggers the UFO spotlight
        // and fades in after its popup.
        if(Application.loadedLevelName != "Level 1-5" && Application.loadedLevelName != "Level 1-6")
        {
            GameObject.FindGameObjectWithTag("HUDCamera").transform.FindChild("ObjectivePopout").GetComponent<FadeHUD>().StartFadeIn(2);
            GameObject.Find("ObjManager").GetComponent<ObjectiveManager>().ShowObjectives();
        }
        else if(Application.loadedLevelName == "Level 1-6")
        {
            GameObject.FindGameObjectWithTag("HUDCamera").transform.FindChild("ObjectivePopout").GetComponent<FadeHUD>().StartFadeIn(0);
        }
        else
        {
            if(Application.loadedLevelName == "Level 1-5")
            {
                // Expects the UFOTrigger on the first child of the first child of
                // UFOSpotlightPatrol.
                GameObject temp = GameObject.Find("UFOSpotlightPatrol").transform.GetChild(0).gameObject;
                temp.transform.GetChild(0).GetComponent<UFOTrigger>().TriggerNow(1.0f);
            }
            GameObject.FindGameObjectWithTag("HUDCamera").transform.FindChild("ObjectivePopout").GetComponent<FadeHUD>().StartFadeInAfterPopup();
        }
        if (Application.loadedLevelName == "Level 1-1")
        {
            if (GameManager.Instance.m_TutorialManager != null)
            {
                TutorialManager tutManager = GameManager.Instance.m_TutorialManager.GetComponent<TutorialManager>();
            }
            GameObject temp = GameObject.Find("TutorialManager");
            if(temp != null)
            {
                // The tutorial starts only after the fade and popups above.
                temp.GetComponent<TutorialManager>().StartTutorial();
            }
        }
		//Destroy all the other sequencers that usually start it off
		GameObject[] useqObjList = GameObject.FindGameObjectsWithTag("Sequencer");
		foreach(GameObject obj in useqObjList)
		{
			if(obj != this.gameObject)
			{
				Destroy(obj);
			}
		}
		// Destroying this object is the last step, so everything in this coroutine has already
		// run.
		yield return new WaitForEndOfFrame();
		Destroy(this.gameObject);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(cutsceneEnded)
		{
			return;
		}
		// Nothing happens while the sequence is still playing.
		if(hasPlayed && sequence != null && sequence.IsPlaying)
		{
			return;
		}
		// Reached once the sequence has played and stopped, or when no sequence is assigned. In
		// the second case the inner check fails and nothing is done.
		if(hasPlayed || sequence == null )
		{
			if(sequence != null)
			{
				sequence.Stop();
				sequence = null;
				
				UICamera.cullingMask = cullingMask;
				// Starts WaitForFade on this object, which stays alive until that coroutine
				// destroys it.
				EndCutsceneDelayed();
				Destroy(sequence);
				Camera.main.GetComponent<CameraShake>().enabled = true;
				Camera.main.GetComponent<CameraFollow>().enabled = true;
				Camera.main.GetComponent<CameraFollow>().Reset();
				GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
				GameObject.Find("Combat Manager").GetComponent<CombatManager>().TogglePlayers(true);
				Camera.main.GetComponent<TerrainInput>().ToggleInput(true);
				
				cutsceneEnded = true;
			}
		}
	}
}
