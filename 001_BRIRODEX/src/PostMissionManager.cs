using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Xml;

public class PostMissionManager : MonoBehaviour
{
	
	/// <summary>
	/// These values index the string lists built in Awake. Their order must match the order of the
	/// Add calls there.
	/// </summary>
	private enum UnlockInfo
	{
		characterName,
		characterSpriteName,
		characterNickname,
		itemType,
		isFreeUnlock
	}
	
	/// <summary>
	/// These values index scoreLabels, so the inspector array must follow this order. Total is the
	/// last slot, which CalculateTotal overwrites.
	/// </summary>
	private enum ObjTypes
	{
		MainObj,
		BonusObj,
		FirstAttempt,
		NoDeaths,
		ChronFacts,
		MissionTime,
		Total
	}
	
	public UILabel[] scoreLabels;
	public ObjectiveManager objManager;
	public UILabel nameLabel;
	public UILabel nicknameLabel;
	public UILabel itemTypeLabel;	
	
	public UISprite unlockTitleLabel;
	public UISprite missionStatusSprite;
	public GameObject unlockPanel;
	
	private GameObject unlockPanel2;
	public GameObject unlockLoader;
	public GameObject fireworks;
	public AudioSource endMissionSound;
	
	/// Do we show mission successful titles?
	private bool missionCompleted;
	/// Have we done post score calculations?
	private bool infoGathered;
	/// Have we hit the next button?
	private bool bNext=false;
	/// OR the calcs
	private bool postOnce = false;
	
	/// Did we post to Facebook?
	private bool m_bPostedFBScore = false;
	/// Did we post to Twitter?
	private bool m_bPostedTwitterScore = false;
	/// Did we post play center?
	private bool m_bPostedGCScore = false;
	
	public UILabel totalScore;
	public GameObject m_GameCenter;
	
	/// Which levels to load cutscenes after
	public string cutsceneToLoad = string.Empty;
	
	/// Holds all info for characer unlocks in the mission
	private List<List<string>> unlocks = new List<List<string>>();
	
	/// Has internet access?
	bool hasInternet = true;
	/// Primary score for the mission
	private string primaryObjectiveScore;
	/// Bonus score for all bonus objectives in the mission
	private string bonusObjectiveScore;
	
	/// First attempt bonus score for the mission
	private string firstAttemptScore;
	/// No deaths bonus score for the mission
	private string noDeathsScore;
	
	/// True if there are characters to unlock for the mission
	private bool hasUnlock = false;
	
	/// Allow for certain missions to load cutscenes
	private Dictionary<string, bool> m_Cutscenes = new Dictionary<string, bool>();
	
	/// Text to share on social networks
	private string szPost = string.Empty;
	
	
	/// <summary>
	/// Get the mission controller
	/// </summary>
	public MissionController m_Con
	{
		get
		{
			// The component is fetched again on every access.
			return GameManager.Instance.m_MissionController.GetComponent<MissionController>();
		}
	}	
	
	/// <summary>
	/// Plays the unlock sound.
	/// </summary>
	private void PlayUnlockSound()
	{
		audio.Play();
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		m_Cutscenes.Add("Level 1-1", true);
		m_Cutscenes.Add("Level 1-3", true);
		m_Cutscenes.Add("Level 1-6", true);
		m_Cutscenes.Add("Level 1-7", true);
		m_Cutscenes.Add("Level 2-2", true);
		m_Cutscenes.Add("Level 2-6", true);
		
		
		XmlDocument XmlDoc = new XmlDocument();
		TextAsset textAsset = (TextAsset) Resources.Load("itemXML/missionRewards", typeof(TextAsset));
		
		XmlDoc.LoadXml(textAsset.text);
		
		XmlNodeList missionNodeList = XmlDoc.GetElementsByTagName("mission");
		foreach (XmlNode node in missionNodeList)
		{
			string id = node.SelectSingleNode("id").InnerText;
			// Mission ids are matched against the second word of the scene name, so "Level 1-3"
			// looks up the mission with id "1-3". Scene names need the "Level X-Y" form.
			if (id == Application.loadedLevelName.Split(' ')[1])
			{
				// Get Mission scores
				primaryObjectiveScore = node.SelectSingleNode("primaryObjective").InnerText;
				bonusObjectiveScore = node.SelectSingleNode("bonusObjective").InnerText;
				firstAttemptScore = node.SelectSingleNode("firstAttempt").InnerText;
				noDeathsScore = node.SelectSingleNode("noDeath").InnerText;
				
				// Get any unlocks for the mission
				XmlNodeList unlockNodeList = node.SelectNodes("unlock");
				if (unlockNodeList.Count > 0)
				{
					foreach (XmlNode child in unlockNodeList)
					{
						List <string> unlock = new List<string>();
						unlock.Add (child.SelectSingleNode("name").InnerText);
						unlock.Add (child.SelectSingleNode("sprite").InnerText);
						unlock.Add (child.SelectSingleNode("nickname").InnerText);
						unlock.Add (child.SelectSingleNode("itemType").InnerXml);
						unlock.Add (child.SelectSingleNode("free").InnerXml);
						unlocks.Add(unlock);
						hasUnlock = true;
					}
				}
			}
		}
		
		objManager = GameObject.Find("ObjManager").GetComponent<ObjectiveManager>();
		// This runs from Awake, so the gathering happens before Start. It relies on the XML scores
		// read above, so that parsing has to come first.
		ShowPanel(GameObject.Find("Combat Manager").GetComponent<CombatManager>().missionSuccess);
	}
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		hasInternet = ServerController.CheckInternet();
		Destroy (m_GameCenter);
		
		
		// Check if previously asked
		int bAskedReview = PlayerPrefs.GetInt("AskedForReview");
		// The rate popup appears only after Level 1-2, and only once. The saved flag keeps it from
		// showing again on later runs.
		if ((Application.loadedLevelName == "Level 1-2") && bAskedReview == 0)
		{
			// Instantiate the rate app popup
			GameObject RateAppPopup = Instantiate(Resources.Load("HUD/RateAppPopup")) as GameObject;
			RateAppPopup.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
			RateAppPopup.transform.localScale = Vector3.one;
			
			// Set a flag to never ask again
			PlayerPrefs.SetInt("AskedForReview", 1);
			PlayerPrefs.Save();
		}
		
		if (!Kamcord.IsEnabled())
		{
			GameObject kamObj = GameObject.Find("Kamcord");
			if (kamObj != null)
			{
				Destroy(kamObj);
			}
		}
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
	
	}
	
	/// <summary>
	/// Pops the panel.
	/// </summary>
	/// <param name='missionSuccess'>
	/// Mission success.
	/// </param>
	public void ShowPanel(bool missionSuccess)
	{
		// Set the global bool
		missionCompleted = missionSuccess;
		
		// Make sure can't change enemy hps
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().DisableEnemyHpbars();
		
		// Enable yourself to pull up the panel
		gameObject.SetActive(true);
		
		// Inclde all calculations
		if (!infoGathered)
		{
			GatherMissionInformation();
		}			
		
		// Clears the mission controller's comm text once the panel is up.
		m_Con.commLinkText = string.Empty;
	}
	
	/// <summary>
	/// Clickeds the on next.
	/// </summary>
	IEnumerator ClickedOnNext()
	{
		/// Added for recording sessions
		if (Kamcord.IsRecording())
		{
			Kamcord.StopRecording();
		}
		
		// Unload unused assets
		yield return Resources.UnloadUnusedAssets();
			
		MissionController mCon = GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>();
		mCon.PostMissionUpdate(missionCompleted);
			
		UISprite[] widgets = GetComponentsInChildren<UISprite> ();
		for (int i = 0; i < widgets.Length; i ++)
		{
			// Clearing the atlases drops these sprites' references, so the unload below can
			// release the atlas textures.
			widgets[i].atlas = null;
		}
			
		// Unload unused assets
		Resources.UnloadUnusedAssets();
			
		string szLevel = Application.loadedLevelName;
		
		// A listed level that was completed loads the scene named "<level> Outro". The bool stored
		// for that level is passed to LoadScene.
		if(m_Cutscenes.ContainsKey(szLevel) && missionCompleted)
		{
			LoadManager.Instance.LoadScene(szLevel +" Outro", m_Cutscenes[szLevel]);
		}
		else if (Application.loadedLevelName == "Level 3-6" && missionCompleted)
		{
			LoadManager.Instance.LoadScene("Level 3-7", true);
		}
		else
		{
			LoadManager.Instance.LoadScene("MissionScreen", true);
		}
	}
	
	/// <summary>
	/// Handles the click.
	/// </summary>
	/// <param name='name'>
	/// Name.
	/// </param>
	private void HandleClick(string name)
	{
		int iTotalScore = 0;
		// An empty total label is treated as a score of 0.
		if (totalScore.text != string.Empty)
			iTotalScore = int.Parse(totalScore.text);
		
		// Level numbers
		string levelName = Application.loadedLevelName;
		// For "Level 1-3" this gives "Level13", and levelName becomes "1-3", which splits into
		// world "1" and mission "3".
		string workingLevelName = Application.loadedLevelName.Replace(" ", string.Empty);
		levelName = levelName.Replace("Level ", string.Empty);
		workingLevelName=workingLevelName.Replace("-", string.Empty);
		
		
		string worldNumber = levelName.Split('-')[0];
		string missionNumber = levelName.Split('-')[1];
		
		// This text is built on every click before dispatch. The Facebook post uses it, while
		// Twitter rebuilds its own wording.
		szPost = "I just scored " + iTotalScore
			+ ", and a time of "+ scoreLabels[5].text
				+ " in Ninja Time Pirates: World " + worldNumber + ", Mission " + missionNumber
				+ "! Can you beat my score and time!? #NinjaTimePirates";
		
		// Auto post to game center
		if (!m_bPostedGCScore)
		{ 
			// This is attempted on every button press, before the button itself is handled.
			PostGameCenterScore(iTotalScore, workingLevelName);
		}
		
		if (name == "Next")
		{
			// The flag stops repeated taps from starting a second unload and scene load.
			if (bNext == false)
			{
				StartCoroutine(ClickedOnNext());
				bNext = true;
			}
		}
		else if (name == "Facebook")
		{
			if (hasInternet == true)
				PostToFacebook();
		}
		else if (name == "Twitter")
		{
			if (hasInternet == true)
				PostToTwitter();
		}
		else if (name == "Kamcord")
		{
			// Recording is stopped before the view opens, so a session still in progress is
			// included.
			if (Kamcord.IsRecording())
			{
				Kamcord.StopRecording();
			}
			
			Kamcord.ShowView();
		}
	}
	
	
	/// <summary>
	/// Twitters the failed.
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	void TwitterFailed(object result)
	{
		TwitterManager.requestDidFailEvent -= TwitterFailed;
		TwitterManager.requestDidFinishEvent -= TwitterPosted;
		EtceteraAndroid.hideProgressDialog();
	}
	
	/// <summary>
	/// Twitters the posted.
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	void TwitterPosted( object result)
	{
		TwitterManager.requestDidFinishEvent -= TwitterPosted;
		EtceteraAndroid.hideProgressDialog();
	}
	
	/// <summary>
	/// Twitters the logged in.
	/// </summary>
	/// <param name='result'>
	/// Result.
	/// </param>
	void TwitterLoggedIn( string result )
	{
		
		TwitterManager.loginSucceededEvent -= TwitterLoggedIn;
		// Result handlers are attached only once login has succeeded. Each handler removes itself
		// on its first call.
		TwitterManager.requestDidFinishEvent += TwitterPosted;
		TwitterManager.requestDidFailEvent += TwitterFailed;
		
		int iTotalScore = 0;
		if (totalScore.text != string.Empty)
			iTotalScore = int.Parse(totalScore.text);
		
		// Level numbers
		string levelName = Application.loadedLevelName;
		string workingLevelName = Application.loadedLevelName.Replace(" ", string.Empty);
		levelName = levelName.Replace("Level ", string.Empty);
		workingLevelName=workingLevelName.Replace("-", string.Empty);
		
		
		string worldNumber = levelName.Split('-')[0];
		string missionNumber = levelName.Split('-')[1];
				
		szPost = "I just scored " + iTotalScore
			+ ", in " + scoreLabels[5].text
				+ " in @ExampleGameStudio World " + worldNumber+", Mission "+missionNumber
				+"! Can you beat my score!? short.example/game #NinjaTimePirates";
		
		EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Twitter...");
		TwitterAndroid.postStatusUpdate(szPost);
		
		m_bPostedTwitterScore = true;
	}
	
	/// <summary>
	/// Posts to twitter.
	/// </summary>
	void PostToTwitter()
	{
		// The flag is set even when only the login dialog was shown. The post then comes from
		// TwitterLoggedIn, and further taps do nothing.
		if (!m_bPostedTwitterScore)
		{
			// Score and time info
			int iTotalScore = 0;
			if (totalScore.text != string.Empty)
				iTotalScore = int.Parse(totalScore.text);
			
			// Level numbers
			string levelName = Application.loadedLevelName;
			string workingLevelName = Application.loadedLevelName.Replace(" ", string.Empty);
			levelName = levelName.Replace("Level ", string.Empty);
			workingLevelName=workingLevelName.Replace("-", string.Empty);
			
			
			string worldNumber = levelName.Split('-')[0];
			string missionNumber = levelName.Split('-')[1];
					
			szPost = "I just scored " + iTotalScore
				+ ", in " + scoreLabels[5].text
					+ " in @ExampleGameStudio World " + worldNumber+", Mission "+missionNumber
					+"! Can you beat my score!? short.example/game #NinjaTimePirates";
			
			// Always login first
			if (!TwitterAndroid.isLoggedIn())
			{
				TwitterManager.loginSucceededEvent += TwitterLoggedIn;
				TwitterAndroid.showLoginDialog();
			}
			else // Otherwise post away!
			{
				TwitterManager.requestDidFinishEvent += TwitterPosted;
				TwitterManager.requestDidFailEvent += TwitterFailed;
			
				EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Twitter...");
				TwitterAndroid.postStatusUpdate(szPost);
			}
			
			m_bPostedTwitterScore = true;
		}
	}
	
	/// <summary>
	/// Posts the game center score and authenticate.
	/// </summary>
	/// <param name='score'>
	/// Score.
	/// </param>
	/// <param name='leaderBoard'>
	/// Leader board.
	/// </param>
	void PostGameCenterScoreAndAuthenticate(int score, string leaderBoard)
	{	
	}
	
	/// <summary>
	/// Posts the game center score.
	/// </summary>
	/// <param name='score'>
	/// Score.
	/// </param>
	/// <param name='leaderBoard'>
	/// Leader board.
	/// </param>
	void PostGameCenterScore(int score, string leaderBoard)
	{	
	}
	
	/// <summary>
	/// Posts to facebook.
	/// </summary>
	void PostToFacebook()
	{
		if (!m_bPostedFBScore)
		{
			// Without a session, the post is sent from LoginSucceeded after login. It uses the
			// szPost built in HandleClick.
			if (!FacebookAndroid.isSessionValid())
			{
    			string[] permissions = new string[] { "publish_actions", "publish_stream" };
				FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SuppressSSO);
				FacebookManager.preLoginSucceededEvent += LoginSucceeded;
	   			FacebookAndroid.loginWithPublishPermissions(permissions);
			}
			else if (postOnce == false)
			{
				EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Facebook...");
				Facebook.instance.postMessageWithLinkAndLinkToImage
				(	szPost, 
					"https://www.facebook.com/examplegamepage", 
					"Ninja Time Pirates", 
					"http://www.game-site.example/images/slider-gallery/character-retro.png",
					"Like our Facebook Page!",
					delegate( string arg1, object arg2 )
				 	{
						EtceteraAndroid.hideProgressDialog();
				 	}
				 );
				// Both flags block a second post, whichever path sent the first.
				postOnce = true;
				m_bPostedFBScore = true;
			}
		}
	}
	
	/// <summary>
	/// Logins the succeeded.
	/// </summary>
	void LoginSucceeded()
	{
		FacebookManager.preLoginSucceededEvent -= LoginSucceeded;
		// The login path checks the same flag as PostToFacebook, so only one post goes out.
		if (postOnce == false)
		{
			EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Facebook...");
			Facebook.instance.postMessageWithLinkAndLinkToImage
			(	szPost, 
				"https://www.facebook.com/examplegamepage", 
				"Ninja Time Pirates", 
				"http://www.game-site.example/images/slider-gallery/character-retro.png",
				"Like our Facebook Page!",
				delegate( string arg1, object arg2 )
			 	{
					EtceteraAndroid.hideProgressDialog();
			 	}
			 );
			postOnce = true;
			m_bPostedFBScore = true;
		}
	}
	
	/// <summary>
	/// Fs the BRE authorization.
	/// </summary>
	void FBReAuthorization()
	{
		FacebookManager.reauthorizationSucceededEvent -= FBReAuthorization;
		if (postOnce == false)
		{
			postOnce = true;
			m_bPostedFBScore = true;
		}
	}
	
	/// <summary>
	/// Shows the post mission panel.
	/// </summary>
	public void ShowPostMissionPanel()
	{
	}
	
	/// <summary>
	/// Animates the Unlock Information
	/// Plays the fireworks
	/// </summary>
	IEnumerator AnimateUnlock()
	{
		fireworks.gameObject.SetActive(true);
		endMissionSound.Play();
		yield return new WaitForSeconds(1f);
		unlockPanel.gameObject.SetActive(true);
		
		// Animate the second icon as well
		if(unlockPanel2 != null)
		{
			unlockPanel2.gameObject.SetActive(true);
		}
		
	}
	
	/// <summary>
	/// Gathers the mission information.
	/// </summary>
	private void GatherMissionInformation()
	{
		// Set the mission either a success or fail
		if (missionCompleted)
		{
			missionStatusSprite.spriteName = "missionSuccess";
		}
		
		// Just in case
		missionStatusSprite.MakePixelPerfect();
		
		if (hasUnlock && missionCompleted)
		{
			GameObject iconToFly = unlockPanel;
			
			int count = 0;
			foreach (List <string> unlock in unlocks)
			{
				// Check if we already have a unlock going, so we can make another one
				if(count > 0)
				{
					// From the second unlock on, a copy of the panel is placed at x -256 and the
					// original moves to x 256, both at y 180.
					unlockPanel2 = Instantiate(unlockPanel,Vector3.zero,Quaternion.identity) as GameObject;
					unlockPanel2.transform.parent = unlockPanel.transform.parent;
					unlockPanel2.transform.localScale = Vector3.one;
					unlockPanel2.transform.localPosition = new Vector3(-256f, 180f, 0f);
					unlockPanel.transform.localPosition = new Vector3(256f, 180f, 0f);
					
					//Destroy existing icons if present
					Destroy(unlockLoader.transform.GetChild(0).gameObject);
				}
				
				// Check the Free Variable
				if (unlock[(int)UnlockInfo.isFreeUnlock] == "true")
				{
					unlockTitleLabel.spriteName = "unlockedFree";
					unlockTitleLabel.MakePixelPerfect();
				}
				
				LoadUnlockImage(unlock[0]);
				nameLabel.text = unlock[(int)UnlockInfo.characterName];
				itemTypeLabel.text = unlock[(int)UnlockInfo.itemType];
				
				// Report an achievement
				if (unlock[(int)UnlockInfo.itemType] == "Time Guardian")
				{
					string szGuardianName = unlock[(int)UnlockInfo.characterName];
					// The achievement is reported once per guardian name, tracked with the
					// PlayerPrefs key name + "ach". George Washington never triggers it.
					if ((szGuardianName != "George Washington") && (PlayerPrefs.GetInt(szGuardianName +"ach", 0) == 0))
					{
						AchievementManager.Instance.ReportGuardianUnlock();
						PlayerPrefs.SetInt(szGuardianName+"ach", 1);
						PlayerPrefs.Save();
					}
				}
				
				if (unlock[(int)UnlockInfo.itemType] == "Weapon")
				{
					// Weapon
					unlockPanel.transform.Find("aka").gameObject.SetActive(false);
					
					nicknameLabel.gameObject.SetActive(false); // Turn off the name holder
					// A weapon has no nickname row, so the name label is shrunk to fit longer
					// weapon names.
					nameLabel.transform.localScale = new Vector3(45,45,1); // Scale back on the size to make more room for the wep name
				}
				else
				{
					// For everyone else, show the label normally
					nicknameLabel.text = unlock[(int)UnlockInfo.characterNickname];	
				}
				
				count ++;
			} //End foreach	

			// Start the coroutine over a second delay
			StartCoroutine(AnimateUnlock());
		}
		else
		{
			// Failed missions and missions with no unlocks never show the unlock panel.
			unlockPanel.SetActive(false);
		}
		
		// Check First attempt		
		if (m_Con.IsFirstAttempt(Application.loadedLevelName) && missionCompleted)
		{
			scoreLabels[(int)ObjTypes.FirstAttempt].text = firstAttemptScore;
			
			// Report an achievement
			AchievementManager.Instance.ReportFirstAttemptBonus();
		}
		
		// Bonus objective
		int objIndex = 0;
		int bonusScore = 0;
		int amountOfBonusObjectives = 0;
		int amountCompleted = 0;
		
		foreach (Objective obj in objManager.objectiveList)
		{
			// Only if it is not the primary
			if (objManager.objectiveList[objIndex].IsOptional())
			{
				amountOfBonusObjectives ++;
				
				// Check if it is also complete
				if (objManager.objectiveList[objIndex].IsComplete())
				{
					amountCompleted ++;
				}
			}
			objIndex ++;
		}
		
		// Calc bonus score if there is optional
		if (amountOfBonusObjectives > 0)
		{
			// Multiplying before dividing keeps integer precision. For example, 2 of 3 objectives
			// done with a bonus of 300 gives 600 / 3 = 200. Dividing first would give 2 * (300 /
			// 3) here, but 2 / 3 truncates to 0 in other orderings.
			bonusScore = amountCompleted * Convert.ToInt32(bonusObjectiveScore) / amountOfBonusObjectives;
			scoreLabels[(int)ObjTypes.BonusObj].text = bonusScore.ToString();
		}
		else
		{
			// Hiding the row does not stop CalculateTotal from summing its label.
			scoreLabels[(int)ObjTypes.BonusObj].transform.parent.gameObject.SetActive(false);
			SendMessage("RepositionNow", SendMessageOptions.DontRequireReceiver);	// Just update one time
		}
		
		// Calculate the Mission Time
		if (missionCompleted)
		{
			scoreLabels[(int)ObjTypes.MainObj].text = primaryObjectiveScore;
			
			// Pipes to a string
			int iTime = (int)GameManager.Instance.EndTimer();
			// For example, 125 seconds gives minutes 2 and seconds 5, shown as "2:05".
			int minutes = iTime / 60;
			int seconds = iTime % 60;
			string formatSec = seconds.ToString("00");
			scoreLabels[(int)ObjTypes.MissionTime].text = (minutes + ":" + formatSec);
			
			// Calculate the Revival Time, lol
			scoreLabels[(int)ObjTypes.NoDeaths].text = (GameObject.Find("Combat Manager").GetComponent<CombatManager>().getPlayerCount() * 50).ToString();
		}
		
		// Chronofacts
		if (m_Con.chronoNotFound || m_Con.collectedFacts > 0)
		{
			// Each collected fact is worth 50. This row is shown when chronoNotFound is set even
			// if no facts were collected, and then it reads "0".
			scoreLabels[(int)ObjTypes.ChronFacts].text = "" + (50 * m_Con.collectedFacts);
		}
		else
		{
			scoreLabels[(int)ObjTypes.ChronFacts].transform.parent.gameObject.SetActive(false);
			SendMessage("RepositionNow", SendMessageOptions.DontRequireReceiver);	// Update one time
		}
		
		// Check for finale
		if (Application.loadedLevelName == "Level 3-7")
		{
			// Remove the facts
			scoreLabels[(int)ObjTypes.ChronFacts].transform.parent.gameObject.SetActive(false);
			SendMessage("RepositionNow", SendMessageOptions.DontRequireReceiver);	// Update one time
		}
		
		// Finally calculate the total
		CalculateTotal();
		infoGathered = true;
	}
	
	/// <summary>
	/// Calculates the total.
	/// </summary>
	private void CalculateTotal()
	{
		// Every label except the time label is parsed as an int and summed. This includes the
		// Total label itself and rows hidden further up, so each one must hold numeric text when
		// this runs. The time label holds "m:ss", which would not parse.
		int total = 0;
		foreach (UILabel label in scoreLabels)
		{
			// Exclude time from the total
			if (label.name != "5_TimeScore")
			{
				Debug.Log("Adding " + label.gameObject.name + " to total at amount " + label.text);
				total += int.Parse(label.text);
			}
		}
		
		// Add this as gold
		scoreLabels[scoreLabels.Length-1].text = total.ToString();
		
		// Add to player gold
		ItemManager.Instance.AddGold(total);
	}
	
	/// <summary>
	/// Loads the unlock image.
	/// </summary>
	/// <param name='charName'>
	/// Char name.
	/// </param>
	private void LoadUnlockImage(string charName)
	{
		string characterName = charName.Replace (" ", string.Empty);
		GameObject unlockCharacter = Resources.Load ("HUD/PostMissionUnlocks/Unlock_" + characterName) as GameObject;
		GameObject calloutCharacter = Instantiate (unlockCharacter, Vector3.zero, Quaternion.identity) as GameObject;
		calloutCharacter.transform.parent = unlockLoader.transform;
		calloutCharacter.transform.localPosition = Vector3.zero;
	}
}
