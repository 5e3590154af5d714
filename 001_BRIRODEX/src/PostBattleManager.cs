/*
 * Drives the post-battle screen's buttons: HandleClick rebuilds the share text from the shown wave
 * and time labels and the score, then goes on to the mission screen, opens the Kamcord view, or
 * shares to Facebook or Twitter. Sharing goes through a login step when no session exists and
 * continues in event handlers that unsubscribe themselves, while per-service flags stop a second
 * post. Start checks the connection once, and that result gates both share buttons.
 */
using UnityEngine;

public class PostBattleManager : MonoBehaviour
{
	public int nScore = 0;
	public int nWaves = 0;
	private bool m_bPostedFBScore = false;
	private bool m_bPostedGCScore = false;
	private bool m_bPostedTwitterScore = false;

	bool hasInternet = true;

	public UILabel _EnemiesKilled;
	public UILabel _Score;
	public UILabel _WavesCompleted;
	public UILabel _TotalTime;
	public UILabel _Deaths;
	public UILabel _DarkMatterGained;
	public UILabel _GoldGained;
	public bool postOnce;
	public GameObject m_GameCenter;
	string szPost = string.Empty;

	void Start()
	{
		// Checked once; a connection gained or lost later does not change the share buttons.
		hasInternet = ServerController.CheckInternet();
		Destroy(m_GameCenter.gameObject);
		if (!Kamcord.IsEnabled())
		{
			GameObject kamcordObj = GameObject.Find("Kamcord");
			if (kamcordObj != null) Destroy(kamcordObj);
		}
	}

	void OnDestroy()
	{
		// Time.timeScale is global, so leaving this screen restores normal game speed for the next
		// scene.
		Time.timeScale = 1.0f;
	}

	void Update()
	{
	}

	public void OpenPostBattlePanel()
	{
	}

	void TwitterPosted(object result)
	{
		// Both handlers are removed on success and on failure, so later requests do not call back
		// here.
		TwitterManager.requestDidFinishEvent -= TwitterPosted;
		TwitterManager.requestDidFailEvent -= TwitterPostFailed;
		EtceteraAndroid.hideProgressDialog();
	}

	void TwitterPostFailed(object error)
	{
		TwitterManager.requestDidFinishEvent -= TwitterPosted;
		TwitterManager.requestDidFailEvent -= TwitterPostFailed;
		EtceteraAndroid.hideProgressDialog();
	}

	void TwitterLoggedIn(string result)
	{
		TwitterManager.loginSucceededEvent -= TwitterLoggedIn;
		// Subscribes to the result events only after login, then posts the same way as the
		// logged-in path of PostToTwitter.
		TwitterManager.requestDidFinishEvent += TwitterPosted;
		TwitterManager.requestDidFailEvent += TwitterPostFailed;
		szPost = "I made it to wave " + _WavesCompleted.text + " of @ExampleGameStudio Battle Mode! Can you top my score of "+nScore+", and a time of "+_TotalTime.text +"? #NinjaTimePirates";
		EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Twitter...");
		TwitterAndroid.postStatusUpdate(szPost);
		// Set when the request is sent rather than when it succeeds, so a failed post is not
		// retried from this screen.
		m_bPostedTwitterScore = true;
	}

	void PostToTwitter()
	{
		if (!m_bPostedTwitterScore)
		{
			szPost = "I made it to wave " + _WavesCompleted.text + " of @ExampleGameStudio Battle Mode! Can you top my score of "+nScore+", and a time of "+_TotalTime.text +"? #NinjaTimePirates";	
			if (!TwitterAndroid.isLoggedIn())
			{
				// The login handler does the post; this path only opens the login dialog.
				TwitterManager.loginSucceededEvent += TwitterLoggedIn;
				TwitterAndroid.showLoginDialog();
			}
			else
			{
				TwitterManager.requestDidFinishEvent += TwitterPosted;
				TwitterManager.requestDidFailEvent += TwitterPostFailed;
				EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Twitter...");
				TwitterAndroid.postStatusUpdate(szPost);
				m_bPostedTwitterScore = true;
			}
		}
	}

	void PostToFacebook()
	{
		if (!m_bPostedFBScore)
		{
			// Without a valid session it logs in asking for publish permissions, and
			// LoginSucceeded posts afterward.
			if (!FacebookAndroid.isSessionValid())
			{
				string[] permissionsA = { "publish_actions", "publish_stream" };
				FacebookManager.preLoginSucceededEvent += LoginSucceeded;
				FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SuppressSSO);
				FacebookAndroid.loginWithPublishPermissions(permissionsA);
			}
			else
			{
				// postOnce and m_bPostedFBScore are both set on posting; postOnce is public, so
				// setting it in the Inspector also blocks this post.
				if (!postOnce)
				{
					EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Facebook...");
					// Posts szPost, the text HandleClick built just before; the callback only
					// hides the progress dialog.
					Facebook.instance.postMessageWithLinkAndLinkToImage(szPost, "https://www.facebook.com/examplegamepage", "Ninja Time Pirates", "http://www.game.example/images/slider-gallery/character-retro.png", "Like our Facebook Page!",
						(string arg1, object arg2) =>
						{
							EtceteraAndroid.hideProgressDialog();
						});
					m_bPostedFBScore = true;
					postOnce = true;
				}
			}
		}
	}

	void LoginSucceeded()
	{
		FacebookManager.preLoginSucceededEvent -= LoginSucceeded;
		if (!postOnce)
		{
			EtceteraAndroid.showProgressDialog(string.Empty, "Posting to Facebook...");
			Facebook.instance.postMessageWithLinkAndLinkToImage(szPost, "https://www.facebook.com/examplegamepage", "Ninja Time Pirates", "http://www.game.example/images/slider-gallery/character-retro.png", "Like our Facebook Page!",
				(string arg1, object arg2) =>
				{
					EtceteraAndroid.hideProgressDialog();
				});
			m_bPostedFBScore = true;
			postOnce = true;
		}
	}

	void FBReAuthorization()
	{
	}

	void PostGameCenterScoreAndAuthenticate(int score, string leaderBoard)
	{
	}

	void PostGameCenterScore(int score, string leaderBoard)
	{
	}

	void HandleClick(string name) 
	{
		// Rebuilt on every click before the switch, so Facebook posts use the current label text.
		szPost = "I made it to wave " + _WavesCompleted.text + " of Ninja Time Pirates: Battle Mode! Can you top my score of " + nScore + ", and a time of " + _TotalTime.text + "? #NinjaTimePirates";

		// Post to Game Center
		if (!m_bPostedGCScore)
		{
			PostGameCenterScore(nScore, "ChallengeScore");
		}

		// Unknown names do nothing beyond the text rebuild and the score call above.
		switch (name) 
		{
			case "Next":
				if (Kamcord.IsRecording())
				{
					Kamcord.StopRecording();
				}
				// Clears battle mode on the scene's MissionController before loading the mission
				// screen.
				GameObject.Find("MissionController").GetComponent<MissionController>().m_bBattleMode = false;
				LoadManager.Instance.LoadScene("MissionScreen", true);
				break;
			case "Kamcord":
				// Recording is stopped before the view opens.
				if (Kamcord.IsRecording())
				{
					Kamcord.StopRecording();
				}

				Kamcord.ShowView();
				break;
			case "Facebook":
				// hasInternet is the value read in Start.
				if (hasInternet)
				{
					PostToFacebook();
				}
				break;
			case "Twitter":
				if (hasInternet)
				{
					PostToTwitter();
				}
				break;
			case "GameCenter":
				break;
		}
	}
}
