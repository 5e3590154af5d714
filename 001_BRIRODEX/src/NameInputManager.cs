/*
 * Collects a username through the touch keyboard. The keyboard text is mirrored into a label each
 * frame, filtered characters are stripped out, and the result is cut to 12 characters. On Done,
 * ServerController is asked whether the name is taken, with didSucceed passed as the result
 * callback. If the name is free, didSucceed saves it, refreshes the HUD, advances the tutorial and
 * destroys this object; if it is taken, the tutorial popup text is set instead.
 */
using UnityEngine;
using System.Security;

public class NameInputManager : MonoBehaviour {
	
	[SerializeField] UILabel m_Input;
	[SerializeField] GameObject m_GameCenter;
	[SerializeField] GameObject m_Facebook;
	
	[SerializeField] ServerController _database;
	
	public delegate void isUserNameTaken(bool didSucceed);
	isUserNameTaken m_EventRef;
	public static event isUserNameTaken serverCallback;
	
	/// <summary>
	/// Every character here, including space, quotes, carriage return and newline, is removed from
	/// the name.
	/// </summary>
	public const string m_szFilter = "?/\\!@#$%^&*()-+=_><|{}[],~;:\"'\r\n ";
	private TouchScreenKeyboard mKeyboard;
	
	private bool isClearFirstOpen = false;
	
	// Use this for initialization
	void Start () {
		//the API updates are not done, so for now we gotta hide these buttons
		m_Facebook.SetActive( false );
		m_GameCenter.SetActive( false );
		
		_database = GameObject.Find("ServerController").GetComponent<ServerController>();
		OpenKeyboard();
	}
	
	void HandleClick(string buttonName)
	{
		switch(buttonName)
		{
		case "Done":
			SaveUserName();
			break;
		case "Facebook":
			ConnectToFacebook();
			break;
		case "GameCenter":
			GetGameCenterUserName();
			break;
		case "Input":
			OpenKeyboard();
			break;
		}
	}
	
	void OpenKeyboard()
	{
		// Only the first open clears the label; later opens start from the typed text, and an
		// existing inactive keyboard is simply reactivated.
		if( mKeyboard == null ) //start in the menu
		{
			if(!isClearFirstOpen)
			{
				isClearFirstOpen = true;
				m_Input.text = string.Empty;
			}
			mKeyboard = TouchScreenKeyboard.Open( m_Input.text, TouchScreenKeyboardType.Default, false );
		}
		else if( !mKeyboard.active )
		{
			mKeyboard.active = true;			
		}
	}
	
	void Update() 
	{
		if( mKeyboard != null)
		{
			if( mKeyboard.active )
			{
				m_Input.text = mKeyboard.text;
			}
			
			if( mKeyboard != null )
			{
				if( mKeyboard.wasCanceled || mKeyboard.done )
				{
					m_Input.text = mKeyboard.text;
					// Nulling the keyboard after done or cancel makes the next Input click open a
					// fresh one.
					mKeyboard = null;
				}
			}
		}
		
		// The placeholder is left uncleaned so that SaveUserName can still recognise it and refuse
		// to submit it.
		if( m_Input.text  != null && m_Input.text != "You can type here" )
		{

			SetText( CleanuserName( m_Input.text, 12) );
		}
		
	}
	
	static string CleanuserName(string userName, int max)
	{
		for(int _ = 0; _ < m_szFilter.Length; ++_)
		{
			string filter = new string(m_szFilter[_],1);
			if(userName.Contains(filter))
			{
				userName = userName.Replace(filter, string.Empty);
			}
		}
		userName = userName.Replace(" ", string.Empty);
		
		// Filtering happens before truncation, so "Ab_cd!efghijklm" becomes "Abcdefghijklm" (13
		// characters) and then "Abcdefghijkl".
		if(userName.Length > max)
		{
			userName = userName.Substring(0, max);
		}
		
		return userName;
		
	}
	
	void didSucceed(bool usernameAvailable)
	{
		if(usernameAvailable)
		{
			GameObject tutorialManager = GameObject.Find ("MPTutorialManager");
			if(tutorialManager != null)
			{
				if(tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.InputUserName)
				{
					tutorialManager.GetComponent<MPTutorialManager>().NextPage();
				}
			}
			// The label already holds the cleaned name, because Update rewrites it every frame.
			PlayerPrefs.SetString("UserName", m_Input.text);
			PlayerPrefs.Save();
			_database.SaveUserName();
			
			GameObject hud = GameObject.Find("MPEditorHUD");
			if(hud != null)
			{
				hud.GetComponent<MPHUDManager>().UpdatePlayerInfo();
			}
			
			Destroy(gameObject);
		}
		else
		{
			GameObject tutorialManager = GameObject.Find ("MPTutorialManager");
			if(tutorialManager != null)
			{
				if(tutorialManager.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.InputUserName)
				{
					tutorialManager.GetComponent<MPTutorialManager>().SetNamePopupText();
				}
			}
		}
	}
	
	void SaveUserName()
	{	
		if( m_Input.text != null && m_Input.text != "You can type here" && m_Input.text != string.Empty )
		{
			_database.CheckifUserNameTaken (new isUserNameTaken(didSucceed), m_Input.text);
		}
		
	}
	
	void ConnectToFacebook()
	{
	}
	
	void playerAuthenticated()
	{
	}
	
	void SetText(string text)
	{
		m_Input.text = text;	
	}
	
	void GetGameCenterUserName()
	{
	}
	
	
}
