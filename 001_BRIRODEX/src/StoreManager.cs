/*
 * Runs the store screen that sits between mission selection and squad setup. Button clicks arrive
 * by name in HandleClick, which first checks any TutorialManager found by the "Tutorial" tag and
 * then toggles the nav, header, back button and one of five item panels. The MissionController
 * object found by name picks the route on Start and on Back: time raids and returning AR demos go
 * straight to squad setup, and Back with the nav showing loads the mission screen. The beenToSquad
 * flag lets later "Next" clicks reactivate squad setup without its entry animation or the review
 * prompt.
 */
using UnityEngine;


public class StoreManager : MonoBehaviour 
{
	/// <summary>
	/// OpenMainNav and DisableMainNav hide all five of these, and each Open method shows one of
	/// them.
	/// </summary>
	public UIPanel treasurePanel;
	public UIPanel guardiansPanel;
	public UIPanel weaponsPanel;
	public UIPanel boostsPanel;
	public UIPanel specialsPanel;
	
	public GameObject mainNav;
	public GameObject headerTitle;
	public UILabel header;
	public GameObject charPanel;
	public GameObject backBtn;
	public GameObject optionsBtn;
	
	/// <summary>
	/// The screen this store hands off to. Each forward route activates it and sends it
	/// UpdateCurrency before this object deactivates itself.
	/// </summary>
	public SquadSetupManager squadSetup;
	
	/// <summary>
	/// UpdateCurrency writes these labels from ItemManager. Nothing in this class writes goldBar or
	/// orbBar.
	/// </summary>
	public UILabel     tgLabel;
	public UILabel     dmLabel;
	public UILabel     goldLabel;
	public UIFilledSprite goldBar;
	public UIFilledSprite orbBar;

	/// <summary>
	/// False until OpenSquadScreen runs or SetBeenToSquad sets it. In the "Next" case it chooses
	/// between the full squad entry and a quick reactivation.
	/// </summary>
	private bool beenToSquad;

	public void SetBeenToSquad(bool state)
	{
		beenToSquad = state;
	}
	
	/// <summary>
	/// Dispatches on the clicked button's name. In every case that opens a section or options, a
	/// TutorialManager whose FinishedLevel() is false makes the click return early. When no object
	/// carries the Tutorial tag, the click always goes through.
	/// </summary>
	void HandleClick( string name )
	{
		// Looked up once per click and null outside tutorial scenes, so every case checks it
		// before use.
		GameObject tutorialGO = GameObject.FindGameObjectWithTag("Tutorial");

		switch( name )
		{
			case "Next":
				
				// If any section panel other than boosts is open, Next moves back instead of
				// forward. In a time raid it jumps to squad setup, and otherwise it returns to the
				// main nav. The early return also skips the tutorial advance below.
				if(treasurePanel.gameObject.activeSelf ||
				   guardiansPanel.gameObject.activeSelf||
				   weaponsPanel.gameObject.activeSelf ||
				   specialsPanel.gameObject.activeSelf)
				{
					if(GameObject.Find("MissionController").GetComponent<MissionController>().m_bTimeRaid)
					{
						treasurePanel.gameObject.SetActive(false);
						squadSetup.gameObject.SetActive(true);
						gameObject.SetActive(false);
					}
					else
					{
						OpenMainNav();
					}
					return;
				}
				// From the main nav, the first visit goes through OpenSquadScreen with its review
				// prompt and animation. Later visits only reactivate squad setup and ask its
				// children to refresh their items.
				if(!beenToSquad)
				{
					OpenSquadScreen();
				}
				else
				{
					squadSetup.gameObject.SetActive(true);
					squadSetup.SendMessage("UpdateCurrency");
					// DontRequireReceiver stops Unity from logging an error for children that have
					// no SetUpdateItems handler.
					squadSetup.BroadcastMessage("SetUpdateItems", true, SendMessageOptions.DontRequireReceiver);
					gameObject.SetActive(false);
				}
				
				if(GameObject.Find("NeedMorePanel") != null)
				{
					GameObject.Find("NeedMorePanel").SendMessage("ClosePanel");
				}
				
				if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						// Leaving the store advances the tutorial only at these three steps. At
						// any other step the tutorial stays where it is.
						if(tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenPremission ||
						tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenAbility ||
						tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenStore)
						{
							tutorialManager.NextPage();
						}						
					}
				}
				
				break;
				
			case "Back":
				if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						// During these steps, and during the five squad and shotgun steps below,
						// Back returns without doing anything.
						if(tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenPremission ||
						tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenAbility ||
						tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenStore)
						{
							return;
						}
						
						if(tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.LoadingSquad ||
						   tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.OpenWeapon ||
						   tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.BuyShotGun ||
						   tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PromptShotGun ||
						   tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.EquipShotGun)
						{
							return;
						}
					}
				}
				
				// With the nav showing, Back leaves the store through ClosePanel. From inside a
				// section, Back returns to the nav.
				if(mainNav.activeSelf)
				{
					ClosePanel();
				}
				else
				{
					OpenMainNav();
				}
				break;
				
				case "Store":
					if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						if(!tutorialManager.FinishedLevel())
						{
							return;
						}
					}
				}
				
					// Opens treasures only when they aren't already shown. The "Treasures" case
					// below always reopens and refreshes them.
					if(!treasurePanel.gameObject.activeSelf)
					{
						OpenTreasures();
					}
					
					break;
					
				case "Weapons":
					if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						if(!tutorialManager.FinishedLevel())
						{
							return;
						}
					}
				}
				
					OpenWeapons();
					break;
					
				case "TimeGuardians":
					if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						if(!tutorialManager.FinishedLevel())
						{
							return;
						}
					}
				}
				
					OpenGuardians();
					break;
					
				case "Boosts":
					break;
					
				case "Treasures":
					if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						if(!tutorialManager.FinishedLevel())
						{
							return;
						}
					}
				}
				
					OpenTreasures();
					break;
					
				case "Specials":
					if(tutorialGO != null)
				{
					var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
					
					if(tutorialManager != null)
					{
						if(!tutorialManager.FinishedLevel())
						{
							return;
						}
					}
				}
				
					OpenSpecials();
					break;
				// Logs first, then applies the same tutorial gate as the section buttons before
				// creating the settings panel.
				case "Options":
					Debug.Log("Pressed Options");
					if(tutorialGO != null)
					{
						var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
						
						if(tutorialManager != null)
						{
							if(!tutorialManager.FinishedLevel())
							{
								return;
							}
						}
					}
					OpenOptions();
					break;
		}
	}
	
	/// <summary>
	/// Copies the gold, dark matter and time gem counts from ItemManager into the three labels as
	/// plain integers. It runs on Start and before treasures open, and the treasure components call
	/// it through SendMessage("UpdateCurrency").
	/// </summary>
	public void UpdateCurrency()
	{
		int gold = ItemManager.Instance.GetGold();
		int goldCapacity = ItemManager.Instance.GetCapacity( true );
		
		float goldPercent = ((float) gold/ (float)goldCapacity);
		
		int darkMatter = ItemManager.Instance.GetDarkMatter();
		int darkMatterCapacity = ItemManager.Instance.GetCapacity( false );
		
		float darkPercent = ((float) darkMatter/ (float)darkMatterCapacity);
		
		goldLabel.text = $"{gold}";
		dmLabel.text = $"{darkMatter}";
		tgLabel.text = $"{ItemManager.Instance.GetTimeGems()}";
	}
	/// <summary>
	/// Chooses the entry route once. A returning AR demo or a time raid goes straight to squad
	/// setup and returns. Only the normal route fills the currency labels, scales the nav and
	/// advances the tutorial.
	/// </summary>
	void Start() 
	{
		MissionController missionController = GameObject.Find("MissionController").GetComponent<MissionController>();
		
		if(missionController.isARDemo && missionController.isReturning)
		{
			OpenSquadScreen();
			gameObject.SetActive(false);
			return;
		}
		
		if(missionController.m_bTimeRaid)
		{
			GameObject mpTutorialGO = GameObject.Find("MPTutorialManager");
			if(mpTutorialGO != null)
			{
				// Advances the multiplayer tutorial only when it is waiting on squad selection,
				// and does this before the squad screen opens.
				if(mpTutorialGO.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.LoadSquadSelect)
				{
					mpTutorialGO.GetComponent<MPTutorialManager>().NextPage();
				}
			}
			
			OpenSquadScreen();
			return;
		}
		
		UpdateCurrency();
		gameObject.SetActive(true);
		
		Debug.Log(GameObject.Find( "UI Root (2D)" ).GetComponent<UIRoot>().manualHeight);
		// A UI root with a manual height of 640 shrinks the nav to 90% in x and y.
		if(GameObject.Find( "UI Root (2D)" ).GetComponent<UIRoot>().manualHeight == 640)
		{
			mainNav.transform.localScale = new Vector3(0.9f, 0.9f, 0.0f);
		}
		
		GameObject tutorialGO = GameObject.FindGameObjectWithTag("Tutorial");
		if(tutorialGO != null)
		{
			var tutorialManager = tutorialGO.GetComponent<TutorialManager>();
			
			if(tutorialManager != null)
			{
				// Reaching the store completes the LoadingSquad tutorial step.
				if(tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.LoadingSquad)
				{
					tutorialManager.NextPage();
				}
			}
		}
		
	}
	
	void Update() 
	{
		
	}
	
	/// <summary>
	/// Leaves the store for the mission screen. In battle mode it clears that flag before loading.
	/// Outside battle mode and outside a time raid, it sets goToMissionSelect before loading. A
	/// time raid that isn't in battle mode loads nothing.
	/// </summary>
	void ClosePanel()
	{
		MissionController missionController = GameObject.Find("MissionController").GetComponent<MissionController>();
		if(missionController.m_bBattleMode)
		{
			missionController.m_bBattleMode = false;
			LoadManager.Instance.LoadScene( "MissionScreen", true );
		}
		else if(!missionController.m_bTimeRaid)
		{
			missionController.goToMissionSelect = true;
			LoadManager.Instance.LoadScene( "MissionScreen", true );
		}
	}
	
	/// <summary>
	/// Shows squad setup with its entry animation. The rate popup appears at most once: when the
	/// level to load is "Level 1-3" and AskedForReview reads 0 (an unset key reads as 0). Setting
	/// the pref to 1 and saving it keeps the popup from repeating.
	/// </summary>
	void OpenSquadScreen()
	{
		GameObject missionController = GameObject.Find("MissionController");
		
		int reviewOpen = PlayerPrefs.GetInt("AskedForReview");
		
		if(missionController.GetComponent<MissionController>().levelToLoad == "Level 1-3" && reviewOpen == 0)
		{
			GameObject obj; 
			obj = Object.Instantiate(Resources.Load("HUD/RateAppPopup")) as GameObject; 
			// Parenting to the HUD camera and resetting the local scale makes the popup render in
			// the HUD at its prefab size.
			obj.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
			obj.transform.localScale = Vector3.one;
			
			PlayerPrefs.SetInt("AskedForReview", 1);
			PlayerPrefs.Save();
		}
		
		squadSetup.gameObject.SetActive(true);
		squadSetup.gameObject.SendMessage("UpdateCurrency");
		charPanel.SendMessage("SetUpdateItems", true);
		squadSetup.SendMessage("AnimateIn", charPanel.transform);
		gameObject.SetActive(false);
		// Setting this here sends later "Next" clicks down the quick reactivation path.
		beenToSquad = true;
	}
	
	/// <summary>
	/// Each section opener follows one pattern: hide the nav, header and back button, show one
	/// panel, and ask it to refresh through UpdateItems. OpenGuardians also hides the options
	/// button, and only OpenMainNav shows that button again.
	/// </summary>
	void OpenWeapons()
	{
		mainNav.SetActive(false);
		headerTitle.SetActive(false);
		backBtn.SetActive(false);
		weaponsPanel.gameObject.SetActive(true);
		weaponsPanel.SendMessage("UpdateItems");
	}
	
	void OpenSpecials()
	{
		mainNav.SetActive(false);
		headerTitle.SetActive(false);
		backBtn.SetActive(false);
		specialsPanel.gameObject.SetActive(true);
		specialsPanel.SendMessage("UpdateItems");
	}
	
	void OpenGuardians()
	{
		optionsBtn.SetActive(false);
		
		mainNav.SetActive(false);
		headerTitle.SetActive(false);
		backBtn.SetActive(false);
		guardiansPanel.gameObject.SetActive(true);
		guardiansPanel.SendMessage("UpdateItems");
	}
	
	void OpenBoosts()
	{
		mainNav.SetActive(false);
		headerTitle.SetActive(false);
		backBtn.SetActive(false);
		boostsPanel.gameObject.SetActive(true);
		boostsPanel.SendMessage("UpdateItems");
	}
	
	/// <summary>
	/// Entry point for other screens. It records returnUI, so closing the treasure panel
	/// reactivates that UI instead of the main nav. It also passes this store object as the object
	/// to deactivate on close. Unlike the parameterless overload, it sends no UpdateItems.
	/// </summary>
	public void OpenTreasures( GameObject returnUI )
	{
		UpdateCurrency();
		DisableMainNav();
		backBtn.SetActive(false);
		treasurePanel.gameObject.SetActive(true);
		treasurePanel.GetComponent<TreasuresStore>().SetReturnUI(returnUI);
		treasurePanel.GetComponent<TreasuresStore>().DisableUI(gameObject);
	}
	
	void OpenTreasures()
	{
		UpdateCurrency();
		DisableMainNav();
		backBtn.SetActive(false);
		treasurePanel.gameObject.SetActive(true);
		treasurePanel.SendMessage("UpdateItems");
	}
	
	/// <summary>
	/// Restores the top-level store view and hides all five panels. TreasuresStore.ClosePanel also
	/// reaches it by BroadcastMessage.
	/// </summary>
	public void OpenMainNav()
	{
		optionsBtn.SetActive(true);
		backBtn.SetActive(true);
		mainNav.SetActive(true);
		headerTitle.SetActive(true);
		guardiansPanel.gameObject.SetActive(false);
		boostsPanel.gameObject.SetActive(false);
		weaponsPanel.gameObject.SetActive(false);
		treasurePanel.gameObject.SetActive(false);	
		specialsPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Hides the nav, header and all five panels but shows the back button, leaving the caller to
	/// show what it needs.
	/// </summary>
	public void DisableMainNav()
	{
		backBtn.SetActive(true);
		mainNav.SetActive(false);
		headerTitle.SetActive(false);
		guardiansPanel.gameObject.SetActive(false);
		boostsPanel.gameObject.SetActive(false);
		weaponsPanel.gameObject.SetActive(false);
		treasurePanel.gameObject.SetActive(false);	
		specialsPanel.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Every call creates a new settings panel from Resources. The panel is parented under the HUD
	/// camera at its origin with unit scale.
	/// </summary>
	public void OpenOptions()
	{
		GameObject settingsPanel    = Resources.Load( "HUD/SettingsPanel" ) as GameObject;
		GameObject settingsPanelGO  = Instantiate( settingsPanel, Vector3.zero, Quaternion.identity ) as GameObject;
		
		settingsPanelGO.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
		settingsPanelGO.transform.localPosition = Vector3.zero;
		settingsPanelGO.transform.localScale = Vector3.one;
	}
}
