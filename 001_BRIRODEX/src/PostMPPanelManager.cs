/*
 * Shows the outcome of a multiplayer raid and lets the player leave or share it. A caller stores
 * the loot and score with SetLootValues, which also fills both damage labels from the
 * MultiplayerObj when one exists. DisplayEndResults then fills the victory or defeat labels from
 * those stored fields and builds the share text. The Facebook and Twitter buttons post that text,
 * logging in first when needed and finishing the post from the login event handler. Next reports
 * the raid to the ServerController or advances the tutorial, then loads the editor scene; its
 * collider is enabled one second after Start.
 */
using UnityEngine;
using System.Collections;

public class PostMPPanelManager : MonoBehaviour
{
    [SerializeField]
    GameObject defeatContainer;
    [SerializeField]
    UILabel d_damageDoneLabel;
    [SerializeField]
    UILabel d_coinsCollected;
    [SerializeField]
    UILabel d_dmCollected;
    [SerializeField]
    UILabel d_coinsRemaining;
    [SerializeField]
    UILabel d_dmRemaining;
    [SerializeField]
    UILabel d_score;

    [SerializeField]
    GameObject victoryContainer;
    [SerializeField]
    UILabel v_coinsCollected;
    [SerializeField]
    UILabel v_dmCollected;
    [SerializeField]
    UILabel v_damageDoneLabel;
    [SerializeField]
    UILabel v_score;
    [SerializeField]
    GameObject fireworks;

    [SerializeField]
    AudioSource endMissionSound;
	
	[SerializeField]
	UISprite [] medallions;

    [SerializeField]
    GameObject nextBtn;

    /// <summary>
    /// The loot and score values are written only by SetLootValues and stay 0 until then; the
    /// result screens read them, so SetLootValues has to run before DisplayEndResults for real
    /// numbers to appear.
    /// </summary>
    int DMCurrencyChange = 0;
    int GoldCurrencyChange = 0;
    int totalGold = 0;
    int totalDM = 0;
    int scoreDiff = 0;
    bool bNext = false;

    /// <summary>
    /// Share text built by whichever result screen was shown last; it stays empty until
    /// DisplayEndResults runs. It is posted unchanged to Facebook, and to Twitter with a handle
    /// appended only when a login came first.
    /// </summary>
    string szPost = "";
    /// <summary>
    /// postOnce and m_bPostedFBScore are set together once a Facebook post is sent, so later clicks
    /// or login events send nothing more.
    /// </summary>
    private bool postOnce = false;
    private bool m_bPostedFBScore = false;
    private bool m_bPostedTwitterScore = false;
    private bool m_bPostedGCScore = false;
    [SerializeField]
    GameObject m_GameCenter;
    [SerializeField]
    GameObject m_Kamcord;

    void Start()
    {
        // Removes every sibling under this panel's parent whose name contains "Health". Destroy is
        // deferred to the end of the frame, so calling it while iterating the parent's children
        // does not skip any of them.
        foreach (Transform child in transform.parent)
        {
            if (child.name.Contains("Health"))
            {
                Destroy(child.gameObject);
            }
        }
        Destroy(m_GameCenter);
        // DelayedNextButton waits one second and then enables the Next button's collider, which is
        // what lets that button take clicks.
        StartCoroutine(DelayedNextButton());
    }

    IEnumerator DelayedNextButton()
    {
        yield return new WaitForSeconds(1.0f);
        nextBtn.collider.enabled = true;
    }

    void Update()
    {
        
    }

    /// <summary>
    /// Dispatches on the clicked button's name. Names other than the four listed are only logged,
    /// and "GameCenter" is accepted but does nothing.
    /// </summary>
    void HandleClick(string buttonName)
    {
        switch (buttonName)
        {
            case "Next":
                // Either object may be absent. Unless the tutorial is on its RaidResult step, the
                // raid is reported to the ServerController when one is found.
                GameObject objDiag = GameObject.Find("MPTutorialManager");
                GameObject objServer = GameObject.Find("ServerController");
                if (objDiag != null && objDiag.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.RaidResult)
                {
                    objDiag.GetComponent<MPTutorialManager>().NextPage();
                }
                else if (objServer != null)
                {
                    objServer.GetComponent<ServerController>().ReportRaiderAttacked(false);
                    objServer.GetComponent<ServerController>().isRaiding = false;
                    objServer.GetComponent<ServerController>().showAd = true;
                }
                // The scene load runs after either branch, and also when neither object exists.
                LoadManager.Instance.LoadSceneAndMPEditor();
                break;
            case "Facebook":
                PostToFacebook();
                break;
            case "Twitter":
                PostToTwitter();
                break;
            case "GameCenter":
                break;
            default:
                Debug.Log("No case found for: " + buttonName);
                break;
        }
    }

    /// <summary>
    /// Any positive star count shows the victory screen with that many medallions lit; zero or a
    /// negative count shows defeat. If the tutorial is waiting on its LoadResults step, it is then
    /// advanced one page.
    /// </summary>
    public void DisplayEndResults(int numStars)
    {
        if (numStars > 0)
            ShowVictoryScreen(numStars);
        else
            ShowDefeatScreen();
        
        GameObject objDiag = GameObject.Find("MPTutorialManager");
        if(objDiag!=null){
        if (objDiag.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.LoadResults)
        {
            objDiag.GetComponent<MPTutorialManager>().NextPage();
        }
        }
    }

    void ShowDefeatScreen()
    {
        defeatContainer.SetActive(true);
        victoryContainer.SetActive(false);
        d_coinsCollected.text = GoldCurrencyChange.ToString();
        d_dmCollected.text = DMCurrencyChange.ToString();
        d_score.text = scoreDiff.ToString();
        // The defeat share text has no star count and reuses the label text just set, so it always
        // matches the numbers on screen.
        szPost = "I just got " + d_coinsCollected.text + " gold coins and " + d_dmCollected.text + " darkmatter while raiding!";
    }
    
    void ShowVictoryScreen(int numStars)
    {
        defeatContainer.SetActive(false);
        victoryContainer.SetActive(true);
        fireworks.gameObject.SetActive(true);
        endMissionSound.Play();
        v_coinsCollected.text = GoldCurrencyChange.ToString();
        v_dmCollected.text = DMCurrencyChange.ToString();
        v_score.text = scoreDiff.ToString();

        // Lights the first numStars medallions and ghosts the rest. For example, 2 stars with 3
        // medallions gives lit, lit, ghost; a count above the array length lights them all.
        for ( int i = 0; i < medallions.Length; i++ )
        {
            if ( i < numStars )
            {
                medallions[i].spriteName = "victoryMedallion";
            }
            else
            {
                medallions[i].spriteName = "medallionGhost";
            }
        }

        szPost = "I just got " + numStars + " stars, " + v_coinsCollected.text + " gold coins, and " + v_dmCollected.text + " darkmatter while raiding! Come join in on the fun!";
    }

    /// <summary>
    /// Writes both the defeat and victory labels, so the value is correct whichever screen is
    /// shown.
    /// </summary>
    public void SetDamageDone(string dmg)
    {
        d_damageDoneLabel.text = dmg;
        v_damageDoneLabel.text = dmg;
    }

    /// <summary>
    /// Only the defeat screen has labels for the loot left behind.
    /// </summary>
    public void SetLootRemainingValues(int goldRemaining, int darkMatter)
    {
        d_coinsRemaining.text = goldRemaining.ToString();
        d_dmRemaining.text = darkMatter.ToString();
    }
    
    /// <summary>
    /// Besides storing the values, it writes the percentage of buildings cleared, with one decimal,
    /// to both damage labels when a MultiplayerObj is found. For example, 42.567 becomes "42.6%".
    /// Without that object, the damage labels are left unchanged.
    /// </summary>
    public void SetLootValues(int goldStolen, int goldTotal, int dmStolen, int dmTotal, int scoreChange)
    {
        DMCurrencyChange = dmStolen;
        GoldCurrencyChange = goldStolen;
        totalGold = goldTotal;
        totalDM = dmTotal;
        scoreDiff = scoreChange;
        GameObject objDiag = GameObject.Find("MultiplayerObj");
        if(objDiag != null){
            SetDamageDone(objDiag.GetComponent<MultiplayerObj>().BuildingsCleared().ToString("0.0") + "%");
        }
        Debug.Log("Objective is: " + objDiag);
    }

    /// <summary>
    /// Handler for a failed Twitter request. It removes both result handlers so they do not fire
    /// again on a later request, and closes the progress dialog that was opened before posting.
    /// </summary>
    void TwitterFailed(object result)
    {
        // unregister from the failed and completion events
        TwitterManager.requestDidFailEvent -= TwitterFailed;
        TwitterManager.requestDidFinishEvent -= TwitterPosted;
        EtceteraAndroid.hideProgressDialog();
    }
    /// <summary>
    /// Handler for a finished Twitter request. It closes the progress dialog and removes itself
    /// from the finish event.
    /// </summary>
    void TwitterPosted(object result)
    {
        // unregister from the completion event
        TwitterManager.requestDidFinishEvent -= TwitterPosted;
        EtceteraAndroid.hideProgressDialog();
    }
    /// <summary>
    /// After login, the handler subscribes to the finish and fail events. It also appends the handle
    /// suffix, which the direct-post path does not.
    /// </summary>
    void TwitterLoggedIn(string result)
    {
        // Unsubscribing first makes sure a later login does not trigger this post again.
        TwitterManager.loginSucceededEvent -= TwitterLoggedIn;

        TwitterManager.requestDidFinishEvent += TwitterPosted;
        TwitterManager.requestDidFailEvent += TwitterFailed;
        EtceteraAndroid.showProgressDialog("", "Posting to Twitter...");
        TwitterAndroid.postStatusUpdate(szPost + " @ExampleGame");
    }
    /// <summary>
    /// When no one is logged in, it shows the login dialog and leaves the post to TwitterLoggedIn.
    /// Otherwise it subscribes the finish and fail handlers before posting, so either event finds
    /// them. The Twitter flag is set on both paths as soon as the request starts.
    /// </summary>
    void PostToTwitter()
    {
        if (!TwitterAndroid.isLoggedIn())
        {
            TwitterManager.loginSucceededEvent += TwitterLoggedIn;
            TwitterAndroid.showLoginDialog();
        }
        else
        {
            TwitterManager.requestDidFinishEvent += TwitterPosted;
            TwitterManager.requestDidFailEvent += TwitterFailed;
            EtceteraAndroid.showProgressDialog("", "Posting to Twitter...");
            TwitterAndroid.postStatusUpdate(szPost);
        }
        m_bPostedTwitterScore = true;
    }
    private void PostGameCenterScoreAndAuthenticate(int score, string leaderBoard)
	{
	}
	private void PostGameCenterScore(int score, string leaderBoard)
	{
	}
	
	/// <summary>
	/// Without a valid session, it logs in with publish permissions and leaves the post to
	/// LoginSucceeded. With a session, it posts szPost with a link, title, image and caption. The
	/// progress dialog is closed in the callback whether or not an error came back.
	/// </summary>
	void PostToFacebook()
	{
        if( ! m_bPostedFBScore)
        {
		    if ( FacebookAndroid.isSessionValid() == false)
		    {
			    string[] permissions = new string[]{"publish_actions", "publish_stream"};
    			
			    FacebookAndroid.setSessionLoginBehavior( FacebookSessionLoginBehavior.FBSessionLoginBehaviorSSOWithNoFallback);
			    // The handler is subscribed before the login call so the success event cannot be
			    // missed.
			    FacebookManager.preLoginSucceededEvent += LoginSucceeded;
    		
			    FacebookAndroid.loginWithPublishPermissions( permissions );
		    }
		    else if(! postOnce)
		    {
			    EtceteraAndroid.showProgressDialog("", "Posting to Facebook...");
    		
			    Facebook.instance.postMessageWithLinkAndLinkToImage(szPost,						// Message
				    "https://www.facebook.com/examplegame",					                // Link
				    "Ninja Time Pirates",									                // Title
				    "http://www.game.example/images/slider-gallery/character-retro.png",	// Link to image
				    "Like our Facebook Page!",								            // Caption
				    (error, responseObject) =>
				    {
                        EtceteraAndroid.hideProgressDialog();
				    } );
		    	
			    // Both flags are set as soon as the request is sent, before the callback runs, so
			    // repeated clicks during the post send nothing more.
			    postOnce = true;
                m_bPostedFBScore = true;
		    }
        }
	}
	
	/// <summary>
	/// Runs on the pre-login success event. It unsubscribes itself first, then sends the same post
	/// as PostToFacebook unless one was already sent.
	/// </summary>
	void LoginSucceeded()
	{
		FacebookManager.preLoginSucceededEvent -= LoginSucceeded;
		
		if ( postOnce == false)
		{
			EtceteraAndroid.showProgressDialog("", "Posting to Facebook...");
			
			Facebook.instance.postMessageWithLinkAndLinkToImage(szPost,						      // Message
				"https://www.facebook.com/examplegame",					                  // Link
				"Ninja Time Pirates",									                          // Title
				"http://www.game.example/images/slider-gallery/character-retro.png",	// Link to image
				"Like our Facebook Page!",								                          // Caption
				(error, responseObject) =>
				{
                    EtceteraAndroid.hideProgressDialog();
				} );
			
			postOnce = true;
            m_bPostedFBScore = true;
		}
	}
	
	void FBReAuthorization()
	{
        
	}
}
