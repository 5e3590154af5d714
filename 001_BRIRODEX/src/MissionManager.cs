/*
 * Runs a mission-select screen. Missions added through AddMission are shown by index on the marker
 * objects in the missions array. UpdateMissions places each marker and unlocks it when the
 * previous mission in the same chapter is completed in MissionController, or when unlockAll is
 * set. Clicks arrive by name in HandleClick. Selecting a marker goes through SelectMission into
 * LoadMissionInfo, which fills the info labels and hands the current and next scene to
 * MissionController. Play copies the matching mission's settings and the checked difficulty into
 * MissionController before loading the squad setup scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionManager : MonoBehaviour
{	
	/// <summary>
	/// Data record for one mission. sceneToload is read as a word, a space, then "chapter-number",
	/// as in "Level 1-1", so Split(' ')[1] gives "1-1".
	/// </summary>
	public class Mission
	{		
		public string missionTitle;
		public string sceneToload;
		public string objective1;
		public string objective2;
		public int squadSize;		
		/// <summary>
		/// The only constructor always overwrites this default.
		/// </summary>
		public int squadLock = 2;
		public int missNum;
		public int xLoc;
		public int yLoc;
		public string commLink;
		public bool isComplete;
		/// <summary>
		/// Entries are named "Kind_rest" and the whole entry is a PlayerPrefs key, so a present key
		/// marks that collectible as found. Only the Chrono and Scroll kinds are counted.
		/// </summary>
		public List<string> collectibles = new List<string> ();
		
		public Mission(string scene,string title, string obj1, string obj2, string comm, int _squadSize, int _squadLock, int _missNum, int _xLoc, int _yLoc, bool completed)
		{
			sceneToload = scene;
			missionTitle = title;
			objective1 = obj1;
			objective2 = obj2;
			commLink = comm;
			squadSize = _squadSize;
			squadLock = _squadLock;
			missNum = _missNum;
			xLoc = _xLoc;
			yLoc = _yLoc;
			isComplete = completed;
		}
	}
	
	public GameObject levelSelect;
	/// <summary>
	/// Marker i shows missionsList[i]; each marker's parent carries its position and click
	/// collider. SelectMission parses names of the form "Mission_n_Marker".
	/// </summary>
	public GameObject[] missions;
	
	public Transform missionInfo;
	public UILabel missionTitle;
	public UILabel squadSize;
	public UILabel missionNumber;
	public UISprite currentSelectedMarker;
	public UILabel chronoCount;
	public UILabel ninjaScrolls;
	
	
	public GameObject defaultMarker;
	
	public bool	unlockAll;
	
	
	public GameObject collectiblesPanel;
	
	private string preUnlockCompleted;
	
	/// <summary>
	/// Zero-based index into missionsList of the mission currently shown. It is shared by
	/// SelectMission and LoadMissionInfo.
	/// </summary>
	private int missionNum;
	
	private MissionController missionCon;
	
	public GameObject	backButton;
	public GameObject	playButton;
	
	
	public List<Mission> missionsList = new List<Mission>();

	void OnEnable()
	{
		playButton.SetActive(true);
		backButton.SetActive(true);
	}

	void OnDisable()
	{
		playButton.SetActive(false);
		backButton.SetActive(false);	
	}

 	void Awake()
	{
		missionCon = GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		
		// PlayerPrefs.GetInt returns 0 for a missing key, so a first run checks Easy; the values
		// 0, 1 and 2 match SetEasy, SetNormal and SetHard.
		int storedDifficulty = PlayerPrefs.GetInt("Difficulty");
        UICheckbox[] diffCheckboxes = GameObject.Find( "Checkboxes" ).GetComponentsInChildren<UICheckbox>();

		foreach(UICheckbox cb in diffCheckboxes)
		{
			if (cb.name.Contains("Easy"))
			{
				if (storedDifficulty == 0)
					cb.isChecked = true;
				else
					cb.isChecked = false;
			}
			else if (cb.name.Contains("Normal"))
			{
				if (storedDifficulty == 1)
					cb.isChecked = true;
				else
					cb.isChecked = false;
			}
			else if (cb.name.Contains("Hard"))
			{
				if (storedDifficulty == 2)
					cb.isChecked = true;
				else
					cb.isChecked = false;
			}
		}
	}

	/// <summary>
	/// Returns the new mission's index, e.g. 2 after two earlier additions, which is also the slot
	/// of its marker in missions.
	/// </summary>
	public int AddMission(string scene,string title, string obj1, string obj2, string comm, int squadSize, int squadLock, int missNum, int xLoc, int yLoc, bool completed)
	{		
		Mission newMission = new Mission(scene,title, obj1, obj2, comm, squadSize, squadLock, missNum, xLoc, yLoc, completed);		
		missionsList.Add(newMission);
		
		return missionsList.Count - 1;
	}
	
	public void UnlockAllMissions(bool missionState)
	{
		// UpdateMissions is rerun so the flag takes effect on the markers at once.
		unlockAll = missionState;
		
		UpdateMissions();
	}
	
	public void ClearMissions()
	{
		missionsList.Clear();
		foreach(GameObject go in missions)
		{
			// Only the markers are hidden; UpdateMissions later reactivates parents, while markers
			// come back only through ActivateMission.
			go.SetActive(false);
		}
			
	}
	
	public void UpdateMissions()
	{
		foreach(GameObject go in missions)
		{
			// Every parent is switched on first, then slots past missionsList.Count are switched
			// off again in the loop.
			go.transform.parent.gameObject.SetActive(true);
		}

		for(int i = 0; i < missions.Length; i++)
		{
			if (i < missionsList.Count)
			{			
				if (CheckMissionUnlocked(missionsList[i].sceneToload.Split(' ')[1]) || unlockAll)
				{
					ActivateMission(i);
				}
				else
				{
					// A locked mission is not activated here; it only loses its click collider.
					missions[i].transform.parent.collider.enabled = false;
				}
				
				missions[i].transform.parent.localPosition = new Vector3(missionsList[i].xLoc, missionsList[i].yLoc, 0);
			}
			
			else
			{
				missions[i].transform.parent.gameObject.SetActive(false);
			}
		}
	}
	
	private bool CheckMissionUnlocked(string mission)
	{
		// For "2-3" this checks whether "2-2" is completed; any mission numbered "1" opens its
		// chapter. The input needs a '-' followed by an integer.
		string[] parsedMissionNum = mission.Split('-');
		
		if (parsedMissionNum[1] == "1")
		{
			return true;
		}				
		//if the previous mission has been completed, this one unlocks
		else if (missionCon.HasBeenCompleted(parsedMissionNum[0] + "-" + (int.Parse(parsedMissionNum[1]) - 1)))
		{

			return true;
		}
		
		return false;
	}
	
	private void Start()
	{
		StartCoroutine(MissionLoad());	
	}
	
	private System.Collections.IEnumerator MissionLoad()
	{
		// Waiting to the end of the frame lets the Start calls of other objects in this frame run
		// before the saved mission is read.
		yield return new WaitForEndOfFrame();
		
		if (missionCon.currentMission != string.Empty)
		{
			missionCon.PreLoadMission();
		}
		else
		{
			// With no current mission stored, the screen falls back to the first mission of
			// chapter 1.
			LoadMissionInfo("Level 1-1", 0);
			SelectMission("Mission_1");
		}
	}
	
	public void SetEasy(bool isSet)
	{
		Debug.Log("Easy");
		// Unchecking also calls this, so false is ignored and only the newly checked box writes
		// the setting.
		if (!isSet) return;
		Debug.Log("Set Easy");
		PlayerPrefs.SetInt("Difficulty", 0);
		PlayerPrefs.Save();
	}
	
	public void SetNormal(bool isSet)
	{
		Debug.Log("Normal");
		if (!isSet) return;
		Debug.Log("Set Normal");
		PlayerPrefs.SetInt("Difficulty", 1);
		PlayerPrefs.Save();
	}
	
	public void SetHard(bool isSet)
	{
		Debug.Log("Hard");
		if (!isSet) return;
		Debug.Log("Set Hard");
		PlayerPrefs.SetInt("Difficulty", 2);
		PlayerPrefs.Save();
	}
	
	public void SelectMission(string name)
	{
		currentSelectedMarker.spriteName = "missionMarker";
		
		// The previous marker's number comes from its name: "Mission_3_Marker" gives index 2,
		// whose completion picks its restored sprite.
		if(missionsList[int.Parse(currentSelectedMarker.name.Split('_')[1]) - 1].isComplete)
		{
			currentSelectedMarker.spriteName = "complete";
		}

		GameObject newMarker = null;
		
		for(int i = 0; i < missions.Length; i++)
		{
			// Accepts either a button name such as "Mission_2" or a full marker name.
			if (!name.Contains("_Marker"))
			{
				if(missions[i].name == name + "_Marker")
				{
					newMarker = missions[i];
					break;
				}
			}
			else
			{
				if (missions[i].name == name)
				{					
					newMarker = missions[i];
					break;
				}
			}
		}
		
		if (newMarker == null)
		{			
			// With no match, currentSelectedMarker is left unchanged, so the previous marker is
			// marked selected again.
			newMarker = defaultMarker;

		}
		else
		{
			currentSelectedMarker = newMarker.GetComponent<UISlicedSprite>();
		}		
		
		currentSelectedMarker.spriteName = "missionSelected";	
			
		// "Mission_4" yields 4, stored as index 3.
		missionNum = int.Parse(name.Split('_')[1]);
		missionNum--;
		
		LoadMissionInfo(string.Empty, missionNum);
	}

	private void HandleClick(string name)
	{
		GameObject curTutorial = GameObject.FindGameObjectWithTag("Tutorial");
		
		// While the tutorial waits for Back, every other click is dropped.
		if (curTutorial != null && curTutorial.GetComponent<TutorialManager>().GetCurrentStep().m_Action == TutorialStep.TutorialAction.SelectBack)
		{
			if (name != "Back" && name != "QuitTutorial")
			{
				return;
			}
		}
		
		if (name == "btn_Play")
		{
			// Settings must reach MissionController before the squad setup scene loads.
			PopulateMissionInfo();
			
			if (curTutorial != null)
			{
				TutorialManager tutManager = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<TutorialManager>();
				if (tutManager != null && tutManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.HitPlay)
				{
					tutManager.NextPage();
				}
			}
			LoadManager.Instance.LoadScene("SquadSetup", true);
		}
		else if (name.Contains("Mission"))
		{
			// "Mission_2_Marker" also contains "Mission", so clicks on markers land here.
			if (curTutorial == null || curTutorial.GetComponent<TutorialManager>().FinishedLevel())
			{
				SelectMission(name);
			}
		}
		else if (name == "Back")
		{
			if(curTutorial == null || curTutorial.GetComponent<TutorialManager>().FinishedLevel())
			{
				
				// The first marker is selected again so the next visit starts from mission 1.
				currentSelectedMarker = GameObject.Find("Mission_1_Marker").GetComponent<UISlicedSprite>();
				
				missionCon.goToMissionSelect = false;
				missionCon.completedMission = false;
				
				gameObject.SetActive(false);
				levelSelect.gameObject.SetActive(true);
				LevelSelectManager lvlSelect = levelSelect.GetComponent<LevelSelectManager>();
				lvlSelect.LoadChapterInfo();
				
				// "Level 3-1" in the first mission gives chapter 3, passed as index 2.
				lvlSelect.SelectCurrentChapter(int.Parse(missionsList[0].sceneToload.Split(' ')[1].Split('-')[0]) - 1);
			}
			
			if (curTutorial != null && curTutorial.GetComponent<TutorialManager>().GetCurrentStep().m_Action == TutorialStep.TutorialAction.SelectBack)
			{
				curTutorial.GetComponent<TutorialManager>().NextPage();
			}
		}
		else if (name == "QuitTutorial")
		{
			GameObject quitTut = GameObject.Find("QuitTutorial");
			
			Destroy(quitTut);
			
			//end the current tutorial
			GameObject Tutorial = GameObject.FindGameObjectWithTag("Tutorial");
			if (Tutorial != null)
			{
				TutorialManager tutManager = Tutorial.GetComponent<TutorialManager>();
				if(tutManager != null)
				{
					tutManager.EndTutorial();
					Resources.UnloadUnusedAssets();
				}
			}
			
			// Leaving the tutorial opens every mission.
			UnlockAllMissions(true);
		}
		else if (name == "Collectibles")
		{
			if(curTutorial == null || curTutorial.GetComponent<TutorialManager>().FinishedLevel())
			{
				LoadCollectiblesPanel();		
			}
		}
	}
	
	
	
	private void ActivateMission(int index)
	{

		GameObject mission = missions[index];		
		mission.SetActive(true);
		
		// Compares the "chapter-number" part, e.g. "1-2", against MissionController's completion
		// record.
		if(missionCon.HasBeenCompleted(missionsList[index].sceneToload.Split(' ')[1]))
		{
			mission.GetComponent<UISprite>().spriteName = "complete";
		}
		else
		{			
			mission.GetComponent<UISprite>().spriteName = "missionMarker";
		}
		
		mission.transform.parent.collider.enabled = true;	
		
	} //ActivateMission
	
	private void SlideInfoIn()
	{
		// Completes any running tweens first, then moves the panel to local zero over one second.
		if (missionInfo.position != Vector3.zero)
		{
			Holoville.HOTween.HOTween.Complete();			
			Holoville.HOTween.HOTween.To(missionInfo, 1, "localPosition", Vector3.zero);
		}
	}
	
	//Populates mission controller to set up level loading
	public void LoadMissionInfo(string mission, int m_Value)
	{
		// A scene name that matches nothing leaves index 0.
		missionNum = 0;
		
		if (mission != string.Empty)
		{
			for(int i = 0; i < missionsList.Count; i++)
			{	
				if(missionsList[i].sceneToload == mission)
				{
					missionNum = i;
					break;
				}						
			}
		}
		else
		{
			missionNum = m_Value;
		}
		
		int objectiveCount = 1;
		int squadOffset = 154;
		int squadAdjust = 10;
				
		// SelectMission("Mission_1") calls back into this method and leaves the shared missionNum
		// at 0, so the rest of this call fills in the first mission.
		if (missionNum >= missionCon.chapterMissions)
		{
			missionNum = 1;
			SelectMission("Mission_1");
		}
		
		// A title measuring more than one unit high is shrunk to scale 24.
		if(missionTitle.font.CalculatePrintedSize(missionsList[missionNum].missionTitle, true, UIFont.SymbolStyle.None).y > 1)
		{						
			missionTitle.transform.localScale = new Vector3(24, 24,0);
		}

		missionTitle.text = missionsList[missionNum].missionTitle;
		missionNumber.text = "Mission " + missionsList[missionNum].missNum + ":";
		
		
		// For the last mission the next scene is passed as empty.
		if (missionNum + 1 < missionsList.Count)
			missionCon.SaveMissionInfo(missionsList[missionNum].sceneToload, missionsList[missionNum + 1].sceneToload);
		else
			missionCon.SaveMissionInfo(missionsList[missionNum].sceneToload, string.Empty);
		
		
		squadSize.text = missionsList[missionNum].squadSize.ToString();
		
        
		// Set objectives
		foreach( string strObj in new string[] { missionsList[missionNum].objective1, missionsList[missionNum].objective2 })
		{
			// Objectives go to labels found by name, Objective_1 then Objective_2.
			UILabel lblObjective = GameObject.Find( "Objective_" + objectiveCount ).GetComponent<UILabel>();
			lblObjective.text = strObj;
			
			objectiveCount++;
		}
		
		int chrono_total = 0;
		int chronosFound = 0;
		int scroll_total = 0;
		int scrollsFound = 0;
		
		// Reset first, then set if any Chrono in this mission has no saved key.
		missionCon.chronoNotFound = false;
		
		foreach(string collectStr in missionsList[missionNum].collectibles)
		{
			string cStr = collectStr.Split('_')[0];
			switch(cStr)
			{
				case "Chrono":
					chrono_total++;
					if (PlayerPrefs.HasKey(collectStr))
						chronosFound++;
					else
						missionCon.chronoNotFound = true;
					break;
				case "Scroll":
					scroll_total++;
					if (PlayerPrefs.HasKey(collectStr))
						scrollsFound++;
					break;
			}
		}
		
		// Shown as found over total, e.g. "1/3".
		ninjaScrolls.text = "" + scrollsFound + "/" + scroll_total;
		
		chronoCount.text = "" + chronosFound + "/" + chrono_total;
		
	} //LoadMissionInfo

	private void PopulateMissionInfo()
	{			
		// The mission is found again by its shown title; the first mission with that title
		// supplies the settings.
		missionCon.levelTitle = missionTitle.text;
		
		for(int i = 0; i < missionsList.Count; i++)
		{
			if(missionsList[i].missionTitle == missionTitle.text)
			{
				missionCon.commLinkText = missionsList[i].commLink;
				missionNumber.text = "Mission " + missionsList[i].missNum + ":";
				missionCon.levelToLoad = missionsList[i].sceneToload;
				missionCon.squadSize = missionsList[i].squadSize;
				missionCon.numCharsAllowed = missionsList[i].squadLock;
				
				break;
			}						
		}
        // set difficulty
        UICheckbox[] diffCheckboxes = GameObject.Find( "Checkboxes" ).GetComponentsInChildren<UICheckbox>();
        foreach( UICheckbox cb in diffCheckboxes )
        {
            if( cb.isChecked )
            {
                // Difficulty is the part of the checked box's name after the first underscore; the
                // matching setter then saves it again.
                missionCon.difficulty = cb.name.Split( '_' )[1];
				
				if (cb.name.Contains("Easy"))
				{
					SetEasy(true);
				}
				else if (cb.name.Contains("Normal"))
				{
					SetNormal(true);
				}
				else if (cb.name.Contains("Hard"))
				{
					SetHard(true);
				}
            }
        }
	}
	
	private void LoadCollectiblesPanel()
	{
		collectiblesPanel.SetActive(true);		
	}
}
