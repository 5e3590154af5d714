/*
 * Drives the main play screen. Start fills the currency labels and picks the started or
 * not-started multiplayer and story buttons from saved progress and the tutorial. It also pops up
 * the Facebook time-gem offer, clears MissionController's mode flags, starts the social SDKs and
 * shows an interstitial every second visit. Update counts down the ServerController shield time
 * each frame, and HandleClick maps button names to scene loads, social logins and panels while
 * bEnabled is set. The saved AwardedTimeGems flag is shared: once a Facebook login or invite pays
 * the 50 gems, the popup stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayScreenManager : MonoBehaviour {
	
	private bool bisGameCenterLoggedIn =false;
	private bool bSentInvite =false;
	private bool bTwitter =false;
	private  bool bEnabled =false;
	public GameObject m_GameCenter;

	[SerializeField] Transform earnTimeGems;
	[SerializeField] GameObject rewardScreen;
	[SerializeField] GameObject treasurePanel;
	
	[SerializeField] GameObject multiplayerStarted;
	[SerializeField] GameObject multiplayerNotStarted;
	
	[SerializeField] GameObject singleplayerStarted;
	[SerializeField] GameObject singleplayerNotStarted;
	[SerializeField] UILabel timeGemLabel;
	[SerializeField] UILabel darkMatterLabel;
	
	[SerializeField] UILabel goldLabel;

	[SerializeField] UILabel shieldLabel;
	
	[SerializeField] GameObject socialNetworking;
	
	[SerializeField] GameObject socialNetworkingAndroid;
	[SerializeField] Transform earnTimeGemsAndroid;
	[SerializeField] GameObject rewardScreenAndroid;
	
	bool hasInternet = true;
	
	bool firstTry = true;
	
	private bool isShielded;
	
	private TutorialManager tutorial;
	private ServerController _database;	

	// Use this for initialization
	void Start () {
		// The ...Android panel is the one shown, which matches the ...Android popup and reward
		// objects that HandleClick and AnimateEarnPopup drive.
		socialNetworking.SetActive(false);
		socialNetworkingAndroid.SetActive(true);
			
			// Clicks are accepted from the first frame; the Chartboost callbacks below also set
			// this back to true.
			bEnabled =true;
		GameObject serverObject = GameObject.Find("ServerController");
		
        if (serverObject != null)
        {
            _database = serverObject.GetComponent<ServerController>();
        }
		
		UpdateCurrency();
		
		// GetInt yields 0 for a missing key, so a new player sees the not-started multiplayer
		// button.
		int mpTut = PlayerPrefs.GetInt("MPtutorialComplete");
		// "1-0" is the default when no progress key exists; PlayStory reads the same key with the
		// same default.
		string furCompleted = "1-0";
        if(PlayerPrefs.HasKey("FurthestCompleted"))
        {
            furCompleted = PlayerPrefs.GetString("FurthestCompleted");
        }
		if(mpTut == 0)
		{
			multiplayerStarted.SetActive(false);
			multiplayerNotStarted.SetActive(true);
		}
		else
		{
			multiplayerStarted.SetActive(true);
			multiplayerNotStarted.SetActive(false);
		}
		
		GameObject tutObject = GameObject.FindGameObjectWithTag("Tutorial");
		
		if(tutObject != null)
		{
			tutorial = tutObject.GetComponent<TutorialManager>();
			// With a tutorial object, an m_nIndex of 20 or a finished level counts as started and
			// sends MissionController to mission select.
			if(tutorial.m_nIndex == 20 || tutorial.FinishedLevel())
			{
				GameObject.Find("MissionController").GetComponent<MissionController>().goToMissionSelect = true;
				singleplayerStarted.SetActive(true);
				singleplayerNotStarted.SetActive(false);
			}
			else
			{
				singleplayerStarted.SetActive(false);
				singleplayerNotStarted.SetActive(true);
			}
		}
		else
		{
			if(furCompleted != "1-0")
			{
				// Without a tutorial, any saved progress marks story as started, but progress
				// "1-7" or "2-6" leaves goToMissionSelect unchanged.
				if(furCompleted != "1-7" && furCompleted != "2-6")
				{
					GameObject.Find("MissionController").GetComponent<MissionController> ().goToMissionSelect = true;
				}
				singleplayerStarted.SetActive(true);
				singleplayerNotStarted.SetActive(false);
			}
			else
			{
				singleplayerStarted.SetActive(false);
				singleplayerNotStarted.SetActive(true);
			}
		}
		
		if(PlayerPrefs.GetInt("AwardedTimeGems") == 0)
		{
			
			int popupCount = PlayerPrefs.GetInt("EarnFBTimeGems", 0);
			// Trace from no saved count: 0 % 3 == 0 shows the popup and stores 1, and the next two
			// visits store 2 and 3. On the fourth visit 3 % 3 == 0 shows it again and resets the
			// count to 1, so it appears on visits 1, 4 and 7 until the gems are awarded.
			if(popupCount %3 == 0)
			{
				StartCoroutine(AnimateEarnPopup());
				PlayerPrefs.SetInt("EarnFBTimeGems", 1);
				PlayerPrefs.Save();
			}
			else
			{
				popupCount++;
				PlayerPrefs.SetInt("EarnFBTimeGems", popupCount);
				PlayerPrefs.Save();
			}
			
			
		}
		
		// MPEditor and PlayChallenge set these flags to true, so clearing them here keeps a mode
		// chosen before returning from staying set.
		if(GameObject.Find("MissionController") != null)
		{
			MissionController mCon = GameObject.Find("MissionController").GetComponent<MissionController>();
			mCon.m_bBattleMode = false;
			mCon.m_bTimeRaid = false;
		}
		
		// Checked once per visit; the Twitter and Facebook buttons do nothing while it is false.
		hasInternet = ServerController.CheckInternet();
		
		GameManager.Instance.ToString();

		TwitterAndroid.init("YOUR_TWITTER_CONSUMER_KEY", "YOUR_TWITTER_CONSUMER_SECRET");
		
		FacebookAndroid.init(true);
		
		Destroy(m_GameCenter.gameObject);
		
		GameObject temp = GameObject.FindGameObjectWithTag("Tutorial");
		// Counter trace: the stored 0 becomes 1 and is saved; the next qualifying visit makes 2,
		// which shows the interstitial unless BoughtNoAds is set and saves 0. The ad therefore
		// comes every second visit made outside an unfinished tutorial.
		if(temp == null || (temp != null && temp.GetComponent<TutorialManager>().FinishedLevel()))
		{
			int adCount = PlayerPrefs.GetInt("ShowChartboostAd", 0);
			adCount +=1;
			
			if(adCount >= 2)
			{
				int noAds = PlayerPrefs.GetInt("BoughtNoAds");
				if(noAds == 0)
					ChartboostAndroid.showInterstitial(CBLocation.CBLocationHomeScreen);
				
				adCount = 0;
			}
			
			PlayerPrefs.SetInt("ShowChartboostAd", adCount);
			PlayerPrefs.Save();
		}
		
	}
	
	/// <summary>
	/// Either Chartboost outcome detaches both handlers, so whichever fires first ends the pair,
	/// and each one re-enables HandleClick.
	/// </summary>
	private void didFailEvent(CBLocation obj) {
		ChartboostAndroidManager.didFinishInterstitialEvent -= didFinishEvent;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailEvent;
		bEnabled = true;
	}
	
	private void failedGoogleLogin(string error)
	{
		if(firstTry)
		{
			firstTry = false;
		}
	}
	
	private void authenticationSucceededEvent(string playerId) {
		

	}
	
	private void didFinishEvent(string obj) {
		ChartboostAndroidManager.didFinishInterstitialEvent -= didFinishEvent;
		ChartboostAndroidManager.didFailToCacheInterstitialEvent -= didFailEvent;
		bEnabled = true;
	}
	
    void playerauthenticate () 
    {
    }
 
 
    void playerdidnotauthenticate(string msg) 
    {
    }
	
	/// <summary>
	/// Called from Start, after the Facebook reward, on Back, and by name through SendMessage, such
	/// as the message BoostsStore sends to its parent.
	/// </summary>
	void UpdateCurrency()
	{
		goldLabel.text = ItemManager.Instance.GetGold().ToString();
		darkMatterLabel.text = ItemManager.Instance.GetDarkMatter().ToString();
		timeGemLabel.text = ItemManager.Instance.GetTimeGems().ToString();
	}
	
	// Update is called once per frame
	void Update () {
		if(_database != null && _database.GetComponent<ServerController>().isShielded)
		{
			if(shieldLabel == null)
			{
				return;
			}
			
			System.TimeSpan difference = System.DateTime.UtcNow - _database.GetComponent<ServerController>().shieldEndTime;
			// Duration() makes the difference positive; once the shield has expired, "None" is
			// shown instead and the chain below is skipped.
			difference = difference.Duration();
			if(System.DateTime.UtcNow > _database.GetComponent<ServerController>().shieldEndTime)
			{
				isShielded = false;
				
				shieldLabel.text = "None";
				return;

			}
			
			// Shows the largest non-zero unit and the next one down, dropping the second when it
			// is zero: 1 day 0 hours gives "Time: 1D", 2 h 5 m gives "Time: 2H 5M", and 42 s gives
			// "Time: 42S".
			if(difference.Days > 0 && difference.Hours > 0)
			{
				shieldLabel.text = "Time: " + difference.Days +"D " +difference.Hours +"H";
			}
			else if(difference.Days > 0 && difference.Hours ==0)
			{
				shieldLabel.text = "Time: " + difference.Days +"D";
			}
			else if(difference.Hours > 0 && difference.Minutes > 0)
			{
				shieldLabel.text = "Time: " +difference.Hours +"H " +difference.Minutes +"M";
			}
			else if(difference.Hours > 0 && difference.Minutes == 0)
			{
				shieldLabel.text = "Time: " +difference.Hours +"H";
			}
			else if(difference.Minutes > 0 && difference.Seconds > 0)
			{
				shieldLabel.text = "Time: " +difference.Minutes +"M " +difference.Seconds +"S";
			}
			else if(difference.Minutes > 0 && difference.Seconds == 0)
			{
				shieldLabel.text = "Time: " +difference.Minutes + "M";
			}
			else if(difference.Minutes == 0)
			{
				shieldLabel.text = "Time: " +difference.Seconds + "S";
			}
		}
		else
		{
			if(shieldLabel != null)
			{
				shieldLabel.text = "       None";
			}
			isShielded = false;
		}
	}
	
	/// <summary>
	/// Unsubscribes itself and marks the invite as sent, so the Facebook button won't reopen the
	/// dialog. It pays 50 time gems only while AwardedTimeGems is 0, then opens the app-request
	/// dialog.
	/// </summary>
	void FBLoginSuccess()
	{
		FacebookManager.preLoginSucceededEvent -= FBLoginSuccess;
		
		Dictionary<string, string> dict;
		dict = new Dictionary<string, string>();
    	dict.Add("message", "Come play NinjaTimePirates!");
		dict.Add("title", "NinjaTimePirates");
		
		bSentInvite = true;
		
		if(PlayerPrefs.GetInt("AwardedTimeGems") == 0)
		{
			PlayerPrefs.SetInt("AwardedTimeGems", 1);
			PlayerPrefs.Save();
			ItemManager.Instance.AddTimeGems(50);
			UpdateCurrency();
		}
		
		FacebookAndroid.showDialog("apprequests", dict);
	}
	
	void playerAuthenticated() 
	{
	}

	void playerDidNotAuthenticate (string msg) 
	{
	}
	


	
	void OpenMisssionScreen()
	{
		LoadManager.Instance.LoadScene("MissionScreen", true);
	}
	
	
	
	void HandleClick(string name)
	{
		if(!bEnabled)
			return;
		
		switch(name)
		{
			// Multiplayer is blocked while a started tutorial level is unfinished; otherwise a
			// squad of 4 with time raid on and the tutorial off is set before the editor loads.
			case "MPEditor":
				
				// Don't allow play if they are in a tutorial
				GameObject temp2 = GameObject.FindGameObjectWithTag("Tutorial");
				if(temp2 != null)
				{
					tutorial = temp2.GetComponent<TutorialManager>();
					if(tutorial != null && tutorial.hasStarted && !tutorial.FinishedLevel())
						return;
				}
				
				GA.API.Design.NewEvent("Play Count: Multiplayer");
				FlurryBinding.logEvent("Play Count: Multiplayer", false);

				MissionController mMission = GameObject.Find("MissionController").GetComponent<MissionController>();
				mMission.squadSize = 4;
				mMission.m_bTimeRaid = true;
				GameManager.Instance.ToString();
				GameManager.Instance.ToggleTutorial(false);
				LoadManager.Instance.LoadSceneAndMPEditor();
				GameManager.Instance.m_isMultiplayer = true;
			break;
			// Saved progress other than "1-0" goes to the mission screen and returns, so
			// m_isMultiplayer is set false only on the cutscene path.
			case "PlayStory":
			GameManager.Instance.ToggleTutorial(true);
			GA.API.Design.NewEvent("Play Count: Single");
			FlurryBinding.logEvent("Play Count: Single", false);
			
				string currentPos = "1-0";
		        if(PlayerPrefs.HasKey("FurthestCompleted"))
		        {
		            currentPos = PlayerPrefs.GetString("FurthestCompleted");
		        }
				
				
				if(currentPos != "1-0")
				{
					GameManager.Instance.ToString();
					OpenMisssionScreen();
					return;
				}
				else
				{
					Application.LoadLevel("ComicCutsceneTest01");
				}

                GameManager.Instance.m_isMultiplayer = false;
			break;
			// Battle mode always loads "Viking Arena" with a squad of 4 through squad setup.
			case "PlayChallenge":
				GameManager.Instance.ToString();
				GameManager.Instance.ToggleTutorial(false);
				MissionController mCon = GameObject.Find("MissionController").GetComponent<MissionController>();
				mCon.levelToLoad = "Viking Arena";
				mCon.squadSize = 4;
	

				mCon.m_bBattleMode = true;
				GameManager.Instance.m_isMultiplayer = false;	

			  	LoadManager.Instance.LoadScene("SquadSetup", true);
			break;
			case "GameCenter":
			  break;
			
			// When logged out this starts a login that sets bTwitter on success; when logged in it
			// opens a profile page in a web view.
			case "Twitter":
				if(hasInternet)
				{
			if(TwitterAndroid.isLoggedIn() == false)
			{
					TwitterManager.loginSucceededEvent += (string result)=>
				{
				
					Debug.Log(result);
				
					bTwitter = true;
				};
					TwitterAndroid.showLoginDialog();
			}
			else
			{			
				EtceteraAndroid.showWebView("https://twitter.com/ExampleGameStudio");
			}
			}
				
			break;
			
			case "Facebook":
				if(hasInternet)
				{
					if(!FacebookAndroid.isSessionValid())
					{
						string[] permissions = {"publish_actions", "publish_stream"};
			
				
						// The handler is attached before the login starts so the success event
						// reaches FBLoginSuccess, which then pays and sends the invite.
						FacebookManager.preLoginSucceededEvent += FBLoginSuccess;
						FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SUPPRESS_SSO);
						FacebookAndroid.loginWithPublishPermissions(permissions);
					}
					else
					{
						// An existing session sends the invite directly unless one was already
						// sent from this screen.
						if(!bSentInvite)
						{
							Dictionary<string, string> dict;
							dict = new Dictionary<string, string>();
						    dict.Add("message", "Come play NinjaTimePirates!");
							dict.Add("title", "Ninja Time Pirates");
				
							if(PlayerPrefs.GetInt("AwardedTimeGems") == 0)
							{
								PlayerPrefs.SetInt("AwardedTimeGems", 1);
								PlayerPrefs.Save();
								ItemManager.Instance.AddTimeGems(50);
							}
							
							FacebookAndroid.showDialog("apprequests", dict);
						}
					}					
				}
			
				break;
			// Hides the popup that Start animates in through AnimateEarnPopup.
			case "CloseEarnPopup":
				earnTimeGemsAndroid.gameObject.SetActive(false);
			break;
			
			case "RewardClose":
				rewardScreenAndroid.SetActive(false);
			break;
			
			case "Treasures":
				treasurePanel.SetActive(true);
			break;
			
			case "Back":
				UpdateCurrency();
				treasurePanel.SetActive(false);
			break;
			
		}
	}
	
	void LoginSucceeded()
	{
	}
	
	/// <summary>
	/// The tween is relative, so the popup moves up 100 local units from where it is over one
	/// second, and the highlight child appears only after that second.
	/// </summary>
	IEnumerator AnimateEarnPopup()
	{
		Holoville.HOTween.HOTween.To(earnTimeGemsAndroid, 1.0f, "localPosition", new Vector3(0,100), true);
		yield return new WaitForSeconds(1.0f);
		earnTimeGemsAndroid.Find("highlight").gameObject.SetActive(true);
	}
}
