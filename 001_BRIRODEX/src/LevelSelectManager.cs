/*
 * Runs the chapter-select screen of the mission menu. It reads the chapter and mission data from
 * the "itemXML/missionInfo" text resource and unlocks chapter buttons from the progress held in
 * MissionController. It highlights one chapter, and when an unlocked chapter is clicked it fills
 * MissionManager with that chapter's missions and switches to the mission screen. Awake caches
 * missionCon, and Start then calls LoadChapterInfo, which must fill chapterList before
 * LoadChapter, SelectCurrentChapter or GetChapterMissions index into it. The screen also reads and
 * writes MissionController fields such as currentMission, levelToLoad and chapterMissions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

public class LevelSelectManager : MonoBehaviour {

	/// <summary>
	/// One holder per chapter, in the same order as the chapter nodes in the XML. Each holder needs
	/// a "Locked" child and an "Unlocked_N" child, where N is its position plus one.
	/// </summary>
	public GameObject[] chapterHolders;
	
	public UISprite chapterBackground;
	/// <summary>
	/// Indexed by the chapter's zero-based position in chapterList, not by its id attribute (see
	/// LoadChapter).
	/// </summary>
	public UIAtlas[] chapterAtlas;
	public MissionManager missionManager;
	public UILabel chapterTitle;
	public UILabel chapterText;
	/// <summary>
	/// Must already point at a sprite before the first SelectCurrentChapter call, because that
	/// method recolours the old sprite before replacing it.
	/// </summary>
	public UISprite currentSelected;
	
	public UISprite chapterImage;
	
	public UISprite handImage;
	
	public GameObject backButton;
	public GameObject playButton;
	
	XmlDocument xmlDoc;
	XmlNodeList chapterList;
	XmlNodeList missionList;
	
	MissionController missionCon;
	
	float fadeTimer = 0f;
	
	int selectedChapter;
	
	
	void Awake () 
	{
		handImage.gameObject.SetActive(false);
		missionCon = GameManager.Instance.m_MissionController.GetComponent<MissionController>();

		GameObject tutorialAction = GameObject.FindGameObjectWithTag("Tutorial");
		if(tutorialAction != null)
		{
			tutorialAction.GetComponent<TutorialManager>().StartPremissionTutorial();
		}
		

		// The end-of-game popup is shown once: the PopupDisplayed flag is saved as 1, so later
		// Awake calls skip it.
		if(PlayerPrefs.GetInt("GameEnded") == 1 && PlayerPrefs.GetInt("PopupDisplayed") == 0)
		{
			Instantiate((GameObject)Resources.Load("EndOfGamePopup"));

			PlayerPrefs.SetInt("PopupDisplayed",1);
			PlayerPrefs.Save();
		}
	}
	/// <summary>
	/// LoadChapter deactivates this object, so this re-shows the back and play buttons for the
	/// mission screen that follows.
	/// </summary>
	void OnDisable()
	{
		backButton.SetActive(true);
		playButton.SetActive(true);
		handImage.gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		handImage.gameObject.SetActive(false);
		backButton.SetActive(false);
		playButton.SetActive(false);
	}
	
	void HandleClick(string name)
	{
		// Button names look like "Unlocked_2": the part before the underscore picks the case and
		// the part after is the 1-based chapter id, so "Unlocked_2" loads chapter 2.
		string[] splitName = name.Split('_');

		switch(splitName[0])
		{
		case "Unlocked":
			//get the value of the level button
			GameObject tutorialAction = GameObject.FindGameObjectWithTag("Tutorial");
		
			int loadChapterVal = int.Parse(splitName[1]);
			
			if(tutorialAction != null)
			{
				TutorialManager tutorialManager = tutorialAction.GetComponent<TutorialManager>();
				// While the tutorial waits on level select, clicks on any chapter except 2 are
				// ignored, and a click on chapter 2 ends the tutorial and goes on.
				if(tutorialManager != null && tutorialManager.WaitingForLevelSelect())
				{
					if(loadChapterVal != 2)
						return;
					else
					{
						tutorialManager.EndTutorial();
					}
				}
			}
			
			LoadChapter(loadChapterVal);
			backButton.SetActive(true);
			playButton.SetActive(true);
			GameObject.FindGameObjectWithTag("Music").GetComponent<MusicManager>().ChangeMusic(loadChapterVal, true);
			
			break;
		case "Back":
			break;
		}
	}
	
	void Start () 
	{
		LoadChapterInfo();
		ShowHand();
	}
	
	void ShowHand()
	{
		// The hand hint appears only in one exact state: furthest completed "1-7" with "Level 1-7"
		// as the current mission.
		if(missionCon.furthestCompleted == "1-7" && missionCon.currentMission == "Level 1-7")
		{
			handImage.gameObject.SetActive(true);
		}
	}
	
	void Update () 
	{
		
	}
	
	/// <summary>
	/// Alpha follows fadeTimer, rising over 0..1 and then falling as 1-(t-1), so t=1.5 gives 0.5.
	/// It re-applies every 0.1 s, and once fadeTimer reaches 2 it resets the timer and the colour
	/// to opaque white and ends.
	/// </summary>
	IEnumerator FlashHand()
	{
		bool faded = false;
		
		while(!faded)
		{
			Color widgColor = handImage.color;
			if(fadeTimer<1f)
			{
				handImage.color = new Color(widgColor.r, widgColor.g, widgColor.b, fadeTimer);
			}
			else
			{
				handImage.color = new Color(widgColor.r, widgColor.g, widgColor.b, 1f-(fadeTimer-1.0f));
			}
			yield return new WaitForSeconds(0.1f);
			if(fadeTimer >= 2f)
			{
				fadeTimer = 0f;
				handImage.color = Color.white;
				faded = true;
			}
		}
	}
	
	/// <summary>
	/// currentChapter is a zero-based position in chapterList and chapterHolders. Index 1 reads the
	/// second chapter node and highlights the holder child "Unlocked_2". The large image name is
	/// the chapterSprite text plus "_large".
	/// </summary>
	public void SelectCurrentChapter(int currentChapter)
	{	
		//set up data for scene
		chapterImage.spriteName = chapterList[currentChapter].SelectSingleNode("chapterSprite").InnerText + "_large";
		chapterTitle.text = chapterList[currentChapter].SelectSingleNode("title").InnerText;
		chapterText.text = chapterList[currentChapter].SelectSingleNode("info").InnerText;
		
		//set the sprite of the currently selected chapter to white
		currentSelected.color = Color.white;
		
		//set the sprite of the newly selected chapter to green
		currentSelected = chapterHolders[currentChapter].transform.Find("Unlocked_"+(currentChapter+1)).Find("Sprite (levelOverlay)").GetComponent<UISprite>();
		currentSelected.color = Color.green;
	
	}
	
	
	/// <summary>
	/// chapterNum is the chapter's id attribute (1-based), not its position in the list.
	/// </summary>
	void LoadChapter(int chapterNum)
	{
		
		GameObject tutorialAction = GameObject.FindGameObjectWithTag("Tutorial");
		
		if(tutorialAction != null)
		{
			TutorialManager tutorialManager = tutorialAction.GetComponent<TutorialManager>();
			if(tutorialManager != null && tutorialManager.GetCurrentStep().m_Action == TutorialStep.TutorialAction.LoadingPreMission)
			{
				tutorialManager.NextPage();
			}
		}
		
		GameObject.Find("BackgroundMusic").GetComponent<MusicManager>().ChangeMusic(chapterNum, true);
		
		//get the missions from the chapter selected;
		missionManager.ClearMissions();
		
		
		// The loop maps the id to its list position. With ids 1,2,3 in order, chapterNum 2 gives
		// position 1. If no id matches, chapterNum itself is used as the position.
		int chapterIterator = chapterNum;
		int chapterParser = 0;
		
		foreach(XmlNode chapterNode in chapterList)
		{
		 	if(int.Parse(chapterNode.Attributes["id"].Value) == chapterNum)
			{
				Debug.Log(chapterNode.SelectSingleNode("title").InnerText);
				chapterIterator = chapterParser;
			}
			
			chapterParser++;
		}
		
		SelectCurrentChapter(chapterIterator);
		
		missionList = chapterList[chapterIterator].SelectNodes("mission");
		// Stored so LoadChapterInfo can later tell whether the current mission is the chapter's
		// last one.
		missionCon.chapterMissions = missionList.Count;
		
		int missionCount = 1;
		foreach(XmlNode missionNode in missionList)
		{
			string missionName = missionNode.SelectSingleNode("name").InnerText;
			string missionScene = missionNode.SelectSingleNode("scene").InnerText;
			string missionObjectives = missionNode.SelectSingleNode("objectives").SelectSingleNode("objective1").InnerText;
			string missionObjectives2 = missionNode.SelectSingleNode("objectives").SelectSingleNode("objective2").InnerText;
			int squadSize =  int.Parse(missionNode.SelectSingleNode("squadSize").InnerText);
			
			int xLoc = 0;
			int yLoc = 0;
			
			xLoc =  int.Parse ( missionNode.SelectSingleNode("iPad").SelectSingleNode("xLoc").InnerText);
			yLoc =  int.Parse ( missionNode.SelectSingleNode("iPad").SelectSingleNode("yLoc").InnerText);
			
			string privateCommLink = missionNode.SelectSingleNode("commLink").InnerText;
			
			// Uses the second space-separated token of the scene text as the completion key, so
			// "Level 2-3" checks "2-3".
			bool completedBool = missionCon.HasBeenCompleted(missionScene.Split(' ')[1]);
			
			// AddMission returns an index into missionsList, which the collectible ids below are
			// attached to.
			int added = missionManager.AddMission(missionScene, missionName, missionObjectives, missionObjectives2, privateCommLink, squadSize, squadSize, missionCount, xLoc, yLoc, completedBool);
			
			if(missionNode.SelectSingleNode("collectibles").HasChildNodes)
			{
				foreach(XmlNode collectibleNode in missionNode.SelectSingleNode("collectibles").SelectNodes("collectible"))
				{
					missionManager.missionsList[added].collectibles.Add(collectibleNode.Attributes["id"].Value);
				}
			}
			
			missionCount++;
		}
		
		// Hiding this screen fires OnDisable, which re-shows the back and play buttons for the
		// mission screen being shown.
		gameObject.SetActive(false);
		missionManager.gameObject.SetActive(true);
		// The background is picked by position, so position 1 uses chapterAtlas[1] and the sprite
		// "chapter2_background".
		chapterBackground.atlas = chapterAtlas[chapterIterator];
		chapterBackground.spriteName = "chapter"+(chapterIterator+1)+"_background";
		
		missionManager.UpdateMissions();
		
		Debug.Log(chapterNum+" | "+ missionCon.currentMission);
		
		// If the current mission belongs to another chapter, selection restarts at this chapter's
		// first mission. For example, "Level 2-4" with chapterNum 3 becomes "Level 3-1" before the
		// preload.
		if(missionCon.currentMission != string.Empty && int.Parse(missionCon.currentMission.Split(' ')[1].Split('-')[0]) != chapterNum)
		{
			missionCon.currentMission = "Level "+chapterNum+"-1";
		}
		missionCon.PreLoadMission();
	}
	
	void OnDestroy()
	{
		if(xmlDoc != null)
		{
			xmlDoc.RemoveAll();
			xmlDoc = null;
		}
	}
	
	/// <summary>
	/// Re-entrant: any earlier document is cleared first, and the parsed XML stays in xmlDoc until
	/// OnDestroy or the next call.
	/// </summary>
	public void LoadChapterInfo()
	{
		
		// Refreshes the furthest* fields, which every progress check below reads.
		missionCon.GetFurthestCompleted();
		
		if(xmlDoc != null)
		{
			xmlDoc.RemoveAll();
			xmlDoc = null;
		}
		
		xmlDoc = new XmlDocument();
		TextAsset textXml = (TextAsset)Resources.Load("itemXML/missionInfo", typeof(TextAsset));
			
		xmlDoc.LoadXml(textXml.text);
		
		chapterList = null;
		chapterList = xmlDoc.GetElementsByTagName("chapter");
		
		// furthestCompleted is "chapter-mission". When the mission part equals the chapter's
		// mission count, the next chapter unlocks too, up to a cap of 3. So "1-7" with 7 missions
		// in chapter 1 unlocks 2 chapters.
		int chaptersToUnlock = (int.Parse(missionCon.furthestCompleted.Split('-')[0]));
		if(int.Parse(missionCon.furthestCompleted.Split('-')[1]) == (chapterList[chaptersToUnlock-1].SelectNodes("mission").Count))
		{
			if(chaptersToUnlock != 3)
			{
				++chaptersToUnlock;
			}
		}
		
		if(missionManager.unlockAll)
		{
			chaptersToUnlock = 3;	
		}
		
		int chapterTicker = 0;
		// The holder at position i is unlocked when i < chaptersToUnlock. Locked holders only hide
		// their Unlocked child, leaving the Locked child as it was.
		foreach(GameObject chapter in chapterHolders)
		{
			chapter.transform.gameObject.SetActive(true);
			if(chapterTicker < chaptersToUnlock)
			{
				chapter.transform.Find("Locked").gameObject.SetActive(false);
				chapter.transform.Find("Unlocked_"+(chapterTicker+1)).gameObject.SetActive(true);
				chapter.transform.Find("Unlocked_"+(chapterTicker+1)).Find("chapterImage").GetComponent<UISprite>().spriteName = chapterList[chapterTicker].SelectSingleNode("chapterSprite").InnerText;

			}
			else
			{
				chapter.transform.Find("Unlocked_"+(chapterTicker+1)).gameObject.SetActive(false);
			}
			
			chapterTicker++;
		}
		
		// With no current mission, the mission after the furthest one is picked. In chapter 3 or
		// later this still happens past the end, but "Level 3-7" and "Level 3-8" fall back to
		// "Level 3-6". A finished chapter below 3 leaves currentMission empty here.
		if(missionCon.currentMission == string.Empty)
		{
			if(missionCon.furthestMission < GetChapterMissions(missionCon.furthestChapter))
			{
				missionCon.currentMission = "Level "+missionCon.furthestChapter+"-"+(missionCon.furthestMission+1);
			}
			else if(missionCon.furthestChapter >= 3)
			{
				missionCon.currentMission = "Level "+missionCon.furthestChapter+"-"+(missionCon.furthestMission+1);
				if (missionCon.currentMission == "Level 3-7" || missionCon.currentMission == "Level 3-8")
				{
					missionCon.currentMission = "Level 3-6";
				}
			}
		}
		
		Debug.Log (missionCon.furthestCompleted + " furthest completed is that and level to load is: " + missionCon.currentMission);

		// A one-shot flag: it is cleared and saved, and the method returns before any automatic
		// chapter load and before the asset unloading at the end.
		int gotoLevelNow = PlayerPrefs.GetInt("GotoLevelNow");
		if(gotoLevelNow == 1)
		{
			PlayerPrefs.SetInt("GotoLevelNow", 0);
			PlayerPrefs.Save();
			return;
		}
		// After a completed "MP Level 1" run, levelToLoad is cleared. If the tutorial flag is
		// still 0, the first chapter is also highlighted.
		if(missionCon.completedMission && missionCon.levelToLoad == "MP Level 1")
		{
			if(PlayerPrefs.GetInt("tutorialComplete") == 0)
			{
				SelectCurrentChapter(0);
			}
			missionCon.levelToLoad = string.Empty;
		}

		// An empty target defaults to "Level 1-2", and "Viking Arena" is swapped for the current
		// mission.
		if(missionCon.levelToLoad == string.Empty)
		{
			missionCon.levelToLoad = "Level 1-2";
		}
		else if(missionCon.levelToLoad == "Viking Arena")
		{
			//GO TO NEXT LEVEL!
				missionCon.levelToLoad = missionCon.currentMission;
		}
		
		// Only one branch runs, tested in this order: a just-completed mission, a direct request
		// for mission select, first-time setup, and otherwise just highlighting chapter 1.
		if(missionCon.completedMission)
		{

			// Compares the mission number after '-' with chapterMissions. If it is not the last
			// mission, the chapter of levelToLoad is opened ("Level 2-3" opens chapter 2).
			// Otherwise the current chapter is only highlighted, converted from 1-based to
			// zero-based.
			if(missionCon.currentMission.Split('-')[1] != missionCon.chapterMissions.ToString())
			{
				
				Debug.Log (missionCon.levelToLoad);
				LoadChapter(int.Parse(missionCon.levelToLoad.Split(' ')[1].Split('-')[0]));
			}
			else
			{
				int currentChapterNum = int.Parse(missionCon.currentMission.Split(' ')[1].Split('-')[0]);
				
				SelectCurrentChapter(currentChapterNum - 1);
			}
		}

	
		else if(missionCon.goToMissionSelect)
		{
			Debug.Log (missionCon.levelToLoad);
			LoadChapter(missionCon.furthestChapter);

		}
		
		else if(!missionCon.m_bInit) 
		{
			
			// First-time setup: resume at the mission after the furthest one. A finished chapter
			// below 3 moves on to the next chapter's first mission, and chapter 3 uses the same
			// 3-6 fallback as above. m_bInit then stops this branch from running again.
			if(missionCon.furthestMission < GetChapterMissions(missionCon.furthestChapter))
			{
				missionCon.currentMission = "Level "+missionCon.furthestChapter+"-"+(missionCon.furthestMission+1);
				LoadChapter(missionCon.furthestChapter);			
			}
			else if(missionCon.furthestChapter < 3)
			{
				missionCon.currentMission = "Level "+(missionCon.furthestChapter+1)+"-1";
				LoadChapter(missionCon.furthestChapter+1);	
			}
			else
			{
				
				missionCon.currentMission = "Level "+missionCon.furthestChapter+"-"+(missionCon.furthestMission+1); 
				if (missionCon.currentMission == "Level 3-7" || missionCon.currentMission == "Level 3-8")
				{
					missionCon.currentMission = "Level 3-6";
				}
				LoadChapter(missionCon.furthestChapter);		
			}	
			
			missionCon.m_bInit = true;
		}
		else
		{
			SelectCurrentChapter(0);
		}
		
		int currentChapter = int.Parse(missionCon.currentMission.Split(' ')[1].Split('-')[0]);
		
		
		// The TextAsset is no longer needed once parsed, because xmlDoc keeps its own copy of the
		// data.
		Resources.UnloadAsset(textXml);
		Resources.UnloadUnusedAssets();
	}
	
	/// <summary>
	/// chapter is 1-based, so chapter 1 counts the mission nodes of chapterList[0].
	/// </summary>
	int GetChapterMissions(int chapter)
	{
		
		XmlNodeList missionListNode = chapterList[chapter-1].SelectNodes("mission");
		
		Debug.Log("Chapter: "+chapter+ " | Missions: "+missionListNode.Count);
		
		return missionListNode.Count;	
	}
}
