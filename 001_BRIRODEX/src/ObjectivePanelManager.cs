/*
 * Drives the pause screen that shows the current level's map and objectives. Awake caches scene
 * objects and the music state, Start instantiates the level's map prefab under missionMap, and
 * OnDestroy removes it. UpdateWindow fills missionContainer once with one card per objective,
 * primary ones first, stacking them downward through nextLocation. HandleClick resumes play and
 * destroys the screen on Back, opens collectibles, toggles music, and runs a two-press abort that
 * first shows abortWindow and then leaves the level by a route chosen from the mission mode.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectivePanelManager : MonoBehaviour {
	
	public UILabel missionLabel;
    public Transform missionMap;
	public GameObject missionTemp;
	public GameObject missionContainer;
    public GameObject locationContainer;
    public GameObject topAnchor;
    public GameObject centerAnchor;
    public UIFont labelFont;
	
	/// <summary>
	/// Null when no ObjManager object is found; UpdateWindow uses it without a check.
	/// </summary>
	private ObjectiveManager objMan;
	private GameObject abilityPanel;
	private GameObject debugPanel;
	private GameObject hudPanel;
	private GameObject sideArmPanel;
    [SerializeField]
    private GameObject abortWindow;
    /// <summary>
    /// Y position for the next objective card; it starts at 0 and UpdateWindow sets it below each
    /// card it places.
    /// </summary>
    private float nextLocation = 0;
    private Material mapMat;
    private GameObject mapTexture;
    private GameObject mapObj;
    /// <summary>
    /// Music state read once in Awake; MusicButton passes its opposite to the music manager.
    /// </summary>
    private bool musicToggle;
	private List<Objective> objectivesToShow = new List<Objective>();
	// Use this for initialization
	
	void Awake()
	{
		GameObject manager = GameObject.Find("ObjManager");

		if(manager != null)
		{
			objMan = manager.GetComponent<ObjectiveManager>();
		}
	
		abilityPanel = GameObject.Find("AbilityPanel");
		debugPanel = GameObject.Find("DebugPanel");
		hudPanel = GameObject.Find("HUD");
		sideArmPanel = GameObject.Find("SideArmPanel");

        // Requires an object tagged Music that carries a MusicManager.
        musicToggle = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicManager>().GetMusicToggle();
	}
	
	void Start () {
        LoadMap();

        
	}

    /// <summary>
    /// For example, in Level 2-3 the second word is 2-3, so the prefab loaded is
    /// HUD/MissionMaps/Map_2-3. The instance's scale is saved before reparenting and restored
    /// after, keeping the prefab's own scale under missionMap.
    /// </summary>
    void LoadMap()
    {
        // Find and load map texture
        string map = Application.loadedLevelName.Split(' ')[1];

        mapTexture = Resources.Load("HUD/MissionMaps/Map_"+map) as GameObject;
        GameObject obj = Instantiate(mapTexture, Vector3.zero, Quaternion.identity) as GameObject;

        mapObj = obj;
        var scale = obj.transform.localScale;
        obj.transform.parent = missionMap;
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = scale;
    }
    void OnDestroy()
    {
        // The map instance is destroyed together with this panel.
        Destroy(mapObj);
    }
    void Update()
    {
    }
	
	/// <summary>
	/// Each non-optional objective moves to the front when the loop reaches it. The items before i
	/// shift right by one, so index i+1 is still the next unvisited one. For example, [A bonus, B
	/// primary, C primary] becomes [B, A, C] and then [C, B, A], so primaries come first in reverse
	/// order.
	/// </summary>
	public void ReorderObjectives()
	{
		for(int i = 0; i < objectivesToShow.Count; i++)
		{
			if(!objectivesToShow[i].IsOptional())
			{
                Objective tempRef = objectivesToShow[i];
				objectivesToShow.RemoveAt( i );
				objectivesToShow.Insert(0, tempRef);	
			}
		}
	}
	void HandleClick( string name ) {
        switch(name) {
            case "Back":
                // Back resumes time, enemies and camera following, advances the tutorial on a
                // CloseObjectives step, then strips sprite atlases and destroys this panel so
                // unused textures can be unloaded.
                Time.timeScale = 1f;

                GameObject.Find("Combat Manager").GetComponent<CombatManager>().ToggleEnemies(true);
                Camera.mainCamera.GetComponent<CameraFollow>().TogglePause(false);

                // Resume tutorial
                if (Application.loadedLevelName == "Level 1-1")
                {
                    GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");

                    if (tut != null)
                    {
                        TutorialManager managerTut = tut.GetComponent<TutorialManager>();

                        if (managerTut != null)
                        {
                            if (managerTut.GetCurrentStep().m_Action == TutorialStep.TutorialAction.CloseObjectives)
                            {
                                managerTut.NextPage();
                            }
                        }
                    }
                }


                // Prevent memory leak from pause menu; unload attached textures.

                UISprite[] uiSprites = gameObject.GetComponentsInChildren<UISprite>();

                for (int i = 0; i < uiSprites.Length; i++)
                {
                    uiSprites[i].atlas = null;
                    Destroy(uiSprites[i]);
                }

                Destroy(gameObject);
                Resources.UnloadUnusedAssets();

                break;
            case "Collectibles":
                LoadCollectiblesPanel();
                break;
            case "MusicButton":
                
                GameObject music = GameObject.FindGameObjectWithTag("Music");
                music.GetComponent<MusicManager>().ToggleMusic(!musicToggle);

                break;
            case "Close":
               
                // Close only hides the abort confirmation.
                abortWindow.SetActive(false);
                break;
            case "Abort":
                // Abort takes two presses: the first shows abortWindow, and a press while it is
                // showing leaves the level.
                if (abortWindow.activeSelf) // Abort completely
                {
                    // An active screen recording is stopped before leaving.
                    if (Kamcord.IsRecording())
                    {
                        Kamcord.StopRecording();
                    }
                    
                    Time.timeScale = 1f;
                    // These flags mark the exit on the MissionController as an abort back to
                    // mission select; battle mode clears the aborted flag again below.
                    GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>().goToMissionSelect = true;
                    GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>().aborted = true;

                    GameObject missionController = GameObject.Find("MissionController");

                    // Battle mode is recognised from the controller flag or from the scene name,
                    // and it returns to MissionScreen with the battle flag off.
                    if (missionController.GetComponent<MissionController>().m_bBattleMode ||
                        Application.loadedLevelName.Contains("Battlemode"))
                    {
                        missionController.GetComponent<MissionController>().m_bBattleMode = false;
                        GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>().aborted = false;

                        LoadManager.Instance.LoadScene( "MissionScreen", true);
                    }


                  

                    // Player is in Time Raid mode, go to Multiplayer Editor
                    else if (missionController.GetComponent<MissionController>().m_bTimeRaid ||
                        Application.loadedLevelName.Contains("MP"))
                    {
                        // Time raid mode, recognised by flag or by an MP scene name, leaves
                        // through the multiplayer editor route.
                        LoadManager.Instance.LoadSceneAndMPEditor();
                    }

                    else
                    {
                        // Regular missions report a mission update with false, then load
                        // MissionScreen. The exception is a tutorial manager whose level is not
                        // finished; in that case no scene is loaded here.
                        missionController.GetComponent<MissionController>().PostMissionUpdate(false);

                        GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");

                        if (tut != null)
                        {
                            TutorialManager managerTut = tut.GetComponent<TutorialManager>();

                            if (managerTut != null)
                            {
                                // Return to title if finished tutorial and player wants to abort later
                                if (managerTut.FinishedLevel())
                                {
                                    LoadManager.Instance.LoadScene("MissionScreen", true);
                                    Resources.UnloadUnusedAssets();
                                }
                            }
                            else
                            {
                                LoadManager.Instance.LoadScene("MissionScreen", true);
                            }
                        }

                        else
                        {
                            LoadManager.Instance.LoadScene("MissionScreen", true);
                        }
                    }
                }
                else // Open X button confirmation window
                {
                    // The confirmation opens outside the tutorial, or inside it once its level is
                    // finished or in battle mode; otherwise the press is ignored.
                    GameObject tut = GameObject.FindGameObjectWithTag("Tutorial");
                    GameObject missionController = GameObject.Find("MissionController");

                    if (tut != null)
                    {
                        if (tut.GetComponent<TutorialManager>().FinishedLevel())
                        {
                            abortWindow.SetActive(true);
                        }

                       
                        else if (missionController.GetComponent<MissionController>().m_bBattleMode)
                        {
                            abortWindow.SetActive(true);
                        }

                        // If tutorial, do nothing until player can abort   
                    }
                    else
                    {
                        abortWindow.SetActive(true);
                    }
                   
                }
               
              
                break;
        }
	}
    void LoadCollectiblesPanel()
    {
        // Instantiates the collectibles panel prefab under the HUD camera at unit scale; this
        // panel is not closed by it.
        GameObject panelPrefab = Resources.Load("HUD/CollectiblesPanel") as GameObject;
        GameObject panelObj = Instantiate(panelPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        panelObj.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
        panelObj.transform.localScale = Vector3.one;
    }
    void ShowVideoID(string videoID)
    {
        // Adds a card from the objective template under locationContainer and shows the given text
        // in its header.
        GameObject gObj = Instantiate(missionTemp, Vector3.zero, Quaternion.identity) as GameObject;
        gObj.transform.parent = locationContainer.transform;
        gObj.transform.localPosition = new Vector3(0, 0, -1);
        gObj.transform.localScale = Vector3.one;

        gObj.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

        UILabel header = gObj.transform.Find("Header").GetComponent<UILabel>();
        header.text = videoID;
    }
    void DebugObjectives()
    {
        // For Level 3-6 only, adds two header-only cards under locationContainer for each optional
        // objective, the second 35 units below the first. The first shows how many targets its
        // KillTargetsObj still lists. The second takes the font name of the label under
        // parentAnchor whose text is ELIMINATE ALL ENEMIES.
        foreach(Objective objective in objectivesToShow)
        {
            if(objective.IsOptional())
            {
                if (Application.loadedLevelName == "Level 3-6")
                {
                    GameObject mTemp = Instantiate(missionTemp, Vector3.zero, Quaternion.identity) as GameObject;
                    mTemp.transform.parent = locationContainer.transform;
                    mTemp.transform.localPosition = new Vector3(0, 0, -1);
                    mTemp.transform.localScale = Vector3.one;

                    mTemp.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

                    UILabel mH = mTemp.transform.Find("Header").GetComponent<UILabel>();
                    // Removing the Info child leaves only the header on the card.
                    Destroy(mTemp.transform.Find("Info").gameObject);

                    mH.text = "Enemies Remaining: " + objective.gameObject.GetComponent<KillTargetsObj>().targets.Count;
                    GameObject mTemp2 = Instantiate(missionTemp, Vector3.zero, Quaternion.identity) as GameObject;
                    mTemp2.transform.parent = locationContainer.transform;
                    mTemp2.transform.localPosition = new Vector3(0, -35, -1);
                    mTemp2.transform.localScale = Vector3.one;

                    mTemp2.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

                    UILabel mH2 = mTemp2.transform.Find("Header").GetComponent<UILabel>();
                    Destroy(mTemp2.transform.Find("Info").gameObject);

	
	        		GameObject parent = GameObject.Find("parentAnchor");
	        		
	        		// For all children in the canvas object
	        		foreach(Transform child in parent.transform)
	        		{
	        			UILabel label = child.transform.Find("ObjectiveText").GetComponent<UILabel>();
	        			
	        			// If the enemy name matches, update the object name
	        			if(label.text == "ELIMINATE ALL ENEMIES")
	        			{
                            mH2.text = label.font.name;
	        			}
	        		}
	        	}
            }
        }
    }
	
    public void UpdateWindow()
    {
        // Stop if we've already created objective cards
        if (missionContainer.transform.childCount > 0)
        {
            return;
        }

        // For example, Level 2-3 splits into 2 and 3 and shows World 2, Mission 3; a second word
        // starting with Arena shows Battle Arena instead. ToInt16 drops leading zeros, so 02 shows
        // as 2.
        string currLevel = Application.loadedLevelName;
        string[] levelArray = currLevel.Split(' ');
        string[] cleanLevel = levelArray[1].Split('-');
        // Turn level into world/mission label
        if (cleanLevel[0] != "Arena")
        {
            int world = System.Convert.ToInt16(cleanLevel[0]);
            int mission = System.Convert.ToInt16(cleanLevel[1]);

            missionLabel.text = "World " + world + ", Mission " + mission;
        }
        else
        {
            missionLabel.text = "Battle Arena";
        }

       
		// Populate missionContainer with Objectives

        if (GameObject.Find("MissionController").GetComponent<MissionController>().m_bBattleMode)
        {
            // In battle mode only the label is set, and no objective cards are created.
            return;
        }
		// First - reorganize objectives so mandatory ones are first
		objectivesToShow = objMan.objectiveList;

	
		
		// objectivesToShow now refers to the manager's own list, so this reordering also reorders
		// objMan.objectiveList.
		ReorderObjectives();
		
		int i = 0;


		foreach(Objective objective in objectivesToShow)
		{
			GameObject objectiveItem = Instantiate( missionTemp, Vector3.zero, Quaternion.identity ) as GameObject;
			objectiveItem.transform.parent = missionContainer.transform;
			// Each card goes at the running nextLocation and gets unit scale after reparenting.
			objectiveItem.transform.localPosition = new Vector3(0,nextLocation,-1);
			
			objectiveItem.transform.localScale = Vector3.one;
			
			// Lets template children that handle CheckParent react to their new parent.
			objectiveItem.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);

            // Bonus objectives get an orange header and primary ones a green header; both show the
            // objective name in Info.
            if (objective.IsOptional())
            {
                var header = objectiveItem.transform.Find("Header").GetComponent<UILabel>();
                header.text = "Bonus Objective";
                header.color = new Color(1,0.5f,0,1);

                var info = objectiveItem.transform.Find("Info").GetComponent<UILabel>();
                info.text = objective.objectiveName;

                Vector2 objectSize = info.font.CalculatePrintedSize(info.processedText, true, UIFont.SymbolStyle.Colored);

                // The next card starts 10 units below this card's text. For example, Info at local
                // y -20 on a card at 0, with scale.y 20 and a printed height of 2, gives -20 + 0 -
                // 40 - 10 = -70.
                nextLocation = info.transform.localPosition.y + objectiveItem.transform.localPosition.y - info.transform.localScale.y * objectSize.y - 10;
            }
            else
            {
                var header = objectiveItem.transform.Find("Header").GetComponent<UILabel>();
                header.text = "Primary Objective";
                header.color = new Color(0, 0.75f, 0, 1);

                var info = objectiveItem.transform.Find("Info").GetComponent<UILabel>();
                info.text = objective.objectiveName;

                Vector2 objectSize = info.font.CalculatePrintedSize(info.processedText, true, UIFont.SymbolStyle.Colored);

                nextLocation = info.transform.localPosition.y + objectiveItem.transform.localPosition.y - info.transform.localScale.y * objectSize.y - 10;
            }
			i++;
		}
	}
}
