/*
 * Runs the multiplayer base HUD. It shows gold, dark matter, time gems, player level, XP, trophies
 * and a live shield countdown, and routes named button clicks through HandleClick. Clicks can open
 * a raid confirmation, the store, the leaderboard, treasures or settings, or save and exit to the
 * mission screen. A raid goes through CheckSale, which calls LoadRaid when there is enough dark
 * matter and otherwise fills a NeedMorePanel. Most methods share the ServerController object
 * cached in _database by Start, and Update needs it every frame. While an object named
 * MPTutorialManager exists, HandleClick only advances tutorial steps.
 */
using UnityEngine;
using System.Collections;

public class MPHUDManager : MonoBehaviour {
	//So UI doesn't have a side affect on the selection UI
	public GameObject selectionBoxes;

	//Confirmation panel
	[SerializeField] GameObject raidConfirm;
	[SerializeField] UILabel raidCostLabel;
	/// <summary>
	/// Stays 250 until Attack overwrites it from raidCosts. CheckSale and ChargeRaidCost use
	/// whatever value was set last.
	/// </summary>
	public int raidCost = 250;
	/// <summary>
	/// Indexed by TMLevel - 1, so TMLevel must be from 1 to 10: TMLevel 1 costs 10 and TMLevel 10
	/// costs 1000.
	/// </summary>
	int[] raidCosts = {10, 50, 75, 110, 170, 250, 380, 580, 750, 1000};

	//Avtive shield popup
	[SerializeField] GameObject activeShield;

	//Main resource interface
	[SerializeField] UILabel shieldLabel;
	[SerializeField] UILabel playerLevelLabel;
	[SerializeField] UIFilledSprite xpBarFill;
	[SerializeField] UILabel goldLabel;
	[SerializeField] UILabel dmLabel;
	[SerializeField] UILabel tgLabel;
	[SerializeField] UILabel trophiesLabel;

	//The script that handles the selected button
	public MPESelectedUI selectedHandler;
	//The pop-up that allows the user to buy items
	[SerializeField] MPEItemStore store;
	public MPInfoWindowManager infoWindow;

	private bool panelIsOut = false;

	[SerializeField] GameObject raidUnavailable;
	GameObject spawnedRaided;
	/// <summary>
	/// The popup that the "Close" button hides: raidConfirm after Attack, or activeShield after the
	/// shield warning.
	/// </summary>
	GameObject activePopup;

	GameObject treasureStore;
	GameObject needMore;

	PlayerLevelCollection playerStats;

	[SerializeField] GameObject settingsPanel;
	[SerializeField] Transform exitPanel;
	[SerializeField] UISprite arrowSprite;
	[SerializeField] LeaderboardManager _leaderBoard;

	/// <summary>
	/// Local copy of the shield state. RaidContinue checks both this copy and the ServerController
	/// flag.
	/// </summary>
	bool isShielded;
	GameObject _database;
	[SerializeField] UILabel m_UserName;

	GameObject tutorial;

	// Use this for initialization
	void Start () 
	{
		GameObject temp = GameObject.Find("MultiplayerEditorController");
		if(temp != null)
		{
			// Gives the editor controller this HUD's selection boxes, so selections are drawn in
			// them.
			temp.GetComponent<MPEController>().selectUI = selectionBoxes.GetComponent<MPESelectedUI>();
		}

		m_UserName.text = string.Empty; 
		_database = GameObject.Find("ServerController");

		UpdateCurrency();

		playerStats = GameObject.Find("PlayerStats").GetComponent<PlayerLevelCollection>();

		// When shielded, the label is left for Update to fill with the countdown.
		if (_database.GetComponent<ServerController>().isShielded == false)
		{
			shieldLabel.text = "None";
		}
		else
		{
			//We are shielded, lets show the time left
			isShielded = true;
		}

		StartCoroutine(SetPlayerInfo());
		UpdatePlayerInfo();

		DisableTutorial();
	}

	void OnEnable()
	{
		UpdateCurrency();
	}
	IEnumerator SetPlayerInfo()
	{
		yield return new WaitForEndOfFrame();
           
            // A missing PlayerPrefs key reads as 0, so this block runs only until the flag is
            // saved as 1. The label is read again after 0.4 seconds so it picks up any later
            // ranked-skill value.
            int nMPStarted = PlayerPrefs.GetInt("MPFirstStartSkill");
            if(nMPStarted == 0)
            {
                trophiesLabel.text = GameObject.Find("ServerController").GetComponent<ServerController>().GetRankedSkill(true).ToString();
                PlayerPrefs.SetInt("MPFirstStartSkill", 1);
                PlayerPrefs.Save();
                yield return new WaitForSeconds(0.4f);
                trophiesLabel.text = GameObject.Find("ServerController").GetComponent<ServerController>().GetRankedSkill(true).ToString();
            }
	}

	bool isLoading;
	void Update()
	{
		if (_database.GetComponent<ServerController>().isShielded == true)
		{
			// Before the end time the difference is negative; Duration makes it the positive time
			// remaining.
			System.TimeSpan timeLeft = (System.DateTime.UtcNow) - _database.GetComponent<ServerController>().shieldEndTime;
			timeLeft = timeLeft.Duration();
			// Once the shield end time has passed, "None" is shown instead of the timer branches
			// below.
			if (System.DateTime.UtcNow > _database.GetComponent<ServerController>().shieldEndTime)
			{
				//The shield expired 'mid game
				isShielded = false;
				shieldLabel.text = "None";
			}

			//Shield timer
			else if (timeLeft.Days > 0 && timeLeft.Hours > 0)
			{
				shieldLabel.text = timeLeft.Days + "D " + timeLeft.Hours + "H";
			}
			else if (timeLeft.Days > 0 && timeLeft.Hours == 0)
			{
				shieldLabel.text = timeLeft.Days + "D";
			}
			else if (timeLeft.Hours > 0 && timeLeft.Minutes > 0)
			{
				shieldLabel.text = timeLeft.Hours + "H " + timeLeft.Minutes + "M";
			}
			else if (timeLeft.Hours > 0 && timeLeft.Minutes == 0)
			{
				shieldLabel.text = timeLeft.Hours + "H";
			}
			else if (timeLeft.Minutes > 0 && timeLeft.Seconds > 0)
			{
				shieldLabel.text = timeLeft.Minutes + "M " + timeLeft.Seconds + "S";
			}
			else if (timeLeft.Minutes > 0 && timeLeft.Seconds == 0)
			{
				shieldLabel.text = timeLeft.Minutes + "M";
			}
			else if (timeLeft.Minutes == 0)
			{
				shieldLabel.text = timeLeft.Seconds + "S";
			}
		}
		else
		{
			shieldLabel.text = "None";
			isShielded = false;
		}

		#region LabelAnimations
		// Each frame moves t forward by deltaTime * animSpeed, so at speed 1 the count takes about
		// one second. For example, 100 to 300 shows 200 at t = 0.5. Lerp clamps at 1, so the frame
		// that crosses 1 shows exactly the end value.
		if (showGoldAnim)
		{
			if (gTParam < 1f)
			{
				gTParam += Time.deltaTime * animSpeed;
				goldLabel.text = Mathf.RoundToInt(Mathf.Lerp(gStart, gEnd, gTParam)).ToString();
			}
			else
			{
				showGoldAnim = false;
			}
		}
		if (showDMAnim)
		{
			if (dmTParam < 1f)
			{
				dmTParam += Time.deltaTime * animSpeed;
				dmLabel.text = Mathf.RoundToInt(Mathf.Lerp(dmStart, dmEnd, dmTParam)).ToString();
			}
			else
			{
				showDMAnim = false;
			}
		}
		#endregion
	}

	int gStart, gEnd;
	float gTParam;
	int dmStart, dmEnd;
	float dmTParam;
	float animSpeed = 1.0f;
	bool showGoldAnim, showDMAnim;
	/// <summary>
	/// A new call while a count is running resets t to 0, so the label jumps back to startNum.
	/// </summary>
	public void IncreaseGoldAnim(int startNum, int endNum)
	{
		showGoldAnim = true;

		gStart = startNum;
		gEnd = endNum;
		gTParam = 0f;
	}
	/// <summary>
	/// Works the same way as the gold count, but for the dark matter label.
	/// </summary>
	public void IncreaseDMAnim(int startNum, int endNum)
	{
		showDMAnim = true;

		dmStart = startNum;
		dmEnd = endNum;
		dmTParam = 0f;
	}

	public void ShowRaidUnavailable()
	{
		raidUnavailable.gameObject.SetActive(true);
	}

	public void OpenTreasures()
	{
		// Later calls reuse the cached panel and only swap visibility.
		if (treasureStore != null)
		{
			this.gameObject.SetActive(false);
			treasureStore.SetActive(true);
			treasureStore.SendMessage("SetReturnUI", this.gameObject);
		}
		else
		{
			// On the first call the prefab is loaded, parented under the HUD camera, and its
			// anchor and stretch are bound to that camera.
			GameObject hudCamera = GameObject.FindGameObjectWithTag("HUDCamera");

			GameObject treasuresToSpawn = (Resources.Load("HUD/TreasuresPanel") as GameObject);
			treasureStore = Instantiate(treasuresToSpawn, Vector3.zero, Quaternion.identity) as GameObject;
			treasureStore.name = "TreasuresPanel";
			treasureStore.transform.parent = hudCamera.transform;
			treasureStore.transform.localScale = Vector3.one;
			treasureStore.GetComponentInChildren<UIAnchor>().uiCamera = hudCamera.camera;
			treasureStore.GetComponentInChildren<UIStretch>().uiCamera = hudCamera.camera;
			treasureStore.SendMessage("SetReturnUI", this.gameObject);
			treasureStore.SetActive(false);
			// The off/on toggle makes the panel's enable handlers run again now that SetReturnUI
			// has been received.
			treasureStore.SetActive(true);
			this.gameObject.SetActive(false);
		}
	}

	public void DisplaySelectionOptions(bool isActive)
	{
		selectionBoxes.SetActive(isActive);
	}

	public void ClosePanel()
	{
		// Runs the non-tutorial raid purchase check.
		CheckSale(false);
	}

	#region Buttons
	public void HandleClick(string buttonName)
	{
		# region Tutorial
		// While the tutorial manager exists, only the button that matches the current step does
		// anything. Every click returns before the normal switch.
		GameObject tutorialManager = GameObject.Find("MPTutorialManager");
		if (tutorialManager != null)
		{
			if (tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.OpenStore
			    || tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.OpenStore2)
			{
				if (buttonName == "Shop")
				{
					if (tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.OpenStore2)
					{
						OpenStoreTutorialResources();
					}
					else
					{
						OpenStoreTutorialDefenses();
					}

					tutorialManager.GetComponent<MPTutorialManager>().NextPage();
				}
			}
			else if (tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.OpenRaid)
			{
				if (buttonName == "Attack")
				{
					tutorialManager.GetComponent<MPTutorialManager>().NextPage();
					raidConfirm.SetActive(true);
					
					// Same cost lookup as the normal Attack case.
					raidCost = raidCosts[playerStats.TMLevel - 1];
					raidCostLabel.text = raidCost.ToString();
					
					activePopup = raidConfirm;
				}
			}
			else if (tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.ConfirmRaid)
			{
				if (buttonName == "RaidContinue")
				{
					raidConfirm.SetActive(false);
					// The tutorial raid goes through CheckSale(true), so LoadRaid marks it as a
					// tutorial raid.
					CheckSale(true);
					tutorialManager.GetComponent<MPTutorialManager>().NextPage();
				}
			}

			return;
		}
		#endregion

		// Clicks are ignored while a store item is being placed.
		if (MPEController.instance.isPlacingStoreItem)
			return;

		// Closes the info window first. DontRequireReceiver means no error is raised if nothing
		// handles the message.
		infoWindow.SendMessage("HandleClick", "Close", SendMessageOptions.DontRequireReceiver);

		string actionName = buttonName.Split('_')[0];

		//This controls which button is pressed in the menu
		switch(buttonName)
		{
		case "Attack":
			//Show the raid confirmation with its cost

			_database.GetComponent<ServerController>().isRevenge = false;
			raidConfirm.SetActive(true);
			
			raidCost = raidCosts[playerStats.TMLevel - 1];
			raidCostLabel.text = raidCost.ToString();

			activePopup = raidConfirm;
			break;
		case "Leaderboards":
			if(_leaderBoard.gameObject.activeSelf == false)
			{
				_leaderBoard.gameObject.SetActive(true);
				_leaderBoard.OpenLeaderBoard();
			}
				
			break;
		case "RaidContinue":
			//This is sending the person to raid; we need to check if we have the resources though
			if (raidConfirm.activeSelf)
			{
				//Confirm a raid
				if (isShielded == true || GameObject.Find("ServerController").GetComponent<ServerController>().isShielded == true)
				{
					//Pop-up a dialog saying they are shielded
					raidConfirm.SetActive(false);
					
					activeShield.SetActive(true);
					activePopup = activeShield;
				}
				else
				{
					CheckSale(false);
				}
			}
			else if (activeShield.activeSelf)
			{
				//They are shielded; attack anyway?
				CheckSale(false);
				activeShield.SetActive(false);
			}

			break;
		case "Shop":
			OpenStore();
			break;
		case "Close":
			activePopup.SetActive(false);
			break;
		case "Exit":
			//Load back to the main base

			if (_database != null)
			{
				// Saves buildings and player info and stops matchmaking before leaving the scene.
				_database.GetComponent<ServerController>().SaveBuildingsAndActors(false, false, false);
				_database.GetComponent<ServerController>().SavePlayerInfo();
				_database.GetComponent<ServerController>().isMatchMaking = false;
			}
			else
			{
				_database = GameObject.Find("ServerController");
				_database.GetComponent<ServerController>().isMatchMaking = false;
			}

			// Turns back on the Tutorial-tagged object cached by DisableTutorial, before the
			// mission screen loads.
			if (tutorial != null)
			{
				tutorial.SetActive(true);
			}
			
			LoadManager.Instance.LoadScene("MissionScreen", true);

			break;
		case "ShopShields":
			store.OpenToShieldsStore();
			// The HUD hides itself while the shield store is open.
			this.gameObject.SetActive(false);
			break;
		case "Treasures":
			OpenTreasures();
			this.gameObject.SetActive(false);
			break;
		case "CloseRaidUnavailable":
			raidUnavailable.SetActive(false);
			break;
		case "TogglePanel":
			SlidePanel();
			break;
		case "Settings":
			OpenSettings();
			break;
		default:
			Debug.Log("No command for " + buttonName);
			break;
		}
	}
	#endregion
	void OpenStoreTutorialDefenses()
	{
		MPEController.instance.ClearSelected();
		store.OpenToDefenses();
		this.gameObject.SetActive(false);
	}
	void OpenStoreTutorialResources()
	{
		MPEController.instance.ClearSelected();
		store.OpenToResources();
		this.gameObject.SetActive(false);
	}
	#region store
	void OpenStore()
	{
		MPEController.instance.ClearSelected();
		store.OpenStore();
		this.gameObject.SetActive(false);
	}
	#endregion
	#region update
	public void UpdateCurrency()
	{
		// Reads the stored amounts directly, overwriting any animated value shown for this frame.
		goldLabel.text = ItemManager.Instance.GetGold().ToString();
		dmLabel.text = ItemManager.Instance.GetDarkMatter().ToString();
		tgLabel.text = ItemManager.Instance.GetTimeGems().ToString();
	}

	public void UpdatePlayerInfo()
	{
			m_UserName.text = PlayerPrefs.GetString("UserName"); 

		playerLevelLabel.text = playerStats.GetPlayerLevel().ToString();

		// XP bar fill is current XP divided by the XP entry at PlayerLevel; for example, 150 of
		// 600 gives 0.25. The float casts stop integer division from giving 0.
		float fillAmt = (float)playerStats.PlayerCurrentXP / (float)playerStats.XpPerLevel[playerStats.PlayerLevel];
		xpBarFill.fillAmount = fillAmt;

		trophiesLabel.text = GameObject.Find("ServerController").GetComponent<ServerController>().rankedSkill.ToString(); 
		Debug.Log("Ranked skill is: " + GameObject.Find("ServerController").GetComponent<ServerController>().rankedSkill.ToString());
		UpdateCurrency();
	}
	#endregion
	#region window reference
	public RaidPanelManager GetRaidWindow()
	{
		GameObject hudCamera = GameObject.FindGameObjectWithTag("HUDCamera");
		// Every call spawns a new BeenRaided panel and overwrites spawnedRaided, so
		// DestroyRaidedWindow removes only the most recent one.
		spawnedRaided = Instantiate((GameObject)Resources.Load("HUD/BeenRaided"), Vector3.zero, Quaternion.identity) as GameObject;
		spawnedRaided.transform.parent = hudCamera.transform;
		spawnedRaided.transform.localScale = Vector3.one;
		spawnedRaided.GetComponentInChildren<UIAnchor>().uiCamera = hudCamera.camera;
			
		return spawnedRaided.GetComponentInChildren<RaidPanelManager>();
	}

	public void DestroyRaidedWindow()
	{
		if (spawnedRaided != null)
		{
			Destroy(spawnedRaided);
			spawnedRaided = null;
		}
	}
	#endregion

	void SlidePanel()
	{
		// Tweens the exit panel's local position over 0.5 seconds: x -185 tucks it in, x 0 slides
		// it out. The arrow is flipped to match before the flag toggles.
		if (panelIsOut)
		{
			Holoville.HOTween.HOTween.To(exitPanel, 0.5f, "localPosition", new Vector3(-185f, 367f, 0f));
			arrowSprite.spriteName = "arrow-right";
		}
		else
		{
			Holoville.HOTween.HOTween.To(exitPanel, 0.5f, "localPosition", new Vector3(0f, 367f));
			arrowSprite.spriteName = "arrow-left";
		}

		panelIsOut = ! panelIsOut;
	}

	#region RaidingFunctions
	/// <summary>
	/// Records whether this is a tutorial raid, then saves buildings and player info. No dark
	/// matter is spent here.
	/// </summary>
	void LoadRaid(bool isTutorial)
	{
		if (_database != null)
		{
			_database.GetComponent<ServerController>().isRaidingTutorial = isTutorial;
			_database.GetComponent<ServerController>().SaveBuildingsAndActors(true, false, true);
			_database.GetComponent<ServerController>().SavePlayerInfo();
		}
		else
		{
			_database = GameObject.Find("ServerController");
			_database.GetComponent<ServerController>().isRaidingTutorial = isTutorial;
			_database.GetComponent<ServerController>().SaveBuildingsAndActors(true, false, true);
			_database.GetComponent<ServerController>().SavePlayerInfo();
		}
	}

	/// <summary>
	/// Starting a raid drops the shield: it is reported inactive as of now, raidCost dark matter is
	/// spent, and the labels are refreshed.
	/// </summary>
	public void ChargeRaidCost()
	{
		isShielded = false;
		_database = GameObject.Find("ServerController");
		_database.GetComponent<ServerController>().ReportShieldActive(false, System.DateTime.UtcNow);
		ItemManager.Instance.SpendDarkMatter(raidCost);
		UpdateCurrency();
	}

	void CheckSale(bool isTutorial)
	{
		// Equal amounts pass: with 250 dark matter and raidCost 250, the raid loads.
		if (ItemManager.Instance.GetDarkMatter() >= raidCost)
		{
			LoadRaid(isTutorial);
		}
		else
		{
			// GameObject.Find only returns active objects, so a hidden existing panel is not found
			// here.
			needMore = GameObject.Find("NeedMorePanel");
			if (needMore == null)
			{
				SpawnNeedMore();
				// The camera is bound only on a fresh spawn.
				needMore.transform.GetChild(0).GetComponent<UIAnchor>().uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
			}
			// UpdateWindow is sent last, so the panel redraws with the purchase panel, currency
			// and cost already set.
			needMore.SendMessage("SetPurchasePanel", this.gameObject);
			needMore.SendMessage("SetCurrency", "Dark Matter");
			needMore.SendMessage("SetItemsCost", raidCost);
			needMore.SendMessage("UpdateWindow");
		}

		UpdateCurrency();
	}

	void SpawnNeedMore()
	{
		GameObject needMore2Spawn = (Resources.Load("HUD/NeedMorePanel") as GameObject);
		needMore = Instantiate(needMore2Spawn, Vector3.zero, Quaternion.identity) as GameObject;
		needMore.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		needMore.transform.localPosition = new Vector3(0f, 0f, -100f);
		needMore.transform.localScale = Vector3.one;
		// DontRequireReceiver lets children without a CheckParent method ignore the broadcast.
		needMore.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
		needMore.name = "NeedMorePanel";
	}
	#endregion

	void DisableTutorial()
	{
		// Caches the Tutorial-tagged object that the Exit button turns back on.
		tutorial = GameObject.FindGameObjectWithTag("Tutorial");
		if (tutorial != null)
		{
		}
	}

	void OpenSettings()
	{
		settingsPanel.SetActive(true);
	}
}
