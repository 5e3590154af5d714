/*
 * Runs a step-by-step tutorial that persists across scenes. Unless PlayerPrefs already record
 * completion, Start builds an ordered list of TutorialStep entries, and m_nIndex points at the
 * active one. Steps advance through NextPage, which is called on taps in Update, by five-second
 * timers, by the Report and GoToLevelSelect jumps (these overwrite m_nIndex first) and by public
 * callers. Each advance redraws the comm-link panel, arrows and 3D pointer through
 * SetupTutorialUI, and in "Level 1-1" it also freezes or releases combat. The UI is a separate
 * TutorialCommLink object that GetCommLink creates at the end of Start's frame, and nearly every
 * method depends on it. Several methods compare m_nIndex with fixed numbers (3, 5, 10, 15, 19,
 * 23–25, 30, 31), so inserting or removing a step changes what they match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager  : MonoBehaviour
{

	/// <summary>
	/// Ordered tutorial script. Start replaces any list assigned in the Inspector, and positions in
	/// it are referenced by number elsewhere in this class; for example, index 5 is the black-hole
	/// UseAbility step and 31 is WaitForLevelSelect.
	/// </summary>
	public List<TutorialStep> m_Steps;
	/// <summary>
	/// Root of the tutorial UI. If it is left unassigned, GetCommLink instantiates it from
	/// Resources, and Cleanuptutorial destroys it together with this object.
	/// </summary>
	public GameObject m_CommLink;
	/// <summary>
	/// The TutorialCommLink found under m_CommLink. It is null until GetCommLink has run, and
	/// almost every UI method below dereferences it.
	/// </summary>
	TutorialCommLink commLink;

	/// <summary>
	/// Index of the active step in m_Steps. It is advanced by NextPage and set directly by the jump
	/// methods and WaittoSetup; a value of m_Steps.Count or more means the script has run out.
	/// </summary>
	public int m_nIndex = 0;

	/// <summary>
	/// Set on a press while the tutorial runs and cleared on release, so Update only advances on a
	/// release whose press it saw.
	/// </summary>
	public bool isInput = false;

	/// <summary>
	/// Becomes true on the first StartTutorial call. Update and the Report methods do nothing until
	/// then.
	/// </summary>
	public bool hasStarted = false;

	public AnimationClip m_SecondAbility;

	public bool tutorialStarted;
	void Start()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so only a session where NextPage has
		// already stored 1 takes this branch. Destroy is deferred to the end of the frame, so the
		// rest of Start still executes.
		if( PlayerPrefs.GetInt("tutorialStarted") == 1 )
		{
			Destroy( gameObject );
		}

		// OnDestroy records completion only once the index has moved off 0.
		m_nIndex = 0;
		// The step list is built only when completion has never been saved; otherwise the object
		// cleans itself up in the else branch.
		if( !PlayerPrefs.HasKey( "tutorialComplete" ) )
		{
			m_Steps = new List<TutorialStep>();

			// Index 0. Update advances from this TapScreen step on a tap.
			m_Steps.Add( new TutorialStep( "Welcome to the Revolution Soldier! To move, just TAP where you want to go.", 
			                              TutorialStep.TutorialAction.TapScreen, 
			                              new Vector3( 163.5105f, 145.998f ,0 ), 
			                              TutorialStep.ArrowDirection.North, true ) );

			m_Steps.Add( new TutorialStep( "Now to attack, TAP on the alien scum! ",
			                              TutorialStep.TutorialAction.KillEnemy, true ) );

			// Index 2 repeats KillEnemy without text. NextPage logs the same "Step 1" analytics
			// event on entering both index 1 and index 2.
			m_Steps.Add( new TutorialStep(TutorialStep.TutorialAction.KillEnemy, false));

			// Index 3. WaitForFiveSeconds steps (3, 10, 15, 19) advance themselves through
			// WaitForNextStep. ReportGrenadierAggro sets the index here and then advances
			// immediately to 4.
			m_Steps.Add( new TutorialStep( "Dark Matter and Gold! Pick them up before they disappear!",
			                              TutorialStep.TutorialAction.WaitForFiveSeconds, true ) );

		    m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.ThrowGrenade, false) );

			// Index 5. CheckBlackHole returns true only for indices below this one.
			m_Steps.Add( new TutorialStep( "TAP and HOLD the special power, then DRAG it over to that enemy! That's an order!", 
			                              TutorialStep.TutorialAction.UseAbility, 
			                              new Vector3( 473.3936f, 70.914f,0 ),
			                              TutorialStep.ArrowDirection.North, true ) );
			// SetupTutorialUI moves the object named by GameObjectAttachName onto the object named
			// by GameObjectToAttachName, then adds m_ArrowPos in local space. The m_ArrowPos
			// assigned here overrides any value from the constructor and is also read by SetArrow
			// for this step.
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Right";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "BlackHoleOffset";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(-57.7427f, 174.3705f,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;
		
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.PickupItems, false ) );

			// Index 7, the in-level store prompt. SetupTutorialUI freezes input, enemies and the
			// player for every OpenStore step.
			m_Steps.Add( new TutorialStep( "Intelligence indictates there may be trouble up ahead. You need some extra fire power!", TutorialStep.TutorialAction.OpenStore, new Vector3( -331.4793f,-322.94f ,0 ), TutorialStep.ArrowDirection.West, true ) );
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Anchor_BottomLeft";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(190.6915f, 67,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;


			// Indices 8 and 9 move the arrow onto the "Item_0" store entry and then onto the "Buy"
			// button.
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.AddGrenade, new Vector3( -320.98f,-52.28075f,0 ),TutorialStep.ArrowDirection.North, false) );
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Item_0";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(0, -175.56126f ,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.PurchaseGrenade, new Vector3( 522.4943f,-325.8307f,0 ),TutorialStep.ArrowDirection.West, false ) );
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Buy";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(70.6286f, 0,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;

			// Index 10. SetupTutorialUI does not switch terrain input and enemies back on at this
			// index or at 15.
			m_Steps.Add( new TutorialStep( "Here comes the Fusion Grenade you ordered. Don't forget to pick it up!", TutorialStep.TutorialAction.WaitForFiveSeconds, true ) );

			m_Steps.Add( new TutorialStep( "Head to the right and take out that bunker", TutorialStep.TutorialAction.TapScreen, new Vector3( 290.49f, 152.998f,0 ), 
			                              TutorialStep.ArrowDirection.North, true ) );

			// Index 12. Index 13 is the grenade-drag step, and index 14 waits for
			// ReportBunkerKilled.
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.BunkerSpotted, false) );
		
			m_Steps.Add( new TutorialStep( "TAP, HOLD and DRAG the Fusion Grenade over to the bunker. Blow em up!", TutorialStep.TutorialAction.UseAbility2, 
			                              new Vector3( 438.3062f,-322.6082f,0 ),TutorialStep.ArrowDirection.West, true ) );

			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.DestroyBunker, false) );

			// Index 15. isAstralGiant also returns true here because the next step is UseAbility3.
			m_Steps.Add( new TutorialStep( "Well you pissed 'em off now!!! Here, use this Astral Giant on him!! TAKE 'EM OUT!!", TutorialStep.TutorialAction.WaitForFiveSeconds, true ) );

			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.UseAbility3, false) );

			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.SpotTimeGem, false) );
			m_Steps.Add( new TutorialStep( "A Time Gem! These are very valuable. You can use these to buy more Dark Matter and Gold. Get it!", TutorialStep.TutorialAction.PickUpGem, true ) );

			// Index 19. ReportLevelDone sets the index here and advances straight to
			// LoadingPreMission at 20.
			m_Steps.Add( new TutorialStep( "Not bad for your first mission soldier, but you have a long road ahead so don't dilly dally. Get to the portal!", 
			                              TutorialStep.TutorialAction.WaitForFiveSeconds, true ) );
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.LoadingPreMission, false) );
			// Index 21, the first step after LoadingPreMission.
			m_Steps.Add( new TutorialStep( "Here's your next mission and objectives. There's no time to waste so hit the PLAY button!", TutorialStep.TutorialAction.HitPlay, 
			                              new Vector3( 183.1347f, -314.483f, -565.1563f), TutorialStep.ArrowDirection.East, 
			                              new Vector3( -65.25f, 59.47034f,0 ), true ) );
			
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "btn_Play";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(-211,0,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;

			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.LoadingSquad, false ) );
			

			// Index 23. Its attached arrow position is saved into savedPos and reused at 24, 25
			// and 30, and all four of these steps get a Top pivot.
			m_Steps.Add( new TutorialStep( "This is our Main Store. Here you can buy any resources you need to defeat the alien threat.", TutorialStep.TutorialAction.OpenStore, 
			                              new Vector3( 331.875f , -337.5f,0 ), TutorialStep.ArrowDirection.East, new Vector3( 0f,41.84534f,0 ), true ) );
		
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Offset";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = Vector3.zero;
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;


			m_Steps.Add( new TutorialStep( "Here is where you equip and upgrade your squad!", TutorialStep.TutorialAction.OpenAbility, 
			                              new Vector3( 527.625f, -337.5f,0 ), 
			                              TutorialStep.ArrowDirection.East, new Vector3( 0f,41.84534f,0 ), true ) );
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Anchor_BR";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(-162.2687f, 31.899f,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;
			m_Steps[m_Steps.Count -1 ].pivot = UIWidget.Pivot.Bottom;
			m_Steps.Add( new TutorialStep( "Here's where you can upgrade your Special Powers.", TutorialStep.TutorialAction.OpenPremission, 
			                              new Vector3( 320.25f, -337.5f,0 ),
			                              TutorialStep.ArrowDirection.East, new Vector3( 0f,41.84534f,0 ), true ) );
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Anchor_BR";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(-162.2687f, 31.899f,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;

			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.OpenWeapon, false ) );
			
			// Indices 27–29 are the shotgun steps. While any of them is current, NextPage ends the
			// tutorial early if either of two named weapons is already owned.
			m_Steps.Add( new TutorialStep( "You can buy the Shotgun now. Go ahead, you'll need the extra fire power.", TutorialStep.TutorialAction.BuyShotGun, 
			                              new Vector3( 289.375f, 75.75f,0), TutorialStep.ArrowDirection.North, new Vector3( 0f,41.84534f,0 ), true ) );

		     m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.PromptShotGun, 
		                              new Vector3( 53.25f , -262.125f,0), TutorialStep.ArrowDirection.North, false ) );

			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.EquipShotGun, false ) );

			
			// Index 30 repeats the OpenPremission arrow, placed at the position saved from step
			// 23.
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.OpenPremission, 
			                              new Vector3( 320.25f , -337.5f,0), TutorialStep.ArrowDirection.East, false ) );
			m_Steps[m_Steps.Count -1 ].GameObjectToAttachName = "Anchor_BR";
			m_Steps[m_Steps.Count -1 ].GameObjectAttachName = "TutorialArrow";
			m_Steps[m_Steps.Count -1 ].m_ArrowPos = new Vector3(-162.2687f, 31.899f,0);
			m_Steps[m_Steps.Count -1 ].isGoingToAttach = true;

			// Index 31. FinishedLevel is true from here on, and GoToLevelSelect jumps to this
			// index before advancing.
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.WaitForLevelSelect, false ) );

			// Index 32, the last step; WaitingForLevelSelect is true only here. Advancing past it
			// completes the tutorial.
			m_Steps.Add( new TutorialStep( TutorialStep.TutorialAction.SelectChapter, 
			                              new Vector3( -222.011f , -232.165f,0), TutorialStep.ArrowDirection.North, false ) );

			// The manager, and in GetCommLink its UI, persist across scene loads, so m_nIndex
			// survives the move from the level to the mission and menu steps.
			DontDestroyOnLoad( this.gameObject );
			// UI creation waits for the end of the frame, so commLink stays null until then.
			StartCoroutine(GetCommLink());
		}
		else
		{
			// Completion is already saved, so the tutorial objects are released and the assets
			// they held are unloaded.
			GameManager.Instance.CleanupTutorial();
			Cleanuptutorial();
			
			Resources.UnloadUnusedAssets();
		}

	}

	/// <summary>
	/// True only before the black-hole step: index 4 gives true, while index 5 or later gives
	/// false.
	/// </summary>
	public bool CheckBlackHole()
	{
		if( m_nIndex >= 5)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// True only at index 32 (SelectChapter) or beyond.
	/// </summary>
	public bool WaitingForLevelSelect()
	{
		if( m_nIndex > 31 )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Destroying the manager after at least one advance saves tutorialComplete, so Start in a
	/// later session skips the list and cleans up.
	/// </summary>
	void OnDestroy()
	{
		if( m_nIndex != 0 )
		{
			PlayerPrefs.SetInt("tutorialComplete", 1);
			PlayerPrefs.Save();

			Cleanuptutorial();
			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Requires m_nIndex &lt; m_Steps.Count; otherwise List indexing throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public TutorialStep GetCurrentStep()
	{
		return m_Steps[m_nIndex];
	}

	/// <summary>
	/// Runs at the end of the frame in which Start ran. The UI is created hidden and stays hidden
	/// until StartTutorial or WaittoSetup activates it.
	/// </summary>
	IEnumerator GetCommLink()
	{
		yield return new WaitForEndOfFrame();
		Debug.Log("Creating tutorial UI");
		if( m_CommLink == null )
		{
			// Loaded by Resources path. The cast assumes the asset is a GameObject prefab.
			m_CommLink = (GameObject)(Instantiate(Resources.Load("Tutorial/Tutorial UI")));
		}
				
		DontDestroyOnLoad(m_CommLink);
		
		// The component is looked up before the root is deactivated.
		commLink = m_CommLink.GetComponentInChildren<TutorialCommLink>();
		m_CommLink.SetActive(false);

		commLink.BlinkArrow(true);
	}



	/// <summary>
	/// Skips whatever remains up to the level-select steps: any index of 31 or less becomes 31, and
	/// NextPage advances to 32 (SelectChapter). Pending coroutines are stopped first, so a
	/// WaitForNextStep timer cannot fire a second advance.
	/// </summary>
	public void GoToLevelSelect()
	{
		if( m_nIndex <= 31 )
		{
			StopAllCoroutines();
			m_nIndex = 31;
			NextPage();
		}
	}

	public void ReportBunkerKilled()
	{
		// The bunker's fall brings the boss in; the end of its cutscene moves the tutorial on and
		// drops the Astral Giant.
		if( hasStarted && GetCurrentStep().m_Action == TutorialStep.TutorialAction.DestroyBunker )
		{
			Camera.main.GetComponent<GameplayCutsceneCamera>().PlayBossCutscene();
		}
	}

	/// <summary>
	/// Acts only before index 31. It stops timers, jumps to 19 and advances to 20
	/// (LoadingPreMission), skipping any remaining in-level steps. NextPage then runs its exit
	/// logic for step 19, not for the step that was actually current.
	/// </summary>
	public void ReportLevelDone()
	{
		if( hasStarted && !FinishedLevel() )
		{
			StopAllCoroutines();

			m_nIndex = 19;

			NextPage();
		}
	}

	/// <summary>
	/// Uses the same jump pattern, landing on index 4 (ThrowGrenade) from any index below 31,
	/// including moving back from later steps.
	/// </summary>
	public void ReportGrenadierAggro()
	{
		if( hasStarted && !FinishedLevel() )
		{
			StopAllCoroutines();
			
			m_nIndex = 3;
			
			NextPage();
		}
	}

	public void StartPremissionTutorial()
	{
	}

	public Vector3 savedPos;

	/// <summary>
	/// Delayed first setup for StartTutorial. After 0.1 s it shows the UI, forces the index back to
	/// 0 and draws step 0 completely.
	/// </summary>
	IEnumerator WaittoSetup()
	{	
		yield return new WaitForSeconds(0.1f);
		m_CommLink.SetActive(true);

		m_nIndex = 0;
		SetupTutorialUI();
		commLink.BlinkArrow(true);
	}

	/// <summary>
	/// True for the three shotgun steps (27–29).
	/// </summary>
	public bool BuyingShotGun()
	{
		if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.BuyShotGun )
		{
			return true;
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.EquipShotGun )
		{
			return true;
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.PromptShotGun )
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Each call shows the UI and redraws text and arrow for the current step immediately. Only the
	/// first call also schedules WaittoSetup, which fully redraws step 0 0.1 s later. Requires
	/// commLink from GetCommLink.
	/// </summary>
	public void StartTutorial()
	{
		if( !hasStarted )
		{
			hasStarted = true;

			StartCoroutine(WaittoSetup());
		}

		m_CommLink.SetActive(true);

		SetText();
		SetArrow();
		commLink.BlinkArrow(true);
		
	}



	/// <summary>
	/// Leaves the current step and enters the next. It exits early for owned shotguns, restores the
	/// old step's sprite pivot, records that the tutorial has begun, increments the index, logs
	/// analytics for the new step and redraws through SetupTutorialUI.
	/// </summary>
	public void NextPage()
	{
		Debug.Log("NEXT PAGE");

		if( BuyingShotGun() )
		{
			// Owning either weapon during the shotgun steps ends the tutorial 1.5 s later, and the
			// index is not advanced.
			WeaponItem item = ItemManager.Instance.GetWeaponByName("Silent But Deadly");
			WeaponItem item2 = ItemManager.Instance.GetWeaponByName("Dragon Fire");
			
			if( item2.isOwned || item.isOwned )
			{
				StartCoroutine(EndTutorialWithDelay());
				return;
			}
		}

		if( m_nIndex < m_Steps.Count )
		{
			// Before leaving, the previous step's moved sprite gets its pivot set back to Center,
			// which undoes the Top pivot applied for steps 23–25 and 30.
			if( m_Steps[m_nIndex].GameObjectAttachName != string.Empty )
			{
				Debug.Log("Looking for " + m_Steps[m_nIndex].GameObjectAttachName);
				GameObject toAttach = GameObject.Find(m_Steps[m_nIndex].GameObjectAttachName);
				
				if( toAttach != null && toAttach.GetComponent<UISprite>() != null )
				{
					toAttach.GetComponent<UISprite>().pivot = UIWidget.Pivot.Center;
				}
			}
		}

		StopCoroutine("FailToAttach");

		// Set once, on the first advance. From then on, Start in a new session destroys the
		// manager immediately.
		if( PlayerPrefs.GetInt("tutorialStarted") == 0)
		{
			PlayerPrefs.SetInt("tutorialStarted", 1);
			PlayerPrefs.Save();
		}

		m_nIndex ++;

		// Running past the last step lets SetupTutorialUI save completion and clean up.
		if( m_nIndex >= m_Steps.Count )
		{
			SetupTutorialUI();
			return;
		}

		// Each event is chosen by the action being entered and named after the step just finished;
		// for example, entering index 21 (HitPlay) reports "Step 11". Actions that occur more than
		// once, such as KillEnemy or OpenPremission, log the same event each time.
		if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.KillEnemy )
		{
			FlurryBinding.logEvent( "Step 1: Tap Screen Anywhere" );
			GA.API.Design.NewEvent("Tutorial: Step 1 - Tap Screen Anywhere");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.UseAbility  )
		{
			FlurryBinding.logEvent( "Step 2: Kill Enemies/Collect Reward" );
			GA.API.Design.NewEvent("Tutorial: Step 2 - Kill Enemies/Collect Reward");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.PickupItems  )
		{
			FlurryBinding.logEvent( "Step 3: Used Black Hole on Grenadier" );
			GA.API.Design.NewEvent("Tutorial: Step 3 - Used Black Hole on Grenadier");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.AddGrenade  )
		{
			FlurryBinding.logEvent( "Step 4: Opened Store" );
			GA.API.Design.NewEvent("Tutorial: Step 4 - Opened Store");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.PurchaseGrenade  )
		{
			FlurryBinding.logEvent( "Step 5: Tapped on Purchase Price of Grenade" );
			GA.API.Design.NewEvent("Tutorial: Step 5 - Tapped on Purchase Price of Grenade");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.TapScreen  )
		{
			FlurryBinding.logEvent( "Step 6: Purchased / Picked up Grenade" );
			GA.API.Design.NewEvent("Tutorial: Step 6 - Purchased / Picked up Grenade");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.BunkerSpotted  )
		{
			FlurryBinding.logEvent( "Step 7: Tap Screen Anywhere to Continue" );
			GA.API.Design.NewEvent("Tutorial: Step 7 - Tap Screen Anywhere to Continue");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.UseAbility3  )
		{
			FlurryBinding.logEvent( "Step 8: Destroyed Bunker" );
			GA.API.Design.NewEvent("Tutorial: Step 8 - Destroyed Bunker");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.PickUpGem )
		{
			FlurryBinding.logEvent( "Step 9: Used / Received Astral Giant"  ) ;
			GA.API.Design.NewEvent("Tutorial: Step 9 - Used / Received Astral Giant");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.LoadingPreMission  )
		{
			FlurryBinding.logEvent( "Step 10: Picked Up TimeGem" );
			GA.API.Design.NewEvent("Tutorial: Step 10 - Picked Up TimeGem");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.HitPlay )
		{
			FlurryBinding.logEvent( "Step 11: Tapped on Next in Mission Success" );
			GA.API.Design.NewEvent("Tutorial: Step 11 - Tapped on Next in Mission Success");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.LoadingSquad )
		{
			FlurryBinding.logEvent( "Step 12: Tapped on Play Button" );
			GA.API.Design.NewEvent("Tutorial: Step 12 - Tapped on Play Button");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.OpenAbility  )
		{
			FlurryBinding.logEvent( "Step 13: Loaded Main Store" );
			GA.API.Design.NewEvent("Tutorial: Step 13 - Loaded Main Store");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.OpenPremission  )
		{
			FlurryBinding.logEvent( "Step 14: Loaded Character Select" );
			GA.API.Design.NewEvent("Tutorial: Step 14 - Loaded Character Select");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.OpenWeapon  )
		{
			FlurryBinding.logEvent( "Step 15: Loaded Ability Select" );
			GA.API.Design.NewEvent("Tutorial: Step 15 - Loaded Ability Select");
		}		
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.PromptShotGun  )
		{
			FlurryBinding.logEvent( "Step 16: Tapped on ShotGun to Buy" );
			GA.API.Design.NewEvent("Tutorial: Step 16 - Tapped on ShotGun to Buy");
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.EquipShotGun  )
		{
			FlurryBinding.logEvent( "Step 17: Confirmed purchase of ShotGun" );
			GA.API.Design.NewEvent("Tutorial: Step 17 - Confirmed purchase of ShotGun");
			// Entering EquipShotGun also unlocks the tutorial achievement.
			AchievementManager.Instance.ReportTutorialUnlock();
		}
		else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.WaitForLevelSelect  )
		{
			FlurryBinding.logEvent( "Step 18: Equiped ShotGun / Proceeded to Next Level" );
			GA.API.Design.NewEvent("Tutorial: Step 18 - Equiped ShotGun / Proceeded to Next Level");
		}

		SetupTutorialUI();

	}

	/// <summary>
	/// Ends the tutorial 1.5 seconds after NextPage finds an owned weapon.
	/// </summary>
	IEnumerator EndTutorialWithDelay()
	{
		yield return new WaitForSeconds(1.5f);
		EndTutorial();
	}



	/// <summary>
	/// Immediate termination path: it hides the panel, saves completion, and destroys the UI and
	/// this manager. Requires commLink to be set.
	/// </summary>
	public void EndTutorial()
	{
		Debug.Log("Tutorial ended!");

		commLink.m_button.transform.parent.gameObject.SetActive(false);
		
		PlayerPrefs.SetInt("tutorialComplete", 1);
		PlayerPrefs.Save();

		GameManager.Instance.CleanupTutorial();
		Cleanuptutorial();


		Resources.UnloadUnusedAssets();


	}

	/// <summary>
	/// Shared teardown. The UI root is activated first because GetComponentsInChildren without
	/// includeInactive skips inactive objects. Clearing every sprite's atlas drops those references
	/// before Resources.UnloadUnusedAssets runs.
	/// </summary>
	private void Cleanuptutorial()
	{
		if( m_CommLink != null )
		{
			m_CommLink.SetActive(true);
			UISprite[] sprites1 = m_CommLink.GetComponentsInChildren<UISprite>();
			
			for( int i=0; i < sprites1.Length;i++)
			{
				sprites1[i].atlas = null;
			}
		}
		Destroy( m_CommLink );

		UISprite[] sprites = this.gameObject.GetComponentsInChildren<UISprite>();
		
		for( int i=0; i < sprites.Length;i++)
		{
			sprites[i].atlas = null;
		}

		// Unity defers both destroys until the end of the frame, so code after a Cleanuptutorial
		// call still runs.
		Destroy(this.gameObject);
		Destroy(this);



		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Redraws everything for m_Steps[m_nIndex]. In order, it releases combat in Level 1-1, hides
	/// all ability hints, finishes if past the end, applies the action-specific arrows and freezes,
	/// shows or hides the text panel, then attaches the step's sprite to its target.
	/// </summary>
	public void SetupTutorialUI()
	{
		// In the first level, every step starts by unpausing combat and the player. Input and
		// enemies are switched back on except for UseAbility3 and indices 10 and 15, which leave
		// them as they were.
		if( Application.loadedLevelName == "Level 1-1")
		{
			GameObject combat = GameObject.Find("Combat Manager");
			combat.GetComponent<CombatManager>().m_bPaused = false;
			combat.GetComponent<CombatManager>().SetPlayerStop(false);

			if( m_Steps[m_nIndex].m_Action != TutorialStep.TutorialAction.UseAbility3 && m_nIndex != 15 && m_nIndex !=10 )
			{
				Debug.Log(  m_Steps[m_nIndex].m_Action );
				Camera.main.GetComponent<TerrainInput>().ToggleInput(true);
				combat.GetComponent<CombatManager>().ToggleEnemies(true);
			}
		}

		// All ability hints are reset, so only the branch below for the current action turns one
		// back on.
		commLink.m_BlackHoleArrow.gameObject.SetActive(false);
		commLink.m_GrenadeArrow.gameObject.SetActive(false);
		
		
		commLink._blackHoleOffset.SetActive(false);
		commLink._GrenadeOffset.SetActive(false);
		commLink._ShotgunOffset.SetActive(false);
		commLink.m_AGArrow.gameObject.SetActive(false);
		
		if( m_nIndex >= m_Steps.Count )
		{	
			commLink.m_button.transform.parent.gameObject.SetActive(false);
			
			PlayerPrefs.SetInt("tutorialComplete", 1);
			PlayerPrefs.Save();
			
			GameManager.Instance.CleanupTutorial();
		
			Cleanuptutorial();
			return;

		}
		else
		{
			// WaitForFiveSeconds cancels all running coroutines, including any earlier timer or
			// FailToAttach poll, then starts a new five-second timer that calls NextPage.
			if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.WaitForFiveSeconds )
			{
				StopAllCoroutines();

				StartCoroutine( WaitForNextStep() );
			}
			else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.SelectChapter )
			{
				// SelectChapter uses arrow2 with the black-hole arrow's atlas, placed at
				// m_ArrowPos and rotated about Z by 0 degrees for North, 90 for West, 180 for
				// South and 270 for East.
				commLink.m_arrow.gameObject.SetActive( false );
				commLink.m_arrow2.gameObject.SetActive( true );

				commLink.m_arrow2.GetComponent<Animation>().Stop();
				commLink.m_arrow2.gameObject.transform.localPosition = m_Steps[ m_nIndex ].m_ArrowPos;


				commLink.m_arrow2.atlas = commLink.m_BlackHoleArrow.atlas;
				
				
				switch( m_Steps[ m_nIndex ].m_ArrowDir )
				{
				case TutorialStep.ArrowDirection.South:	
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow2.gameObject.transform.Rotate( new Vector3(0,0,1), 180 );
					break;
				case TutorialStep.ArrowDirection.North:
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					break;
				case TutorialStep.ArrowDirection.West:
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow2.gameObject.transform.Rotate( new Vector3(0,0,1), 90 );
					break;
				case TutorialStep.ArrowDirection.East:
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow2.gameObject.transform.Rotate( new Vector3(0,0,1), 270 );
					break;
				}
				commLink.BlinkArrow(true);
				// The panel is hidden and the method returns early, so the text, pointer and
				// attach code below do not run for this step.
				commLink.m_button.transform.parent.gameObject.SetActive(false);
				return;
			}
			else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.UseAbility )
			{
				// The black-hole drag step shows only arrow4, placed at m_ArrowPos in world space;
				// SetArrow may later set the same vector as its local position. In Level 1-1 it
				// also stops input, enemies and the player until a later step releases them.
				commLink.m_arrow.gameObject.SetActive( false );
				commLink.m_arrow2.gameObject.SetActive( false );
				commLink.m_arrow3.gameObject.SetActive( false );
				commLink.m_arrow5.gameObject.SetActive( false );

				commLink.m_arrow4.gameObject.SetActive( true );
				commLink.m_arrow4.gameObject.transform.position = m_Steps[ m_nIndex ].m_ArrowPos;

				commLink.m_arrow4.GetComponent<Animation>().Play();

				commLink.BlinkArrow( false );
				commLink.m_BlackHoleArrow.gameObject.SetActive(true);
				commLink._blackHoleOffset.SetActive(true);

				if( Application.loadedLevelName == "Level 1-1")
				{
					Camera.main.GetComponent<TerrainInput>().ToggleInput(false);

					GameObject combat = GameObject.Find("Combat Manager");
					combat.GetComponent<CombatManager>().ToggleEnemies(false);
					combat.GetComponent<CombatManager>().SetPlayerStop(true);
					combat.GetComponent<CombatManager>().m_bPaused = true;
				}

			}

			else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.UseAbility2 )
			{
				// In the grenade-drag step, arrow2 plays its animation beside the grenade hint,
				// and the Level 1-1 freeze matches the one for UseAbility.
				commLink.m_arrow.gameObject.SetActive( false );
				commLink.m_arrow2.gameObject.SetActive( true );
				commLink.m_arrow3.gameObject.SetActive( false );
				commLink.m_arrow4.gameObject.SetActive( false);
				commLink.m_arrow5.gameObject.SetActive( false );


				commLink.m_arrow2.GetComponent<Animation>().Play();
				
				commLink.BlinkArrow( false );
				commLink.m_GrenadeArrow.gameObject.SetActive(true);
				commLink._GrenadeOffset.SetActive(true);

				
				if( Application.loadedLevelName == "Level 1-1" && m_Steps[ m_nIndex ].m_Action !=    TutorialStep.TutorialAction.UseAbility3  )
				{
					Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
					
					GameObject combat = GameObject.Find("Combat Manager");
					combat.GetComponent<CombatManager>().ToggleEnemies(false);
					combat.GetComponent<CombatManager>().m_bPaused = true;
					combat.GetComponent<CombatManager>().SetPlayerStop(true);
				}
				
			}
			else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.UseAbility3 )
			{
				// In the Astral Giant step, only arrow5 and the AG hint are shown.
				commLink.m_arrow.gameObject.SetActive( false );
				commLink.m_arrow2.gameObject.SetActive( false );
				commLink.m_arrow3.gameObject.SetActive( false );
				commLink.m_arrow4.gameObject.SetActive( false );

				commLink.m_arrow5.gameObject.SetActive( true );
				commLink.m_arrow5.GetComponent<Animation>().Play();

				commLink.BlinkArrow( false );
				commLink.m_AGArrow.gameObject.SetActive(true);
			
				if( Application.loadedLevelName == "Level 1-1" && m_Steps[ m_nIndex ].m_Action !=    TutorialStep.TutorialAction.UseAbility3  )
				{
					Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
					
					GameObject combat = GameObject.Find("Combat Manager");
					combat.GetComponent<CombatManager>().ToggleEnemies(false);
					combat.GetComponent<CombatManager>().m_bPaused = true;
					combat.GetComponent<CombatManager>().SetPlayerStop(true);
				}
			}

			else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.EquipShotGun )
			{
				// The shotgun equip step highlights arrow3 and the shotgun offset.
				commLink.m_arrow.gameObject.SetActive( false );
				commLink.m_arrow2.gameObject.SetActive( false );
				commLink.m_arrow5.gameObject.SetActive( false );
				commLink.m_arrow3.gameObject.SetActive( true );
				commLink._ShotgunOffset.SetActive(true);
				commLink.m_arrow4.gameObject.SetActive( false);
				commLink.m_arrow3.GetComponent<Animation>().Play();
				commLink.BlinkArrow( false );
			}
			else
			{
				// Any other action stops the ability arrow animations, hides arrows 2 to 5 and
				// returns to the blinking main arrow.
				commLink.m_arrow2.GetComponent<Animation>().Stop();
				commLink.m_arrow3.GetComponent<Animation>().Stop();
				commLink._ShotgunOffset.SetActive(false);
				commLink.m_arrow5.gameObject.SetActive( false );
				commLink.m_arrow3.gameObject.SetActive( false );
				commLink.m_arrow2.gameObject.SetActive( false );
				commLink.m_arrow4.gameObject.SetActive( false);
				commLink.BlinkArrow( true );
			}

			// OpenStore freezes play in any scene. Unlike the Level 1-1 branches, the TerrainInput
			// and Combat Manager lookups here are null-checked.
			if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.OpenStore )
			{
				TerrainInput input = Camera.main.GetComponent<TerrainInput>();
				
				if( input != null )
				{
					input.ToggleInput(false);
				}
				
				GameObject combat = GameObject.Find("Combat Manager");
				if( combat != null )
				{
					combat.GetComponent<CombatManager>().ToggleEnemies(false);
					combat.GetComponent<CombatManager>().m_bPaused = true;
					combat.GetComponent<CombatManager>().SetPlayerStop(true);
				}
			}
			// Text steps show the panel and pick the 3D pointer target: the time gem for
			// PickUpGem, an enemy for KillEnemy, hidden otherwise. They then set text, panel
			// position and arrow. Panel-less steps do the same without text and position.
			if( m_Steps[ m_nIndex ].usePanel == true )
			{
				commLink.m_button.transform.parent.gameObject.SetActive(true);

				if(m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.PickUpGem)
				{
					Set3DArrowGem();
				}
				else if( m_Steps[m_nIndex].m_Action == TutorialStep.TutorialAction.KillEnemy )
				{
					Set3DArrowEnemy();
				}
				else
				{
					Hide3DArrow();
				}

				SetText();
				SetPosition();
				SetBGScale();
				SetArrow();
			}
			else
			{
				commLink.m_button.transform.parent.gameObject.SetActive(false);

				if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.PickUpGem )
				{
					Set3DArrowGem();
				}
				else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.KillEnemy )
				{
					Set3DArrowEnemy();
				}
				else
				{
					Hide3DArrow();
				}

				SetArrow();
			}

		}


		// The moved object is placed at the target's world position, then offset by m_ArrowPos in
		// local space. For step 23, "TutorialArrow" lands on "Offset" with zero offset and a Top
		// pivot, and that world position becomes savedPos.
		if( m_Steps[m_nIndex].isGoingToAttach )
		{
			GameObject toAttach = GameObject.Find(m_Steps[ m_nIndex ].GameObjectToAttachName);
			GameObject movingObj = GameObject.Find(m_Steps[ m_nIndex ].GameObjectAttachName);
			
			if( toAttach != null && movingObj != null )
			{
				if( m_nIndex == 23 || m_nIndex == 24 || m_nIndex == 25 || m_nIndex == 30 )
				{
					if( movingObj.GetComponent<UISprite>() != null )
					{
						movingObj.GetComponent<UISprite>().pivot = UIWidget.Pivot.Top;
						Debug.Log("CHANGING PIVOT TO TOP");
					}
				}
				else
				{
					if( movingObj.GetComponent<UISprite>() != null )
					{
						movingObj.GetComponent<UISprite>().pivot = UIWidget.Pivot.Center;
					}
				}

				movingObj.transform.position = toAttach.transform.position;

				movingObj.transform.localPosition += m_Steps[ m_nIndex ].m_ArrowPos;

				if( m_nIndex == 23 )
				{
					savedPos = movingObj.transform.position;
				}
				

				// Steps 24, 25 and 30 discard their own computed position and reuse step 23's.
				if( m_nIndex == 24 || m_nIndex == 25 || m_nIndex == 30 )
				{
					movingObj.transform.position = savedPos;
				}


				Debug.Log( "Attaching "+ toAttach.gameObject.name + "  "+toAttach.transform.position +" offset is: "+m_Steps[ m_nIndex ].m_ArrowPos);
				
			}
			else
			{

				// If either object is not in the scene yet, FailToAttach keeps retrying.
				StartCoroutine(FailToAttach());
			}
		}
	}

	/// <summary>
	/// Polls every 0.05 s until both named objects exist, looking them up from whichever step is
	/// current at each poll. It then applies the same position-plus-offset as SetupTutorialUI,
	/// without touching pivot or savedPos.
	/// </summary>
	public IEnumerator FailToAttach()
	{
		GameObject toAttach = GameObject.Find(m_Steps[ m_nIndex ].GameObjectToAttachName);
		GameObject movingObj = GameObject.Find(m_Steps[ m_nIndex ].GameObjectAttachName);

		while( toAttach == null || movingObj == null )
		{
			yield return new WaitForSeconds( 0.05f );
			toAttach = GameObject.Find(m_Steps[ m_nIndex ].GameObjectToAttachName);
			movingObj = GameObject.Find(m_Steps[ m_nIndex ].GameObjectAttachName);
		}
			
		movingObj.transform.position = toAttach.transform.position;
		
		movingObj.transform.localPosition += m_Steps[ m_nIndex ].m_ArrowPos;
	}

	/// <summary>
	/// True at UseAbility3 (index 16) and at the WaitForFiveSeconds step just before it (index 15).
	/// The look-ahead reads m_nIndex + 1, which exists for every WaitForFiveSeconds step in the
	/// list.
	/// </summary>
	public bool isAstralGiant()
	{
		if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.UseAbility3 )
		{
			return true;
		}
		else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.WaitForFiveSeconds && m_Steps[ m_nIndex +1 ].m_Action == TutorialStep.TutorialAction.UseAbility3  )
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Timer for WaitForFiveSeconds steps. It is cancelled by StopAllCoroutines in the jump methods
	/// and when the next WaitForFiveSeconds step begins.
	/// </summary>
	IEnumerator WaitForNextStep()
	{

		yield return new WaitForSeconds( 5 );
		NextPage();
	}

	/// <summary>
	/// Chooses the arrow by action: arrow2 for UseAbility2, arrow4 for UseAbility, and the main
	/// arrow otherwise. With m_Arrow set, the arrow goes to m_ArrowPos (local) and is rotated from
	/// identity about Z: North 0, West 90, South 180, East 270 degrees. Without m_Arrow, that arrow
	/// is hidden.
	/// </summary>
	public void SetArrow()
	{
		if( m_Steps[ m_nIndex ].m_Action != TutorialStep.TutorialAction.UseAbility2 && m_Steps[ m_nIndex ].m_Action != TutorialStep.TutorialAction.UseAbility )
		{
			if( m_Steps[m_nIndex].m_Arrow == true )
			{
				commLink.m_arrow.gameObject.SetActive( true );
				commLink.m_arrow.gameObject.transform.localPosition = m_Steps[ m_nIndex ].m_ArrowPos;
				switch( m_Steps[ m_nIndex ].m_ArrowDir )
				{
				case TutorialStep.ArrowDirection.South:	
					commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow.gameObject.transform.Rotate( new Vector3(0,0,1), 180 );
					break;
				case TutorialStep.ArrowDirection.North:
					commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;
					break;
				case TutorialStep.ArrowDirection.West:
					commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow.gameObject.transform.Rotate( new Vector3(0,0,1), 90 );
					break;
				case TutorialStep.ArrowDirection.East:
					commLink.m_arrow.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow.gameObject.transform.Rotate( new Vector3(0,0,1), 270 );
					break;
				};
			}
			else
			{
				commLink.m_arrow.gameObject.SetActive( false ); 

			}
		}
		else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.UseAbility2  )
		{
			if( m_Steps[m_nIndex].m_Arrow == true )
			{
				commLink.m_arrow2.gameObject.SetActive( true );
				commLink.m_arrow2.gameObject.transform.localPosition = m_Steps[ m_nIndex ].m_ArrowPos;
				switch( m_Steps[ m_nIndex ].m_ArrowDir )
				{
				case TutorialStep.ArrowDirection.South:	
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow2.gameObject.transform.Rotate( new Vector3(0,0,1), 180 );
					break;
				case TutorialStep.ArrowDirection.North:
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					break;
				case TutorialStep.ArrowDirection.West:
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow2.gameObject.transform.Rotate( new Vector3(0,0,1), 90 );
					break;
				case TutorialStep.ArrowDirection.East:
					commLink.m_arrow2.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow2.gameObject.transform.Rotate( new Vector3(0,0,1), 270 );
					break;
				};
			}
			else
			{
				commLink.m_arrow2.gameObject.SetActive( false ); 
				
			}
		}
		else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.UseAbility )
		{
			if( m_Steps[m_nIndex].m_Arrow == true )
			{
				commLink.m_arrow4.gameObject.SetActive( true );
				commLink.m_arrow4.gameObject.transform.localPosition = m_Steps[ m_nIndex ].m_ArrowPos;
				switch( m_Steps[ m_nIndex ].m_ArrowDir )
				{
				case TutorialStep.ArrowDirection.South:	
					commLink.m_arrow4.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow4.gameObject.transform.Rotate( new Vector3(0,0,1), 180 );
					break;
				case TutorialStep.ArrowDirection.North:
					commLink.m_arrow4.gameObject.transform.localRotation = Quaternion.identity;
					break;
				case TutorialStep.ArrowDirection.West:
					commLink.m_arrow4.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow4.gameObject.transform.Rotate( new Vector3(0,0,1), 90 );
					break;
				case TutorialStep.ArrowDirection.East:
					commLink.m_arrow4.gameObject.transform.localRotation = Quaternion.identity;
					commLink.m_arrow4.gameObject.transform.Rotate( new Vector3(0,0,1), 270 );
					break;
				};
			}
			else
			{
				commLink.m_arrow4.gameObject.SetActive( false ); 
				
			}
		}
	}

	/// <summary>
	/// Shows the current step's popup text. StartTutorial calls this before the rest of the panel
	/// is set up.
	/// </summary>
	public void SetText()
	{
		commLink.m_text.text = m_Steps[ m_nIndex ].m_PopupText;
	}

	public void Hide3DArrow()
	{
		commLink.m_Pointer.transform.gameObject.SetActive( false );
	}

	/// <summary>
	/// Points the 3D pointer at "Ninja Enemy T", or at "Ninja Enemy T2" once the Enemy two parents
	/// above the first reports health of 0 or less. If the first is not found, the pointer is left
	/// as it was.
	/// </summary>
	public void Set3DArrowEnemy()
	{
		
		GameObject ninja = GameObject.Find("Ninja Enemy T");
		
		if( ninja != null )
		{
			float f = ninja.transform.parent.parent.GetComponent<Enemy>().CheckHealth();
			
			if( f<= 0 )
			{
				ninja = GameObject.Find("Ninja Enemy T2");
			}
			
			commLink.m_Pointer.transform.gameObject.SetActive( true );
			commLink.m_Pointer.target = ninja.transform;
		}
	}
	
	/// <summary>
	/// Points the 3D pointer at the "TimeGemPoint" object when it exists; otherwise the pointer is
	/// left unchanged.
	/// </summary>
	public void Set3DArrowGem()
	{
		GameObject gem = GameObject.Find("TimeGemPoint");
		
		if( gem != null )
		{
			commLink.m_Pointer.transform.gameObject.SetActive( true );
			commLink.m_Pointer.target = gem.transform;
		}
	}

	/// <summary>
	/// Passes the step's m_PanelPos to commLink.AnimateCommLink.
	/// </summary>
	public void SetPosition()
	{
		Vector3 panelPos = m_Steps[ m_nIndex ].m_PanelPos;


		commLink.AnimateCommLink(panelPos);
	}

	public void SetBGScale()
	{
	}

	public void SetButton()
	{
		if( m_Steps[ m_nIndex ].m_bButton == true )
		{
			
			commLink.m_button.transform.transform.gameObject.SetActive(true);
			
			if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.TapScreen ) 
			{
				commLink.m_buttontext.text = "Next";
			}
			else if( m_Steps[ m_nIndex ].m_Action == TutorialStep.TutorialAction.Ok  ) 
			{
				commLink.m_buttontext.text = "Ok";
			}
		}
		else
		{
			commLink.m_button.transform.transform.gameObject.SetActive(false);
			
		}
	}



	/// <summary>
	/// True from index 31 on, and the Report jumps are ignored from then.
	/// </summary>
	public bool FinishedLevel()
	{
		if( m_nIndex >= 31 )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tap-to-advance for TapScreen steps (indices 0 and 11). A press followed by a release, both
	/// seen after hasStarted, advances once per release.
	/// </summary>
	public void Update()
	{
		if( hasStarted )
		{
			if( Input.GetMouseButtonDown(0) )
			{
				isInput = true;
			}
			
			if( isInput && Input.GetMouseButtonUp(0) )
			{
				if( this.GetCurrentStep() != null && this.GetCurrentStep().m_Action == TutorialStep.TutorialAction.TapScreen )
				{
					NextPage();
				}
				
				isInput = false;
			}
		}
	}


	public void SetPanel()
	{
		if( m_Steps[ m_nIndex ].usePanel == true )
		{
			commLink.m_button.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			commLink.m_button.transform.parent.gameObject.SetActive(true);
			
		}
	}

}
