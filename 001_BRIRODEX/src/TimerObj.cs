/*
 * Runs a countdown objective shown on a HUD label. Start spawns the label and a follow icon, and
 * each Update subtracts frame time from either the pre-countdown delay or the main time. While a
 * delay runs, enemies and towers are switched off through the combat manager, and SetStart ends
 * the delay and turns them back on. An end trigger sets endReached, which freezes the countdown
 * and lets CheckObjective report success while time remains. Running out of time marks the
 * objective failed, and Update then either ends the level or sends a multiplayer outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimerObj : Objective
{
    /// <summary>
    /// The on-screen objective icon follows this transform; Start hands it to UIFollowTarget.
    /// </summary>
    public Transform target;

    /// <summary>
    /// Set true by EndTimerTrigger.Pause. While it is true, the main countdown and its label
    /// refresh stop.
    /// </summary>
    public bool pause = false;
    /// <summary>
    /// Remaining seconds, decremented in place, which is why GetCurrentTime returns it directly.
    /// </summary>
    public float TimeSet = 1f;
    /// <summary>
    /// SpawnTimer overwrites this with the spawned instance.
    /// </summary>
    public GameObject timerPrefab;  // assigned in fabs

	/// <summary>
	/// Selects the multiplayer outcome path in Update and suppresses the failure popout in
	/// CheckObjective.
	/// </summary>
	public bool UseMultiplayerBehavior = false;
	public bool StartWithDelay = false;
	public float DelaySet = 30.0f;		// Delay before timer counts down				
	float timer = 0;   // countdown timer
    float timerTimer = 0;
    /// <summary>
    /// Either countdown advances only while this is true. Start sets it when StartWithDelay is on;
    /// otherwise it waits for SetStart.
    /// </summary>
    bool startTimer = false;
    /// <summary>
    /// Freezes the main countdown and is the success condition in CheckObjective.
    /// </summary>
    bool endReached = false;

    UILabel timerLabel;
    float fadeTimer = 0;    // animation time for flashing timer
    float killLevelTimer = 0;   // waits a bit before killing the level
    /// <summary>
    /// Guards the failure handling in Update so the level kill or the multiplayer messages happen
    /// once.
    /// </summary>
    bool killLevel = false;
    Camera UICamera;
    ObjectivePopoutManager objManager;
    GameObject cManager;

    // Use this for initialization
    void Start()
    {
        base.Start();
        UICamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
        objManager = GameObject.Find("ObjectivePopout").GetComponent<ObjectivePopoutManager>();

        // set up arrow follower model
        icons = new List<GameObject>();
        // don't show for MP
        if (Application.loadedLevelName != "MP Level 1" &&
            this.objType != Objective.ObjectiveType.None)
        {
            // Primary objectives load the primary icon prefab, and any other non-None type loads
            // the secondary one.
            GameObject icon;
            if (this.objType == Objective.ObjectiveType.Primary)
                icon = (GameObject)Instantiate(Resources.Load("HUD/PrimaryIcon"));
            else
                icon = (GameObject)Instantiate(Resources.Load("HUD/SecondaryIcon"));

            // The icon sits under the HUD camera and gets the main camera, the HUD camera and the
            // target, so it can place itself over the target.
            icon.transform.parent = UICamera.transform;
            icon.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
            icon.GetComponent<UIFollowTarget>().uiCamera = UICamera;
            icon.GetComponent<UIFollowTarget>().target = target;
            icons.Add(icon);
        }
		
        if (this.objType == Objective.ObjectiveType.Secondary)
        {
            isOptional = true;
        }

        // The label must exist before Update starts calling UpdateTimer.
        SpawnTimer();

        cManager = GameObject.Find("Combat Manager");
        // Hold back enemies and towers while the delay runs
        if (StartWithDelay)
        {
            // Setting startTimer now means the main countdown needs no separate SetStart once the
            // delay runs out.
            startTimer = true;
            if (cManager != null)
            {
                // These stay off until SetStart, or in multiplayer mode until the delay ends.
                cManager.GetComponent<CombatManager>().ToggleEnemies(false);
                cManager.GetComponent<CombatManager>().ToggleTowers(false);
            }
        }
    }

    // convenient setter to boot-up a level timer
    public void SetStart(bool state)
    {
        startTimer = state;

        // stop all delay persistence
        DelaySet = 0f;
        // With the delay cleared, Update takes the main countdown branch from the next frame.
        StartWithDelay = false;

        if (cManager != null)
        {
            // Stopping a running FlashTimer can leave the label mid-fade, so it is reset to white
            // by hand. timerLabel comes from SpawnTimer, so Start must have run first.
            StopAllCoroutines();
            timerLabel.color = Color.white;
            cManager.GetComponent<CombatManager>().ToggleEnemies(true);
            cManager.GetComponent<CombatManager>().ToggleTowers(true);
        }

        HideOpponentButton();
    }

    public void HideOpponentButton()
    {
        // Hide opponent button
        GameObject opponent = GameObject.Find("MPRaid");
        if (opponent != null)
        {
            // Only acts when an object named MPRaid exists in the scene.
            opponent.GetComponent<MPRaidHUDManager>().RaidStarted();
        }
    }
    
    /// <summary>
    /// Called by EndTimerTrigger when the end is reached.
    /// </summary>
    public void SetEndReached(bool state)
    {
        endReached = state;
    }

    public float GetCurrentTime()
    {
        return TimeSet;
    }

    private void SpawnTimer()
    {
        // The spawned instance replaces the prefab reference in the field.
        timerPrefab = (GameObject)Instantiate(timerPrefab, Vector3.zero, Quaternion.identity);
        timerPrefab.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        // Assigning a parent keeps world scale and leaves a compensating local scale, so the scale
        // is reset after parenting.
        timerPrefab.transform.localScale = Vector3.one;

        // Takes the first UILabel found among the spawned object's children.
        timerLabel = timerPrefab.GetComponentInChildren<UILabel>();
        UpdateTimer();
    }

    private void UpdateTimer()
    {
        int min, sec;
		
		if( StartWithDelay ) {
        	// The cast happens before the division, so fractions are dropped: a DelaySet of 95.7
        	// gives 95, which is 1 minute and 35 seconds.
        	min = (int)DelaySet / 60;
        	sec = (int)DelaySet % 60;
		} else {
        	min = (int)TimeSet / 60;
			sec = (int)TimeSet % 60;
		}
			
        // Pads single digits, so 5 seconds shows as 05 and the label reads 1:05.
        string secStr = sec.ToString("00");

        timerLabel.text = min + ":" + secStr;

        // wait till UICam is active to set it
        if (timerLabel.transform.parent.GetComponent<UIAnchor>().uiCamera == null)
            timerLabel.transform.parent.GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;

        // The flash starts when TimeSet is at most 30, or DelaySet is at most 30 during a delay. A
        // new flash starts only while fadeTimer is zero.
        if (TimeSet <= 30 || (DelaySet <= 30 && StartWithDelay))
        {
            // start pulse fade
            if (fadeTimer == 0)
                this.StartCoroutine(FlashTimer());

            // fadeTimer grows only on frames that refresh the label, and FlashTimer reads it to
            // drive the colour.
            fadeTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Samples fadeTimer every 0.1 s. From 0 to 1 the green and blue channels fall from 1 to 0,
    /// turning white to red; from 1 to 2 they rise again through fadeTimer - 1. For example, 0.5
    /// and 1.5 both give (1, 0.5, 0.5).
    /// </summary>
    private IEnumerator FlashTimer()
    {
        bool faded = false;

        while (!faded)
        {
            Color orgColor = Color.white;
            Color targColor = Color.red;

            float fadeMod = fadeTimer - 1;

            if (fadeTimer < 1)
                timerLabel.color = new Color(1, 1 - 1 * fadeTimer, 1 - 1 * fadeTimer, 1);
            else
                timerLabel.color = new Color(1, 1 * fadeMod, 1 * fadeMod, 1);

            yield return new WaitForSeconds(0.1f);

            // At 2 the cycle ends, and zeroing fadeTimer lets UpdateTimer start the next flash.
            if (fadeTimer >= 2)
            {
                fadeTimer = 0;
                timerLabel.color = Color.white;
                faded = true;
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        // In single-player mode the level is killed 2.5 seconds after failure, and killLevel keeps
        // KillThisLevel to one call.
        if (isFailed && !UseMultiplayerBehavior)
        {
            killLevelTimer += Time.deltaTime;

            if (killLevelTimer >= 2.5f)
            {
                if (!killLevel)
                {
                    GameObject.Find("Combat Manager").GetComponent<CombatManager>().KillThisLevel();
                }

                killLevel = true;
            }
        }
        else if (isFailed && UseMultiplayerBehavior && !killLevel)
        {
            // killLevel is set first so the multiplayer outcome runs on the first failed frame
            // only.
            killLevel = true;
            GameObject starCount = GameObject.Find("MultiplayerObj");

            if (starCount != null)
            {
                GameObject mpEnd = GameObject.Find("Evacuation");

                // A positive star count is a win and is passed to the evacuation object and to the
                // analytics events; zero is a loss.
                if (starCount.GetComponent<MultiplayerObj>().ReturnStarCount() > 0)
                {
                    if (mpEnd != null)
                    {
                        // SendMessage calls the named method on the evacuation object's
                        // components, passing the star count.
                        mpEnd.SendMessage("ActivateMPSuccess", starCount.GetComponent<MultiplayerObj>().ReturnStarCount());
                    }

                    GA.API.Design.NewEvent( "Win Count: " + starCount.GetComponent<MultiplayerObj>().ReturnStarCount().ToString() + " Stars");                    
                    // Flurry Win
                    FlurryBinding.logEvent( "Win Count: " + starCount.GetComponent<MultiplayerObj>().ReturnStarCount().ToString() + " Stars", false );
				}
                else
                {
                    if (mpEnd != null)
                        mpEnd.SendMessage("ActivateMPFail");

                    GA.API.Design.NewEvent( "Loss Count: 0 stars");                    
                    // Flurry Lose
                    FlurryBinding.logEvent( "Loss Count: 0 stars", false );
                }
            }
            else
            {
                // Without a MultiplayerObj, the evacuation object only gets the failure message.
                GameObject mpEnd = GameObject.Find("Evacuation");

                if (mpEnd != null)
                    mpEnd.SendMessage("ActivateMPFail");
            }
        }

        // Delay
		if( StartWithDelay ) {
	        // In multiplayer mode, enemies and towers are switched off every delay frame, and the
	        // delay is cut short through SetStart once the combat manager's targetArray is not
	        // empty.
	        if (UseMultiplayerBehavior && cManager != null) {
        		cManager.GetComponent<CombatManager>().ToggleEnemies(false);
                cManager.GetComponent<CombatManager>().ToggleTowers(false);
                // unlock from delay if attackers arrive early
                if ( cManager.GetComponent<CombatManager>().targetArray.Count != 0 ) {
					Debug.Log("Attackers!");
					SetStart(true);
					// SetStart has already cleared the delay, so the rest of this frame's
					// countdown is skipped.
					return;
				}
	        }
	        // From the next frame the main countdown runs. Only multiplayer mode turns enemies and
	        // towers back on here.
	        if (DelaySet <= 0) {
				StartWithDelay = false;
	            if (UseMultiplayerBehavior && cManager != null) {
	                cManager.GetComponent<CombatManager>().ToggleEnemies(true);
	                cManager.GetComponent<CombatManager>().ToggleTowers(true);
	            }
	        }
			// Delay != 0
		    if (DelaySet > 0 && startTimer && pause) {
		        // The delay counts down only while both startTimer and pause are true.
		        DelaySet -= Time.deltaTime;
	        }
	        
	        if (DelaySet > 0 && pause) {
	            UpdateTimer();
	        }
		}
		else {
	        // The main countdown stops once endReached or pause is set. The last frame can take
	        // TimeSet slightly below zero.
	        if (TimeSet > 0 && startTimer && !endReached && !pause) {
		        TimeSet -= Time.deltaTime;
	        }
	        
	        // Once TimeSet reaches zero the label is no longer refreshed and keeps its last text.
	        if (TimeSet > 0 && !pause) {
	            UpdateTimer();
	        }
		}
    }

    /// <summary>
    /// Success needs time left plus endReached: the first icon is destroyed and true is returned. A
    /// timeout marks failure once, removes the icon and, outside multiplayer mode, queues the
    /// failure popout. Update then handles the level end.
    /// </summary>
    public override bool CheckObjective()
    {
        if (TimeSet > 0 && endReached)
        {
            if (icons.Count > 0)
            {
                GameObject errase = icons[0];
                icons.Remove(errase);
                Destroy(errase);
                return true;
            }
        }
        else if (TimeSet <= 0 && !isFailed)
        {
            if (icons.Count > 0)
            {
                GameObject errase = icons[0];
                icons.Remove(errase);
                Destroy(errase);
            }
            
            // Setting isFailed keeps this branch to one run and starts Update's failure handling.
            isFailed = true;

            if (!UseMultiplayerBehavior)
            {
                // add to popoutqueue and display
                objManager.AddObjectiveToShow(this);
                objManager.DisplayMissionStatus();
            }
        }

        return false;
    }

    /// <summary>
    /// Maps keywords in objectiveName to a result phrase, and the first match wins. For example, a
    /// name containing both Towers and Tanks gives Towers Destroyed. Names with no match get
    /// Eliminated.
    /// </summary>
    private String GetEndString()
    {
        String endStr = string.Empty;
        Debug.Log(objectiveName);
        if (objectiveName.Contains("Harvesters"))
            endStr = "Dark Matter Harvesters Destroyed";
        else if (objectiveName.Contains("Towers"))
            endStr = "Towers Destroyed";
        else if (objectiveName.Contains("Aliens") || objectiveName.Contains("Invaders"))
            endStr = "Aliens Eliminated";
        else if (objectiveName.Contains("Robot Monkeys"))
            endStr = "Robot Monkeys Eliminated";
        else if (objectiveName.Contains("Tanks"))
            endStr = "Tanks Destroyed";
        else if (objectiveName.Contains("Shield"))
            endStr = "Shield Generators Destroyed";
        else if (objectiveName.Contains("Portals") || objectiveName.Contains("Armory"))
            endStr = "Portals Destroyed";
        else if (objectiveName.Contains("Slaves"))
            endStr = "Slaves Freed";
        else if (objectiveName.Contains("Devices"))
            endStr = "Devices Destroyed";
        else
            endStr = "Eliminated";

        return endStr;
    }
}
