/*
 * Settings panel that restores the music, aim-assist and video-recording toggles on Start from
 * PlayerPrefs and the MusicManager. It then routes button clicks to those toggles and to the legal
 * buttons, the support email and the social links. Each toggle marks its state by giving the
 * chosen label the large font in white and the other label the normal font in gray. A toggle
 * returns early when asked for the state it already holds. Aim assist and recording save their
 * choice to PlayerPrefs, music is passed to the MusicManager, and sound effects change only the
 * labels. isMP decides what the Facebook button opens and whether closing hides or destroys the
 * panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsPanelManager : MonoBehaviour
{
    public UIFont normal;
    public UIFont large;
    public UILabel musicOnLabel;
    public UILabel musicOffLabel;
    public UILabel sfxOnLabel;
    public UILabel sfxOffLabel;
    public UILabel recordOnLabel;
    public UILabel recordOffLabel;
    public UILabel aimOnLabel;
    public UILabel aimOffLabel;
    
    public GameObject btnLegal;
    public GameObject legalButtons;
	
    public TextAsset eula;
    public TextAsset privacyPolicy;
    public TextAsset ToS;
    private string legalString;
	
    private ServerController servController;
    
    private MusicManager BGM;

    private bool playMusic;
    private bool playSFX;
    private bool recordVideo;
    private bool aimAssist;

    [SerializeField]
    private bool isMP;
    
    void Start ()
    {
        // Every UIAnchor under the panel is pointed at the camera of the object tagged HUDCamera.
        UIAnchor[] anchors = this.transform.GetComponentsInChildren<UIAnchor>();
        foreach (UIAnchor anchor in anchors)
        {
            anchor.uiCamera = GameObject.FindGameObjectWithTag("HUDCamera").camera;
        }

        BGM = GameObject.FindGameObjectWithTag("Music").GetComponent<MusicManager>();
       
        // playMusic is set to the opposite of the current music state first, so the early return
        // in ToggleMusicButtons does not skip repainting. With music on, playMusic becomes false
        // and ToggleMusicButtons(true) then repaints the labels. Without a saved key, the labels
        // show music as on.
        if ( PlayerPrefs.HasKey("PlayMusic") )
        {
            playMusic = !BGM.GetMusicToggle();
            if(BGM.GetMusicToggle()){
                ToggleMusicButtons( true );
            } else{
                ToggleMusicButtons( false );
            }
        }
        else
        {
            playMusic = false;
            ToggleMusicButtons( true );
        }

        // aimAssist starts false, so a stored 1 passes the change check directly. For a stored 0
        // or a missing key, aimAssist is first set to true so ToggleAimAssistButtons(false) goes
        // ahead; a missing key therefore ends up off and saves 0.
        if ( PlayerPrefs.HasKey("AimAssist") )
        {
            int nValue = PlayerPrefs.GetInt("AimAssist");
            if(nValue == 1)
            {
                Debug.Log("Has Aim Key and is 1");
                ToggleAimAssistButtons(true);
            }
            else
            {
                Debug.Log("Has Aim Key and is 0");
                aimAssist = true;
                ToggleAimAssistButtons(false);
            }
            
        }
        else
        {
            Debug.Log("No Aim Key");
            aimAssist = true;
            ToggleAimAssistButtons(false);
        }

        // This branch is also taken when Kamcord.IsEnabled() is false, even without a saved key.
        // In that case GetInt returns its default of 0.
        if ( PlayerPrefs.HasKey("RecordVideo") || ! Kamcord.IsEnabled())
        {
            int nValue = PlayerPrefs.GetInt("RecordVideo");
            if(nValue == 1)
            {Debug.Log("Has Record Key and is 1");
                ToggleRecordButtons(true);
            }
            else
            {
                Debug.Log("Has Record Key and is 0");
                recordVideo = true;
                ToggleRecordButtons(false);
            }

            // When recording is unavailable, ToggleRecordButtons paints the off state and saves 0,
            // whatever value was stored.
            if (! Kamcord.IsEnabled())
            {
                recordVideo = true;
                ToggleRecordButtons(false);
            }
        }
        else
        {
            Debug.Log("No Record Key");
            // With no saved key and recording available, the on state is painted and 1 is saved.
            recordVideo = false;
            ToggleRecordButtons( true );
        }
    }
    
    void Update ()
    {
    }
    
    void SendSFXChange(){
        Debug.Log("Send SFX Change");
    }

    void LoginSucceeded()
    {
        FacebookManager.preLoginSucceededEvent -= LoginSucceeded;
    }

    /// <summary>
    /// In multiplayer without a valid session, it only logs in with publish permissions. Its
    /// LoginSucceeded handler just unsubscribes, so the request dialog appears on a later click.
    /// With a session, it opens the app-request dialog with a fixed message and title. Outside
    /// multiplayer, it opens the game's Facebook page in the browser.
    /// </summary>
    void OpenFacebook()
    {
        if (isMP)
        {
        if ( FacebookAndroid.isSessionValid() == false )
        {
            // Set handler
            string[] permissions = new string[]{"publish_actions", "publish_stream"};
            FacebookManager.preLoginSucceededEvent += LoginSucceeded;
            FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.FBSessionLoginBehaviorSSOWithNoFallback);
            
            // Request Facebook login
            FacebookAndroid.loginWithPublishPermissions( permissions );

        }
        else
            {
                 Dictionary<string, string> param = new Dictionary<string, string>{
                        { "message" , "Come play NinjaTimePirates!"}, 
                        { "title" , "Ninja Time Pirates"}
                    };
                FacebookAndroid.showDialog("apprequests", param);
            }
        }
        else
        {
            Application.OpenURL("https://www.facebook.com/pages/ExampleGame/000000000000000");
        }
    }

    void OpenTwitter()
    {
        Application.OpenURL ("https://twitter.com/ExampleStudio");
    }

    void OpenSupportEmail()
    {
        // The mail body carries the device's unique identifier and a fixed platform version line.
        EtceteraAndroid.showEmailComposer("support@studio.example", "Customer Support",
            "User ID: " + SystemInfo.deviceUniqueIdentifier +
                "\nVersion: 2.0.1 ANDROID\n", 
            true);
    }
        
    /// <summary>
    /// Replaces the single Legal button with the buttons for the individual documents.
    /// </summary>
    void EnableLegalButtons(){
        legalButtons.SetActive(true);
        btnLegal.SetActive(false);
    }
    
    /// <summary>
    /// Music clicks update both the labels and the MusicManager. SFX, record and aim-assist clicks
    /// go only through their toggle methods. RestorePurchases is accepted and does nothing, and
    /// unknown names are only logged.
    /// </summary>
    void HandleClick( string name )
    {
        switch ( name )
        {   
			case "Legal":
                EnableLegalButtons();
				break;
			case "Support":
                OpenSupportEmail();
				break;
            case "RestorePurchases":
				break;
			case "Facebook":
                OpenFacebook();
				break;
			case "Twitter":
                OpenTwitter();
				break;
			case "Close":
                ClosePanel();
				break;
            case "EULA":
                DisplayLegalDoc( eula );
                break;
            case "TOS":
                DisplayLegalDoc( ToS );
                break;
            case "Privacy":
                DisplayLegalDoc( privacyPolicy );
                break;

            case "MusicOff":
                ToggleMusicButtons( false );
                	BGM.ToggleMusic(false);
                break;
            case "MusicOn":
                ToggleMusicButtons( true );
                BGM.ToggleMusic(true);

                break;
            case "SfxOn":
                ToggleSFXButtons( true );
                break;
            case "SfxOff":
                ToggleSFXButtons( false );
                break;

            case "RecordOff":
                ToggleRecordButtons(false);
                break;
            case "RecordOn" :
                ToggleRecordButtons(true);
                break;
            case "AimAssistOff" :
                ToggleAimAssistButtons(false);
                break;
            case "AimAssistOn" :
                ToggleAimAssistButtons(true);
                break;



            default:
                Debug.Log("Do not have a case for: " + name);
                break;
       }
    }
    
    /// <summary>
    /// The check against playMusic makes a repeat click on the active option change nothing.
    /// </summary>
    void ToggleMusicButtons( bool isMusicOn )
    {
        if ( playMusic == isMusicOn ) return;
        
        if ( isMusicOn )
        {
            musicOnLabel.font = large;
            musicOnLabel.color = Color.white;
            
            musicOffLabel.font = normal;
            musicOffLabel.color = Color.gray;
        }
        else
        {
            musicOffLabel.font = large;
            musicOffLabel.color = Color.white;
            
            musicOnLabel.font = normal;
            musicOnLabel.color = Color.gray;
        }
        
        playMusic = isMusicOn;
    }

    void ToggleSFXButtons ( bool isSFXOn )
    {
        if ( playSFX == isSFXOn ) return;
        Debug.Log("toggling sfx buttons");
        if ( isSFXOn )
        {
            sfxOnLabel.font = large;
            sfxOnLabel.color = Color.white;
            
            sfxOffLabel.font = normal;
            sfxOffLabel.color = Color.gray;
        }
        else
        {
            sfxOffLabel.font = large;
            sfxOffLabel.color = Color.white;
            
            sfxOnLabel.font = normal;
            sfxOnLabel.color = Color.gray;
        }
        
        playSFX = isSFXOn;
    }

    /// <summary>
    /// When recording is not enabled, each call paints the off state and saves 0 before the usual
    /// change check runs.
    /// </summary>
    private void ToggleRecordButtons( bool record )
    {
        Debug.Log(recordVideo + " | " + record);
        
        if (! Kamcord.IsEnabled())
        {
            recordVideo = false;
            recordOffLabel.font = large;
            recordOffLabel.color = Color.white;
            
            recordOnLabel.font = normal;
            recordOnLabel.color = Color.gray;
            PlayerPrefs.SetInt("RecordVideo", 0);
            PlayerPrefs.Save();
        }

        if ( recordVideo == record ) return;
        
        if ( record )
        {
            recordOnLabel.font = large;
            recordOnLabel.color = Color.white;
            
            recordOffLabel.font = normal;
            recordOffLabel.color = Color.gray;
            Debug.Log("Setting Record Key to 1");
            PlayerPrefs.SetInt("RecordVideo" , 1);
            PlayerPrefs.Save();
        }
        else
        {
            recordOffLabel.font = large;
            recordOffLabel.color = Color.white;
            
            recordOnLabel.font = normal;
            recordOnLabel.color = Color.gray;
            PlayerPrefs.SetInt("RecordVideo" , 0);
            PlayerPrefs.Save();
            Debug.Log("Setting Record Key to 0");

        }
        
        recordVideo = record;
    }

    /// <summary>
    /// Each real change is saved immediately with PlayerPrefs.Save, so Start reads the same value
    /// the next time the panel opens.
    /// </summary>
    private void ToggleAimAssistButtons(bool isAssistOn)
    {
        Debug.Log(aimAssist + " | " + isAssistOn);
      if ( aimAssist == isAssistOn ) return;
        
        if ( isAssistOn )
        {
            aimOnLabel.font = large;
            aimOnLabel.color = Color.white;
            
            aimOffLabel.font = normal;
            aimOffLabel.color = Color.gray;
            PlayerPrefs.SetInt("AimAssist", 1);
            PlayerPrefs.Save();
            Debug.Log("Setting Aim Assist Key to 1");
        }
        else
        {
            aimOffLabel.font = large;
            aimOffLabel.color = Color.white;
            
            aimOnLabel.font = normal;
            aimOnLabel.color = Color.gray;
            PlayerPrefs.SetInt("AimAssist" , 0);
            PlayerPrefs.Save();
            Debug.Log("Setting Aim Assist Key to 0");
 
        }
        
        aimAssist = isAssistOn;
    }

    /// <summary>
    /// In multiplayer the panel is only hidden, so the same instance and its fields are reused when
    /// it opens again. Otherwise the panel object is destroyed.
    /// </summary>
    void ClosePanel(){
        if (isMP)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    
    void DisplayLegalDoc( TextAsset legalDoc )
    {
    	
    }
    
    /// <summary>
    /// Uses the saved UserName when it is not empty, since a missing key reads as an empty string.
    /// Otherwise it uses servController's userName when that is set, and falls back to "Nickname".
    /// </summary>
    string getUsername()
    {
        string theName = "Nickname";
        
        if(PlayerPrefs.GetString("UserName") != string.Empty)
        {
            theName = PlayerPrefs.GetString("UserName");
        }
        else if(servController != null)
        {
            theName = servController.userName;
        }
        
        return theName;
    }
    
    string getVersion()
    {
        return "1.0.3";
    }
    
    void iconPressedHandler( GameObject icon ){
    }
}
