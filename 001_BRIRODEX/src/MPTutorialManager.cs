/*
 * Runs a one-time multiplayer tutorial as a fixed, ordered list of steps and moves an index
 * through them, driving a comm-link panel, a 2D arrow and a 3D pointer to match the current step.
 * Start quits at once if the tutorial already ran. Otherwise it builds the steps, keeps this
 * object across scene loads and starts GetCommLink, which grants starting currency once, creates
 * the UI and lets WaittoSetup show step 0. NextPage advances the index. It is called here on a tap
 * for TapScreen steps and after five seconds for WaitForFiveSeconds steps; other actions advance
 * only when something outside this class calls NextPage. Passing the last step runs StopTutorial,
 * which saves completion, reports a three-day shield and destroys the object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MPTutorialManager : MonoBehaviour {
	
	/// <summary>
	/// Ordered steps indexed by m_nIndex. SetupTutorialUI checks positions 1 and 14 by number, so
	/// inserting or removing a step shifts that behaviour.
	/// </summary>
	public List<MPTutorialStep> m_Steps;
	public GameObject m_CommLink;
	/// <summary>
	/// Found under m_CommLink in GetCommLink. SetupTutorialUI and its helpers use it without null
	/// checks, so it must be set before they run.
	/// </summary>
	private TutorialCommLink commLink;
	/// <summary>
	/// Static, so it is shared by every instance in the session. This class only sets it to true,
	/// so a manager created after the first one destroys itself in Start.
	/// </summary>
	public static bool hasStarted = false;
	/// <summary>
	/// Equals m_Steps.Count once the last step is passed; GetCurrentStep then returns null.
	/// </summary>
	public int m_nIndex;
	/// <summary>
	/// Set on press, so a release counts as a tap only if the press was also seen while the
	/// tutorial was running.
	/// </summary>
	public bool isInput;
	public AnimationClip m_SecondAbility;
	public bool tutorialStarted;
	public Vector3 savedPos;
	private GameObject m_UserNameInput;
	/// <summary>
	/// Local position of the store anchor, saved at step 1 and reused to place the arrow at step
	/// 14.
	/// </summary>
	public Vector3 m_StorePos;
	public Vector3 m_RaidPos;
	
	// Use this for initialization
	void Start () 
	{
		// A missing key reads as 0, so a fresh install continues. Returning here skips building
		// the steps and starting any coroutine.
		if(hasStarted || PlayerPrefs.GetInt("MPtutorialComplete") == 1)
		{
			Destroy(gameObject);
			return;
		}
		// StopTutorial resets this flag.
		MPEController.isTutorial = true;
		m_Steps = new List<MPTutorialStep>();
		// Step 0. The list holds 24 steps in all, indices 0 to 23.
		m_Steps.Add(new MPTutorialStep("Welcome to your new Time Base soldier!", MPTutorialStep.TutorialAction.TapScreen, true));
    	//Open Store Step
		m_Steps.Add(new MPTutorialStep("The Multiverse is threatening! Let's add some defenses. Buy a Sniper Tower to defend your Time Machine!", MPTutorialStep.TutorialAction.OpenStore, new Vector3(340.4931f, -339.6968f, 0), MPTutorialStep.ArrowDirection.East, true));
		// Count-1 addresses the step just added. These settings make SetupTutorialUI move the
		// arrow object onto the named corner object, then offset it by m_ArrowPos.
		m_Steps[m_Steps.Count-1].GameObjectToAttachName = "Bottom_Right";
		m_Steps[m_Steps.Count-1].GameObjectAttachName = "TutorialArrow";
		m_Steps[m_Steps.Count-1].pivot = UIWidget.Pivot.TopRight;
		m_Steps[m_Steps.Count-1].m_ArrowPos = new Vector3(-143.42f, 41.22f , 0);
		m_Steps[m_Steps.Count-1].isGoingToAttach = true;
    	//buy sniper
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.BuySniperTower, new Vector3(-18.42061f, -57.21378f, 0), MPTutorialStep.ArrowDirection.North,false));
    	//place sniper
		m_Steps.Add(new MPTutorialStep("Place the Sniper Tower near the Time Machine. We have to defend it!", MPTutorialStep.TutorialAction.PlaceSniperTower, new Vector3(-264.9389f, -312.3201f, 0), MPTutorialStep.ArrowDirection.East, true));
    	//speed up sniper
		m_Steps.Add(new MPTutorialStep("Time is not on our side. Spend some Time Gems to  phase this building in pronto!", MPTutorialStep.TutorialAction.FinishSniperTower, new Vector3(76.8f, -312.7f, 0), MPTutorialStep.ArrowDirection.East, true));
    	//open raid
		m_Steps.Add(new MPTutorialStep("The best defense is a good offense! Let's initiate your first TIME RAID!", MPTutorialStep.TutorialAction.OpenRaid, new Vector3(-354.24f, -322.27f, 0), MPTutorialStep.ArrowDirection.West, true));
		// Step 5 keeps whatever default pivot MPTutorialStep gives it.
		m_Steps[m_Steps.Count-1].GameObjectToAttachName = "Bottom_Left";
		m_Steps[m_Steps.Count-1].GameObjectAttachName = "TutorialArrow";
		m_Steps[m_Steps.Count-1].m_ArrowPos = new Vector3(143.42f, 61.22f , 0);
		m_Steps[m_Steps.Count-1].isGoingToAttach = true;
		//confirm raid
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.ConfirmRaid, new Vector3(9.2f, -198.55f, 0), MPTutorialStep.ArrowDirection.North, false));
		//load squad select
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.LoadSquadSelect, false));
		// Index 8. TapScreen steps advance when Update sees a tap.
		m_Steps.Add(new MPTutorialStep("If you played Story Mode first, you know the drill here", MPTutorialStep.TutorialAction.TapScreen, true));
		//load raid
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.LoadRaid, false));
		// Index 10. WaitForFiveSeconds steps advance themselves through WaitForNextStep.
		m_Steps.Add(new MPTutorialStep("This is your time to shine. Take out the enemy defenses and strongholds!", MPTutorialStep.TutorialAction.WaitForFiveSeconds, true));
		//load results
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.LoadResults, false));
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.RaidResult, new Vector3(40.01628f, -307.9376f, 0), MPTutorialStep.ArrowDirection.North, false));
		//load inBase
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.LoadEditMode, false));
		//Harvester
		m_Steps.Add(new MPTutorialStep("You can collect Dark Matter with a Harvester. Lets get you one.", MPTutorialStep.TutorialAction.OpenStore2, new Vector3(340.4931f, -339.6968f, 0), MPTutorialStep.ArrowDirection.East, true));
		// Step 14 has the same settings as step 1, but SetupTutorialUI places its arrow from the
		// saved m_StorePos instead of looking up Bottom_Right.
		m_Steps[m_Steps.Count-1].GameObjectToAttachName = "Bottom_Right";
		m_Steps[m_Steps.Count-1].GameObjectAttachName = "TutorialArrow";
		m_Steps[m_Steps.Count-1].pivot = UIWidget.Pivot.TopRight;
		m_Steps[m_Steps.Count-1].m_ArrowPos = new Vector3(-143.42f, 41.22f , 0);
		m_Steps[m_Steps.Count-1].isGoingToAttach = true;
		//buy
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.BuyHarvester, new Vector3(-324.1404f, -57.21378f, 0),MPTutorialStep.ArrowDirection.North,false));
		//place Harvester
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.PlaceSniperTower, new Vector3(-264.9389f, -312.3201f, 0), MPTutorialStep.ArrowDirection.East, false));
		//speed up Harvester
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.FinishSniperTower, new Vector3(76.8f, -312.7f, 0), MPTutorialStep.ArrowDirection.East, false));
		//name input
		m_Steps.Add(new MPTutorialStep("Time to make a name for yourself! Pick a user name.", MPTutorialStep.TutorialAction.InputUserName, true));
		//select TM
		m_Steps.Add(new MPTutorialStep("Your Time Machine is your most important object. Lets upgrade it", MPTutorialStep.TutorialAction.SelectTM, new Vector3(-18.42061f, -57.21378f, 0), MPTutorialStep.ArrowDirection.North, false));
		//upgrade TM
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.UpgradeTM, new Vector3(-81.57961f, -307.9376f, 0), MPTutorialStep.ArrowDirection.East, false));
		//Confirm TM
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.ConfirmUpgradeTM, new Vector3(36.26163f, -231.0631f, 0), MPTutorialStep.ArrowDirection.North, false));
		// Index 22 reuses the FinishSniperTower action for finishing the Time Machine upgrade.
		m_Steps.Add(new MPTutorialStep(MPTutorialStep.TutorialAction.FinishSniperTower, new Vector3(78.84583f, -312.7f, 0), MPTutorialStep.ArrowDirection.East, false));
		//end
		m_Steps.Add(new MPTutorialStep("There is no going back - except in time! This Universe is counting on you!", MPTutorialStep.TutorialAction.WaitForFiveSeconds, true));
		// Keeps the manager, and with it m_nIndex, alive through the squad select, raid and
		// results steps.
		DontDestroyOnLoad(gameObject);
		StartCoroutine(GetCommLink());
	}
	
	/// <summary>
	/// Runs on every destruction, including the early Destroy in Start.
	/// </summary>
	private void OnDestroy()
	{
		Cleanuptutorial();
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// Returns null before the list exists and after the last step. Update checks for null before
	/// reading the action.
	/// </summary>
	public MPTutorialStep GetCurrentStep()
	{
		if (m_Steps == null)
			return null;
		if (m_nIndex >= m_Steps.Count)
			return null;
		return m_Steps[m_nIndex];
	}
	
	IEnumerator GetCommLink()
	{
		// Waits one frame before touching ItemManager and the HUD.
		yield return null;
		
		// The reward flag is saved right after this check, so the 1500 gold, 500 dark matter and
		// 10 gems are granted once per saved prefs, even if the tutorial restarts.
		if(PlayerPrefs.GetInt("hasAwardedTutorial") == 0) {
			ItemManager.Instance.AddGold(1500);
			ItemManager.Instance.AddDarkMatter(500);
			ItemManager.Instance.AddTimeGems(10);
		}
		PlayerPrefs.SetInt("hasAwardedTutorial", 1);
		PlayerPrefs.Save();
		// Uses an assigned m_CommLink if there is one; otherwise it loads the prefab and keeps it
		// across loads like the manager.
		if(m_CommLink == null)
		{
			m_CommLink = (GameObject)Instantiate(Resources.Load("Tutorial/MPTutorial UI"));
			m_CommLink.gameObject.name = "MPTutorialUI";
			DontDestroyOnLoad(m_CommLink);
		}
		// hasStarted is set here rather than in Start, so Update ignores taps until this point.
		// WaittoSetup's body runs 0.1 s later, after commLink is assigned below in this same
		// frame.
		if(!hasStarted)
		{
			hasStarted = true;
			StartCoroutine(WaittoSetup());   
		}
		
		commLink = m_CommLink.GetComponentInChildren<TutorialCommLink>();
		m_CommLink.SetActive(true);
		commLink.BlinkArrow(true); 
		
		// An object named MPEditorHUD must exist. Its currency display is refreshed to show the
		// grant.
		GameObject.Find("MPEditorHUD").BroadcastMessage("UpdateCurrency");
	}
	
	IEnumerator WaittoSetup()
	{
		yield return new WaitForSeconds(0.1f);
		m_CommLink.SetActive(true);
		m_nIndex = 0;
		SetupTutorialUI();
		commLink.BlinkArrow(true);
	}
	
	public void NextPage()
	{
		if(m_nIndex < m_Steps.Count && m_Steps[m_nIndex].GameObjectAttachName != string.Empty){
			Debug.Log("Looking for "+m_Steps[m_nIndex].GameObjectAttachName);
			GameObject go = GameObject.Find(m_Steps[m_nIndex].GameObjectAttachName);
			if(go != null && go.GetComponent<UISprite>() != null)
				go.GetComponent<UISprite>().pivot = UIWidget.Pivot.Center;
		}
		// Stops a FailToAttach retry that was started by name for the step being left.
		StopCoroutine("FailToAttach");
		m_nIndex += 1;
		
		// Past the last step nothing is shown; StopTutorial takes over.
		if(m_nIndex >= m_Steps.Count)
		{
			StartCoroutine(StopTutorial());
		}
		else
		{
			// Each event fires when a step with the matching action becomes current.
			// FinishSniperTower is at indices 4, 17 and 22, so the step 3 event is logged up to
			// three times. Actions without a branch log nothing.
			if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.OpenStore ) {
				FlurryBinding.logEvent("MP Step 1: Open Store", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 1 - Open Store");
			} else if(m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.BuySniperTower ) {
				FlurryBinding.logEvent("MP Step 2:  Bought Sniper Tower", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 2 - Bought Sniper Tower");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.FinishSniperTower ) {
				FlurryBinding.logEvent("MP Step 3: Finished Sniper Tower", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 3 - Finished Sniper Tower");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.OpenRaid ) {
				FlurryBinding.logEvent("MP Step 4: Tutorial Raid Started", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 4 - Tutorial Raid Started");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.LoadSquadSelect ) {
				FlurryBinding.logEvent("MP Step 5: Tutorial Squad Selected", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 5 - Tutorial Squad Selected");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.RaidResult ) {
				FlurryBinding.logEvent("MP Step 6: Tutorial Raid Finished", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 6 - Tutorial Raid Finished");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.BuyHarvester ) {
				FlurryBinding.logEvent("MP Step 7: Bought & Finished Harvester", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 7 - Bought & Finished Harvester");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.InputUserName ) {
				FlurryBinding.logEvent("MP Step 8: Username has been selected", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 8 - Username has been selected");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.SelectTM ) {
				FlurryBinding.logEvent("MP Step 9: Selected Time Machine", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 9 - Selected Time Machine");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.UpgradeTM ) {
				FlurryBinding.logEvent("MP Step 10: Upgraded Time Machine", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 10 - Upgraded Time Machine");
			} else if( m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.ConfirmUpgradeTM ) {
				FlurryBinding.logEvent("MP Step 11: Tutorial Finished", false);
				GA.API.Design.NewEvent("MP Tutorial: Step 11 - Tutorial Finished");
			}
			
			// Reparenting keeps world scale, so local scale is reset to 1. The anchors are pointed
			// at the HUD camera so the popup lays out against it.
			if( GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.InputUserName ) {
				m_UserNameInput = (GameObject)Instantiate(Resources.Load("HUD/NameInputPopup"));
				m_UserNameInput.gameObject.name = "MPTutorialInput";
				GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
				m_UserNameInput.transform.parent = hud.transform;
				m_UserNameInput.transform.localScale = new Vector3(1,1,1);
				var anchors = m_UserNameInput.GetComponentsInChildren<UIAnchor>();
				for(int i = 0; i < anchors.Length; i++)
				{
					anchors[i].uiCamera = hud.GetComponent<Camera>();	
				}
			}
			SetupTutorialUI();
		}
		
	}
	
	IEnumerator StopTutorial()
	{	
		// Hides the panel first. The completion flag is saved before the server calls, so a later
		// Start destroys itself.
		commLink.m_button.transform.parent.gameObject.SetActive(false);
		PlayerPrefs.SetInt("MPtutorialComplete", 1);
		PlayerPrefs.Save();
		// An object named ServerController must exist. The shield ends three days after the
		// current UTC time.
		ServerController temp = GameObject.Find("ServerController").GetComponent<ServerController>();
		
		DateTime endTime = DateTime.UtcNow.AddDays(3);
		temp.ReportShieldActive(true, endTime);
		
		MPEController.isTutorial = false;
		
		temp.SaveBuildingsAndWait(false, false);
		
		Cleanuptutorial();
		// Destroy follows 1.5 s later, and OnDestroy runs Cleanuptutorial a second time.
		yield return new WaitForSeconds(1.5f);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Clears the atlas reference on each UISprite under the comm link and under this object before
	/// unloading. UnloadUnusedAssets can then free atlases nothing else references.
	/// </summary>
	void Cleanuptutorial()
	{
		if(m_CommLink != null)
		{
			// Activated first because GetComponentsInChildren without includeInactive returns
			// nothing from an inactive hierarchy.
			m_CommLink.SetActive(true);
			UISprite[] sprites = m_CommLink.GetComponentsInChildren<UISprite>();
			for(int i = 0; i < sprites.Length; i++)
			{
				sprites[i].atlas = null;	
			}
		}
		Destroy(m_CommLink);
		
		UISprite[] toDestroy = gameObject.GetComponentsInChildren<UISprite>();
		if(toDestroy != null)
		{
			for(int i = 0; i < toDestroy.Length; i++)
			{
				toDestroy[i].atlas = null;	
			}
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	public void SetupTutorialUI()
	{
		// Ability arrows and offsets are hidden on every step before the step's own UI is applied.
		commLink.m_BlackHoleArrow.gameObject.SetActive(false);
		commLink.m_GrenadeArrow.gameObject.SetActive(false);	
		commLink._blackHoleOffset.SetActive(false);
		commLink._GrenadeOffset.SetActive(false);
		commLink._ShotgunOffset.SetActive(false);
		commLink.m_AGArrow.gameObject.SetActive(false);
		
		if (m_nIndex >= m_Steps.Count)
		{
			commLink.m_button.transform.parent.gameObject.SetActive(false);
			return;
		}
		
		
		if(m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.WaitForFiveSeconds )
		{
			// StopAllCoroutines stops every coroutine on this behaviour, including an earlier
			// WaitForNextStep, before a new five-second wait starts. At index 23 that wait ends in
			// NextPage reaching 24 and stopping the tutorial.
			StopAllCoroutines();
			StartCoroutine(WaitForNextStep());
		}
		
		// Index 19 points the 3D pointer at the MP_Base object and returns early. SetArrow and the
		// attach logic are skipped, so the panel and 2D arrow keep the state left by the previous
		// step.
		if(m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.SelectTM)
		{
			Set3DArrowTimeMachine();
			commLink.m_BlackHoleArrow.gameObject.SetActive(false);
			commLink.m_GrenadeArrow.gameObject.SetActive(false);	
			commLink._blackHoleOffset.SetActive(false);
			commLink._GrenadeOffset.SetActive(false);
			commLink._ShotgunOffset.SetActive(false);
			commLink.m_AGArrow.gameObject.SetActive(false);
			
			SetText();
			SetPosition();
			return;
		}
		else
			commLink.m_Pointer.transform.gameObject.SetActive(false);
		if(m_Steps[m_nIndex].usePanel)
		{
			commLink.m_button.transform.parent.gameObject.SetActive(true);
			SetText();
			SetPosition();
			SetArrow();
		}
		else
		{
			commLink.m_button.transform.parent.gameObject.SetActive(false);
			SetArrow();
		}
		// Runs after SetArrow, so for attached steps this placement overrides the arrow position
		// that SetArrow set.
		if(m_Steps[m_nIndex].isGoingToAttach)
		{	
			// Trace: at index 1 the arrow goes to Bottom_Right's world position and is then moved
			// by (-143.42, 41.22, 0) in local space, and Bottom_Right's local position is saved.
			// At index 14 the arrow's local position becomes m_StorePos plus the same offset.
			if(m_nIndex != 14)
			{
				GameObject attachTo = GameObject.Find(m_Steps[m_nIndex].GameObjectToAttachName);
				GameObject toAttach = GameObject.Find(m_Steps[m_nIndex].GameObjectAttachName);
				if(attachTo != null && toAttach != null)
				{
					if(toAttach.GetComponent<UISprite>() != null)
						toAttach.GetComponent<UISprite>().pivot = UIWidget.Pivot.Center;
					toAttach.transform.position = attachTo.transform.position;  
					toAttach.transform.localPosition += m_Steps[m_nIndex].m_ArrowPos;
					if(m_nIndex == 1)
						m_StorePos = attachTo.transform.localPosition;
				}
			}
			else
			{
				// The result of Find is not null-checked here, so the arrow object must exist at
				// step 14.
				GameObject other = GameObject.Find(m_Steps[m_nIndex].GameObjectAttachName);
				other.transform.position = new Vector3(0, 0, 0);
				Debug.Log("Saved store pos is:"+m_StorePos.ToString());
				other.transform.localPosition = m_StorePos;
				other.transform.localPosition += m_Steps[m_nIndex].m_ArrowPos;
			}
		}
	}
	
	/// <summary>
	/// Polls every 0.05 s until both objects exist, then places the arrow the same way as the
	/// normal attach but leaves its pivot alone. The names are re-read from m_nIndex on each poll,
	/// so an index change switches the objects it waits for.
	/// </summary>
	public IEnumerator FailToAttach()
	{
		GameObject toAttach = GameObject.Find(m_Steps[m_nIndex].GameObjectToAttachName);
		GameObject movingObj = GameObject.Find(m_Steps[m_nIndex].GameObjectAttachName);
		while(toAttach == null || movingObj == null)
		{
			yield return new WaitForSeconds(0.05f);
			toAttach = GameObject.Find(m_Steps[m_nIndex].GameObjectToAttachName);
			movingObj = GameObject.Find(m_Steps[m_nIndex].GameObjectAttachName); 
		}
		
		movingObj.transform.position = toAttach.transform.position;
		movingObj.transform.localPosition += m_Steps[m_nIndex].m_ArrowPos;
	}
	
	IEnumerator WaitForNextStep()
	{
		yield return new WaitForSeconds(5.0f);
		NextPage();
	}
	
	/// <summary>
	/// Rotation is reset to identity before rotating about Z. With North as the unrotated
	/// direction, West is 90, South 180 and East 270. Any other direction value keeps the previous
	/// rotation.
	/// </summary>
	public void SetArrow()
	{
		if(m_Steps[m_nIndex].m_Arrow)
		{	
			commLink.m_arrow.gameObject.SetActive(true);
  			commLink.m_arrow.transform.localPosition = m_Steps[m_nIndex].m_ArrowPos;
			switch(m_Steps[m_nIndex].m_ArrowDir)
			{
			case MPTutorialStep.ArrowDirection.South:
				commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;  
				commLink.m_arrow.gameObject.transform.Rotate(new Vector3(0,0,1), 180);
				break;
			case MPTutorialStep.ArrowDirection.North:
				commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;  
				commLink.m_arrow.gameObject.transform.Rotate(new Vector3(0,0,1), 0f);
				break;
			case MPTutorialStep.ArrowDirection.West:
				commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;  
				commLink.m_arrow.gameObject.transform.Rotate(new Vector3(0,0,1), 90);
				break;
			case MPTutorialStep.ArrowDirection.East:
				commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;  
				commLink.m_arrow.gameObject.transform.Rotate(new Vector3(0,0,1), 270);
				break;
			}
		}
		else
		{
			commLink.m_arrow.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Replaces the text with the taken-name message and re-animates the panel to the current
	/// step's position without advancing the index.
	/// </summary>
	public void SetNamePopupText()
	{
		commLink.m_text.text = "That user name is taken soldier! Try another one.";
		SetPosition();
	}
	
	public void SetText()
	{
		commLink.m_text.text = m_Steps[m_nIndex].m_PopupText;	
	}
	
	/// <summary>
	/// With no MP_Base-tagged object, the pointer keeps its earlier state.
	/// </summary>
	public void Set3DArrowTimeMachine()
	{
		GameObject tm = GameObject.FindGameObjectWithTag("MP_Base");
		if(tm != null)
		{
			commLink.m_Pointer.transform.gameObject.SetActive(true);
			commLink.m_Pointer.target = tm.transform;
		}
	}
	
	public void SetPosition()
	{
		commLink.AnimateCommLink(m_Steps[m_nIndex].m_PanelPos);
	}
	
	/// <summary>
	/// Sets the label only for TapScreen ("Next") and Ok ("Ok"); other actions keep the previous
	/// label.
	/// </summary>
	public void SetButton()
	{
		if(m_Steps[m_nIndex].m_bButton)
		{
			commLink.m_button.transform.gameObject.SetActive(true);
			if(m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.TapScreen)
				commLink.m_buttontext.text = "Next";
			else if(m_Steps[m_nIndex].m_Action == MPTutorialStep.TutorialAction.Ok)
				commLink.m_buttontext.text = "Ok";
		}
		else
		{
			commLink.m_button.transform.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// A tap is a press followed by a release anywhere on screen. Only TapScreen steps advance on
	/// it; on other steps the tap just clears isInput.
	/// </summary>
	public void Update()
	{
		if(hasStarted)
		{
			if(Input.GetMouseButtonDown(0))
				isInput = true;
			if(isInput && Input.GetMouseButtonUp(0))
			{
				if(GetCurrentStep() != null)
				{
					if(GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.TapScreen)
					{
						NextPage();
					}
				}
				isInput = false;
			}
		}
	}
	
	public void SetPanel()
	{
		if(m_Steps[m_nIndex].usePanel)
		{
			commLink.m_button.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			commLink.m_button.transform.parent.gameObject.SetActive(false);
		}
	}
}
