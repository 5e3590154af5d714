/*
 * Runs the in-level HUD. It opens the store, objective, treasure and revive panels from prefabs
 * under the HUD camera, animates the currency labels toward new balances, shows timed status
 * popups and handles cheat toggles. Opening the store, objective or revive panel pauses play by
 * stopping enemies and the camera, and the store and objective panels also set Time.timeScale to
 * 0. UpdateCurrency starts count animations that Update advances each frame, and because they step
 * by Time.deltaTime they stand still while timeScale is 0. DisplayMissionStatus starts a delayed
 * fade that destroys the popups under parentAnchor, and OpenRevival clears them at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDManager : MonoBehaviour {
	
	private UIPanel storePanel;		// Reference to the Mission Store UIPanel for toggling 
	public ReviveManager revivePanel; 
	ObjectivePanelManager objectivePanel;  
	public UILabel dmLabel;
	public UILabel goldLabel;
	public UILabel tgLabel;  
	public UIFilledSprite goldBar;
	public UIFilledSprite orbBar;  
	public UIFont titleFont;
	public UIFont messageFont; 
	public GameObject godMode;		// Cheat functionality
	public GameObject invisibility; // Cheat functionality
	public Transform parentAnchor;	// Top anchor of the critera structure
	public int yOffset;				// How far do we move the bounding boxes each time we add a new entry to the structure
	public GameObject resetCurrency; // Cheat functionality
	public GameObject currencyGO;
	public GameObject treasures;
	public UISprite kamcordButton; 
	
	private GameObject objectiveGO; 	// Reference to the Mission Status Panel GO for deletion from mission objective button and mission complete methods
	private GameObject missionStore; 	// Reference to the Mission Store GO for instantiation and deletion
	float padding = 10; 
	/// <summary>
	/// Starts true, so the first Invisibility press sends ToggleEnemies(false).
	/// </summary>
	bool enemiesPaused = true;
	bool playersInvul; 
	private GameObject blackScreen;
	private float temp;  		// Used for testing animations
	private bool showGoldAnim = false; 
	private bool showDMAnim = false; 
	private bool showTGAnim = false; 
	private int tgStart;
	private int tgEnd;
	private float tgParam = 0;
	private int gStart;
	private int gEnd;
	private float gTParam = 0;
	private int dmStart;
	private int dmEnd;
	private float dmTParam = 0;
	private float animSpeed = 1f;

	void HandleClick(string name)
	{
		switch(name)
		{
			case "Store":
				#region Tutorial Block
				if(Application.loadedLevelName == "Level 1-1")
				{
					// TUTORIAL: If we're in the tutorial, open the store panel according to the step we're at
					GameObject tutorial = GameObject.FindGameObjectWithTag("Tutorial");
					if(tutorial!=null)
					{
						TutorialManager tm = tutorial.GetComponent<TutorialManager>();
						if(tm != null)
						{
							// We can only open the store on this step
							if(tm.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenStore)
							{
								// Reached only on the OpenStore step, so on any other step the tap
								// opens nothing.
								Time.timeScale = 0;
								GameObject combatTutorialObj = GameObject.Find("Combat Manager");
								// The tutorial path also turns off terrain input, the mission info
								// overlay collider and every drag panel under the HUD camera, so
								// the store is the only thing left taking taps during the step.
								Camera.main.GetComponent<TerrainInput>().ToggleInput(false); 
								combatTutorialObj.GetComponent<CombatManager>().CancelPathing();
								combatTutorialObj.GetComponent<CombatManager>().ToggleEnemies( false ); 
								Camera.main.GetComponent<CameraFollow>().TogglePause( true ); 
								CreateStorePanel();  
								GameObject sprite = GameObject.Find("Sprite (missionInfoOverlay)"); 
								if(sprite!= null)
								{
									sprite.collider.enabled = false; 
								}
								GameObject hudCam = GameObject.FindGameObjectWithTag("HUDCamera");
								UIDragPanelContents[] contents = hudCam.GetComponentsInChildren<UIDragPanelContents>();
								for(int i = 0 ; i < contents.Length; i++)
								{
									contents[i].enabled = false; 
								}
								storePanel.SendMessage("UpdateCurrency"); 
								storePanel.SendMessage("UpdateItems"); 
								tm.NextPage();
							}
						}
					} else // TUTORIAL: Where there is no tutorial (level 1-2 and higher) open the store normally
					{
						Time.timeScale = 0;
						GameObject combatObj = GameObject.Find("Combat Manager");
						combatObj.GetComponent<CombatManager>().CancelPathing();
						combatObj.GetComponent<CombatManager>().ToggleEnemies( false ); 
						Camera.main.GetComponent<CameraFollow>().TogglePause( true ); 
						CreateStorePanel(); 
						storePanel.SendMessage("UpdateCurrency"); 
						storePanel.SendMessage("UpdateItems");   
					}
				}
				#endregion Tutorial Block
				else if(missionStore==null)
				{
					// Outside Level 1-1, a second tap while the store exists only closes the
					// objective panel below.
					Time.timeScale = 0;
					GameObject combatObj = GameObject.Find("Combat Manager");
					combatObj.GetComponent<CombatManager>().CancelPathing();
					combatObj.GetComponent<CombatManager>().ToggleEnemies( false ); 
					Camera.main.GetComponent<CameraFollow>().TogglePause( true ); 
					CreateStorePanel(); 
					storePanel.SendMessage("UpdateCurrency"); 
					storePanel.SendMessage("UpdateItems");  
				}
				// Runs on every Store tap, so opening the store also closes the mission status
				// panel.
				if(objectiveGO!=null)
					Destroy(objectiveGO); 
				break;
			case "ResetCurrency":
				// Spends the full balance of dark matter, gold and time gems in turn, then
				// refreshes the labels, which animate from the old values.
				int DMBal = ItemManager.Instance.GetDarkMatter();
				ItemManager.Instance.SpendDarkMatter(DMBal);
				int goldBal = ItemManager.Instance.GetGold();
				ItemManager.Instance.SpendGold(goldBal);
				int quarksBal = ItemManager.Instance.GetTimeGems();
				ItemManager.Instance.SpendTimeGem(quarksBal);
				UpdateCurrency();
				break;
			case "Compass":
				#region Tutorial Block
				// In the tutorial level with a tutorial present, the compass tap does nothing.
				if(Application.loadedLevelName == "Level 1-1" && GameObject.FindGameObjectWithTag("Tutorial")!=null)
				{
					
				} else
				{
					if(objectiveGO ==null)// Can't open the mission status panel while it's already open
					{// Since the player can open the mission status, pause the game
						Time.timeScale = 0;
						GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(false);
						Camera.main.GetComponent<CameraFollow>().TogglePause(true);
						// Create and update objective panel
						CreateObjectivePanel();
						objectivePanel.UpdateWindow();
					}
				}
				#endregion Tutorial Block
				break;
			case "Treasures":
				OpenTreasures(); 
				break; 
			case "Invisibility":
				enemiesPaused =! enemiesPaused; 
				GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies( enemiesPaused ); 
				break;
			case "God Mode":
				// Starts false, so the first press makes every player in the combat manager's list
				// invincible and the next press turns that off.
				playersInvul =! playersInvul;
				List<GameObject> players = GameObject.Find("Combat Manager").GetComponent<CombatManager>().GetPlayerArray(); 
				foreach(GameObject player in players)
				{
					player.GetComponent<Player>().SetInvincible( playersInvul ); 
				}
				break;
		}
	}
	
	public void ToggleTreasures(bool state)
	{
		treasures.SetActive(state);
		
		// With treasures shown the currency group moves left to x -208, otherwise it sits at -100,
		// and z is kept either way.
		if(state)
			currencyGO.transform.localPosition = new Vector3(-208, 0, currencyGO.transform.localPosition.z);
		else
			currencyGO.transform.localPosition = new Vector3(-100, 0, currencyGO.transform.localPosition.z);

	}

	private void CreateStorePanel()
	{
		GameObject go = Resources.Load("HUD/MissionStorePanel") as GameObject;
		missionStore = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
		missionStore.name = "MissionStorePanel"; 
		storePanel = missionStore.GetComponent<UIPanel>();
		// Reparenting keeps world scale, so local scale is reset to one to fit the HUD camera's
		// space. The fixed name lets OpenTreasures find this panel later.
		missionStore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		missionStore.transform.localScale = Vector3.one; 
	}
	
	private void CreateObjectivePanel()
	{
		GameObject go = Resources.Load("HUD/ObjectivePanel") as GameObject;
		objectiveGO = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
		objectiveGO.name = "ObjectivePanel"; 
		objectivePanel = objectiveGO.GetComponent<ObjectivePanelManager>();
		objectiveGO.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		objectiveGO.transform.localScale = Vector3.one; 
	}

	public void OpenTreasures()
	{
		// Check to see if we're opening already, or if the store is already open
		if(GameObject.Find("TreasuresPanel")!=null)
			return;

		// A store opened elsewhere is adopted by name. With no store a standalone treasure panel
		// is made, otherwise the store's own treasure view opens.
		GameObject go = GameObject.Find("MissionStorePanel");
		if(go!= null)
		{
			missionStore = go; 
		}
		if(missionStore ==null)
		{
			GameObject treasurePanel = Resources.Load("HUD/TreasuresPanel") as GameObject;
			GameObject obj = Instantiate(treasurePanel, Vector3.zero, Quaternion.identity) as GameObject;
			obj.gameObject.name = "TreasuresPanel";
			obj.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
			obj.transform.localScale = Vector3.one; 
		} else // If the store is already created, just open the treasure panel
		{
			missionStore.GetComponent<MissionStoreManager>().OpenTreasures(); 
		}
		
		if(objectiveGO!=null)
			Destroy(objectiveGO); 
	}

	// Use this for initialization
	void Start()
	{
		if(kamcordButton != null )
		{
			// Hides the button's parent object, not just the sprite.
			kamcordButton.transform.parent.gameObject.SetActive(false); 
		}
		// A missing RecordVideo key reads as 1, so recording starts unless 0 was saved.
		if( PlayerPrefs.GetInt("RecordVideo", 1)==0) // Default to 1 ON
		{
		}else
		{
			Kamcord.StartRecording();
		}
		// Replaces whatever anchor was assigned in the inspector, and an object named parentAnchor
		// must exist or this throws.
		parentAnchor = GameObject.Find("parentAnchor").transform;
		UpdateCurrency();
	}
	
	public void UpdateCurrency()
	{
		// Set int values for currency
		int goldBal = ItemManager.Instance.GetGold();
		int gCap = ItemManager.Instance.GetCapacity(true);
		float gLevel = (float)goldBal/ (float)gCap;
		
		int DMBal = ItemManager.Instance.GetDarkMatter();
		int DMCap = ItemManager.Instance.GetCapacity(false);
		float DMLevel = (float)DMBal / (float)DMCap;	
		
		// Handle animations for displaying transition from one amount to the next		
		IncreaseGoldAnim(int.Parse( goldLabel.text ), goldBal); 
		// Both labels' current text is parsed as the start value, so it must hold a plain integer.
		// If this is called mid-animation, the start is the partly counted value.
		IncreaseDMAnim(int.Parse( dmLabel.text ), DMBal);
		
		// The final values are written at once, but the next Update overwrites them with the
		// interpolated count, so the label visibly counts from start to end. Time gems are set
		// directly here with no animation.
		goldLabel.text = goldBal.ToString();
		dmLabel.text = DMBal.ToString();
		tgLabel.text = ItemManager.Instance.GetTimeGems().ToString(); 
	}
	
	void Update()
	{
		if(showGoldAnim)
		{
			// With animSpeed 1 the count takes about one second. Going from 100 to 160, a frame
			// that brings gTParam to 0.5 shows 130. Lerp clamps t at 1, so the last frame shows
			// the exact end value and the flag clears on the frame after.
			if(gTParam <1 )
			{
				gTParam += Time.deltaTime*animSpeed; 
				goldLabel.text = Mathf.RoundToInt( Mathf.Lerp(gStart, gEnd, gTParam ) ).ToString(); 
			}else
			{
				showGoldAnim = false;
			}
		}

		if(showDMAnim)
		{
			if(dmTParam <1 )
			{
				dmTParam += Time.deltaTime*animSpeed; 
				dmLabel.text = Mathf.RoundToInt( Mathf.Lerp(dmStart, dmEnd, dmTParam ) ).ToString(); 
			}else
			{
				showDMAnim = false;
			}
		}

		if(showTGAnim)
		{
			if(tgParam <1 )
			{
				tgParam += Time.deltaTime*animSpeed; 
				tgLabel.text = Mathf.RoundToInt( Mathf.Lerp(tgStart, tgEnd, tgParam ) ).ToString(); 
			}else
			{
				showTGAnim = false;
			}
		}
	}
	

	private void IncreaseGoldAnim(int startNum, int endNum)
	{
		showGoldAnim = true; 
		gStart = startNum;
		gEnd = endNum;
		gTParam = 0;
	}

	private void IncreaseDMAnim(int startNum, int endNum)
	{
		showDMAnim = true; 
		dmStart = startNum;
		dmEnd = endNum;
		dmTParam = 0;
	}
	public void IncreaseTimeGemAnim(int startNum, int endNum)
	{
		showTGAnim = true; 
		tgStart = startNum;
		tgEnd = endNum;
		tgParam = 0;
	}

	void ClearObjects()
	{
		// Pull null objects out of unscrollable structure
		// Delay this so it doesn't remove the message you're currently viewing
		if(parentAnchor == null)
			return; 
		// The fade runs inside the coroutine rather than here, and with no anchor nothing starts.
		StartCoroutine(FadeObjects()); 
	}
	
	void ResetObjects()
	{
		// In battle mode the popups are left in place, and an object named MissionController must
		// exist or this throws.
		if(	GameObject.Find("MissionController").GetComponent<MissionController>().m_bBattleMode)
		{
			return; 
		}
		// Destroy takes effect at the end of the frame, so the children can be destroyed while the
		// loop walks the transform.
		foreach(Transform child in parentAnchor)
		{
			Destroy(child.gameObject);
		}
	}
	
	IEnumerator FadeObjects()
	{
		// WaitForSeconds uses scaled time, so both this 10-second display and the later wait hold
		// while the game is paused.
		yield return new WaitForSeconds(10); 
		UIWidget[] widgets = parentAnchor.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			Color widgColor = widget.color; 
			// Fades each widget to alpha 0 over 1 second while keeping its colour. The following
			// 1-second wait lets the tween finish before ResetObjects destroys the widgets.
			TweenColor.Begin(widget.gameObject, 1f, new Color(widgColor.r, widgColor.g, widgColor.b, 0));
		}
		yield return new WaitForSeconds(1); 
		ResetObjects(); 
	}
	
	void AnimateIn()
	{
	}
	
	
	public void DisplayMissionStatus()
	{
		int count = 0; // Add the padding until we get to the bottom of the bounds
		GameObject go = Resources.Load("HUD/ObjectivePopout") as GameObject;
		GameObject popup = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
		popup.transform.parent = parentAnchor;
		// count is 0 at this point, so the popup sits at the anchor's origin.
		popup.transform.localPosition = new Vector3(0, -180*(count), 0);
		popup.transform.localScale = new Vector3(1, 1, 1);
		popup.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
		UILabel objectiveType = popup.transform.Find("ObjectiveType").gameObject.GetComponent<UILabel>();
		UILabel objectiveText = popup.transform.Find("ObjectiveText").gameObject.GetComponent<UILabel>();
		UISprite sprite = popup.transform.Find("missionSprite").GetComponent<UISprite>();
		GameObject rightBackground = popup.transform.Find("darkBackground").gameObject; 
		
		objectiveType.GetComponent<UILabel>().color = Color.yellow;
		Vector3 basePoint = new Vector3(0, -190, 0); 
		objectiveType.text = "Player Down!";
		objectiveType.transform.localScale = new Vector3(42, 42, 0);
		objectiveText.transform.localScale = new Vector3(36, 36, 0);
		sprite.transform.localScale = new Vector3(26, 26, 0);
		sprite.spriteName = "revive";
		// The text starts right of the 26-unit icon plus 10 padding, at x 36 on the base row of y
		// -190.
		objectiveText.transform.localPosition = new Vector3(sprite.transform.localScale.x + padding, basePoint.y, 0);
		sprite.transform.localPosition = basePoint + new Vector3(15, -15, 0);
		rightBackground.transform.localPosition = basePoint;
		objectiveText.text = "Tap Player To Revive!";
		Vector2 printedSize = objectiveText.font.CalculatePrintedSize(objectiveText.text, true, UIFont.SymbolStyle.Colored);
		Vector2 size = new Vector2(printedSize.x*objectiveText.transform.localScale.x, printedSize.y*objectiveText.transform.localScale.y);
		// The background width is the printed width times the label's 36 scale, plus three
		// paddings and the icon width. A printed width of 5 gives 180 + 30 + 26 = 236.
		rightBackground.transform.localScale = new Vector3(size.x + padding*3 + sprite.transform.localScale.x, size.y, 0);
		AnimateIn();
		count++;
		// Starts the 10-second timer after which this popup fades and is destroyed.
		ClearObjects();
	}
	
	public void OpenRevival( GameObject player )
	{
		CombatManager cmbtmgr = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		// Battle mode is paused only when the combat manager's object carries that component.
		if(cmbtmgr.GetComponent<BattleModeManager>()!=null)
		{
			cmbtmgr.GetComponent<BattleModeManager>().m_bPaused = true; 
		}
		cmbtmgr.revivePanelShowing = true; 
		cmbtmgr.ToggleEnemies(false);
		Camera.main.GetComponent<CameraFollow>().TogglePause(true);
		Camera.main.GetComponent<TerrainInput>().ToggleInput(false);
		// The panel is made once and reused, and the field keeps the instance for later calls.
		if(GameObject.Find("RevivePanel")==null)
		{
			GameObject go = Resources.Load("HUD/RevivePanel") as GameObject;
			GameObject revive = Instantiate(go, Vector3.zero, Quaternion.identity) as GameObject;
			revive.name= "RevivePanel";
			revive.transform.parent = GameObject.FindGameObjectWithTag ("HUDCamera").transform;
			revive.transform.localScale = Vector3.one; 
			revivePanel = revive.GetComponent<ReviveManager>();
		}
		
		// Make sure every widget has the clickHandler active
		UIWidget[] widgets = revivePanel.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{
			// The colliders sit on each widget's parent and are switched back on so the panel
			// accepts taps again.
			if(widget.transform.parent.collider!=null)
			{
				widget.transform.parent.collider.enabled = true;
			}
		}
		revivePanel.objectToRevive = player;
		// Removes the status popups at once, except in battle mode.
		ResetObjects();
	}
}
