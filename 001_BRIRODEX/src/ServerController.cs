/*
 * Keeps one persistent Player.IO client for the multiplayer base game and moves the player's base
 * between the Unity scene and the BigDB "PlayerLevel" record keyed by this device's ID. Start
 * polls connectivity and retries the connection; once connected, WaitAndUpdate pushes currencies
 * and unlocked items to "PlayerAccount". The save methods turn the children of the "Buildings" and
 * "Enemies" objects into database arrays, with transforms stored as text.
 * RetrieveActorsAndBuildings parses those arrays back into three lists, and
 * SpawnBuildingsAndActors instantiates from them, so a retrieve must complete before a spawn.
 * Matchmaking, trophy tiers, raid history and leaderboards also go through the same client.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayerIOClient;
using BRIRODEX;

public class ServerController : MonoBehaviour
{
	/// <summary>
	/// Null until the PlayerIO.Connect success callback in WaitAndConnect assigns it. Most methods
	/// here dereference it without a check, so they must only run after a connection exists.
	/// </summary>
	public Client m_Client;
	public int userID;
	/// <summary>
	/// Lower and upper rating bounds that FindRaidingMatch sets from the player's trophy tier
	/// before each matchmaking request.
	/// </summary>
	private int nMin;	
	private int nMax = 6;	
	/// <summary>
	/// Ranked rating sent with each matchmaking request and written to "RankedSkill". It starts at
	/// 6, the same floor GetRankedSkill applies on a first save. The save paths only add newly
	/// earned points while this is non-zero.
	/// </summary>
	public int rankedSkill = 6;
	
	/// <summary>
	/// Mirrors the "isShielded" flag of this device's record. RetrieveShield, ReportShieldActive
	/// and RetrieveActorsAndBuildings refresh it. The save methods write it back only when it is
	/// true, so these paths can set a shield but never clear one.
	/// </summary>
	public bool isShielded;
	public System.DateTime shieldEndTime;
	
	private bool _isRaiding;
	
	/// <summary>
	/// Set by RaidTutorialAccount. While it is true, pausing or resuming reports the attack state
	/// onto the raided record through ReportRaiderAttacked.
	/// </summary>
	public bool isRaiding
	{
		set {
			_isRaiding = value;
		}
		get{
			return _isRaiding;
		}
	}
	
	public bool isRaidingTutorial;
	public bool isRevenge;
	
	public string RaidinguserName;
	public string userName;
	
	/// <summary>
	/// Key of the "PlayerLevel" record being raided. FindRaidingMatch resets it to "FakeAccount"
	/// before each search. It becomes the matched key on "FoundMatch", or the marker
	/// "NoFoundMatch", which StartRaiding refuses to load.
	/// </summary>
	public string RaidingKey;
	public int RaidingLevel;
	public bool isAttacked;
	public int RaidingSkill;
	
	/// <summary>
	/// Amounts the raid HUD can display; nothing in this class reads or writes them.
	/// </summary>
	public int DMCanWin;
	public int GoldCanWin;

	/// <summary>
	/// Device identifier used as the Player.IO user name and as the key of this player's own
	/// "PlayerLevel" record.
	/// </summary>
	private string m_DeviceID;
	/// <summary>
	/// Parsed layout of whichever record RetrieveActorsAndBuildings loaded last. Each retrieve
	/// clears these lists before refilling them, and SpawnBuildingsAndActors and ClearOldPrefabs
	/// read them.
	/// </summary>
	private List<LevelActorDatabase> _Actors = new List<LevelActorDatabase>();
	private List<LevelObjDatabase> _Buildings = new List<LevelObjDatabase>();
	private List<LevelObstacleDatabase> _Obstacles = new List<LevelObstacleDatabase>();
	
	/// <summary>
	/// Start time of the latest recorded attack on this player's own base, read from
	/// "AttackTimeStart".
	/// </summary>
	private System.DateTime _lastAttack;
	public bool isBeingAttacked;
	
	/// <summary>
	/// Callback kept only for one username lookup. CheckifUserNameTaken nulls it once it has
	/// answered, so it is invoked at most once per lookup.
	/// </summary>
	private NameInputManager.isUserNameTaken m_UserNameTaken;
	
	public bool hasLoadedDB;
	/// <summary>
	/// Last "PlayerLevel" object loaded for this device. SaveBuildingsAndWait writes into it
	/// directly instead of loading again, and returns without saving while it is still null.
	/// </summary>
	private DatabaseObject _lastDatabaseObject;
	public bool showAd;
	/// <summary>
	/// UTC time at which the app was last paused on the "SquadSetup" scene. OnApplicationPause
	/// measures time away from it.
	/// </summary>
	private System.DateTime _lastTimePlayed = System.DateTime.UtcNow;
	/// <summary>
	/// Results of the current GetFriends call. The dictionary is keyed by Facebook ID, so the same
	/// player is added to the list only once.
	/// </summary>
	private List<DBPlayer> _friends = new List<DBPlayer>();
	private Dictionary<string,DBPlayer> FacebookFriends = new Dictionary<string, DBPlayer>();
	private LeaderboardManager.LeaderBoardEvent m_EventRef;
	
	/// <summary>
	/// Loot lost by the owner of the loaded record, taken from "GoldCurrencyLost" and
	/// "DMCurrencyLost". UpdateLootStolen zeroes both.
	/// </summary>
	public int goldStolen;
	public int DMStolen;
	/// <summary>
	/// Shared result of the background connectivity poll. It is static so other classes can read it
	/// through CheckInternet without holding a reference to this object.
	/// </summary>
	public static bool isOnline = false;
	/// <summary>
	/// Set by SaveBuildingsAndWait when it finishes a save for quitting. WaitAndQuit polls it so
	/// the app exits as soon as the save has been issued.
	/// </summary>
	private bool androidQuit;
	
	
	// Use this for initialization
	void Start ()
	{
		// The connectivity poll starts before anything else and runs for the whole life of this
		// object.
		StartCoroutine(CheckInternetInterval());
		m_DeviceID = SystemInfo.deviceUniqueIdentifier;
		// Keeps this controller, and with it the client and its running coroutines, alive across
		// scene loads.
		DontDestroyOnLoad(this);
		ConnectToServer();
		// Runs as a coroutine so the sharing setup happens after the first frame has rendered.
		StartCoroutine(SetupKamCord());
	}
	
	private bool isLoadingRaidingUsers;
	public bool isMatchMaking;
	public bool hasFailedLoading;
	
	private IEnumerator SetupLocalNotifications()
	{
		while(true)
		{
			yield return new WaitForSeconds(30);
		}
	}
	
	/// <summary>
	/// Waits for the end of the first frame, then sets the video-sharing app ID and title strings.
	/// </summary>
	private IEnumerator SetupKamCord()
	{
		yield return new WaitForEndOfFrame();
		Kamcord.SetFacebookAppID("YOUR_FACEBOOK_APP_ID");
		Kamcord.SetFacebookSettings("Ninja Time Pirates", string.Empty, string.Empty);
		Kamcord.SetYouTubeSettings(string.Empty, "Ninja Time Pirates");
	}
	
	/// <summary>
	/// Fetches a fixed web address in an endless loop and treats any request error as offline. A
	/// success waits 30 seconds before the next check and a failure waits 15, so a dropped
	/// connection is noticed again sooner.
	/// </summary>
	private IEnumerator CheckInternetInterval()
	{
		while(true)
		{
			WWW www = new WWW("http://www.google.com");
			yield return www;
			if(www.error == null)
    		{
				isOnline = true;
				yield return new WaitForSeconds(30);
    		}
			else
			{
				isOnline = false;
				yield return new WaitForSeconds(15);
			}
		}
	}
	
	/// <summary>
	/// Returns only the last poll result, so the value can be up to 30 seconds old.
	/// </summary>
	public static bool CheckInternet()
	{
		return isOnline;
	}
	
	void OnDestroy()
	{
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		// On Escape, which is the back button on Android, the base is saved when leaving from the
		// editor scene. In every scene the app then quits through WaitAndQuit.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if (Application.loadedLevelName == "MP Editor")
			{
				// The quitting flag passed to SaveBuildingsAndWait makes it set androidQuit, which
				// lets WaitAndQuit exit early.
				SavePlayerInfo();
				SaveBuildingsAndWait(false, true);
				SaveOnlineStatus(false);
				
				// Resets the tutorial flags so that an unfinished multiplayer tutorial starts over
				// on the next launch.
				GameObject tutorial = GameObject.Find("MPTutorialManager");
				
				if(tutorial)
				{
					MPTutorialManager.hasStarted = false;
					PlayerPrefs.SetInt("MPtutorialhasStarted", 0);
					PlayerPrefs.SetInt("MPFirstStart", 0);
					PlayerPrefs.Save();
					Destroy(tutorial);
				}
			}
			StartCoroutine(WaitAndQuit());
		}
	}
	
	/// <summary>
	/// Waits for androidQuit, checking once a second, for at most five seconds. nTime reaches 5
	/// after the fifth wait and the loop breaks. If the save returned early without setting
	/// androidQuit, the app still quits after those five seconds.
	/// </summary>
	private IEnumerator WaitAndQuit()
	{
		int nTime = 0;
		while(!androidQuit)
		{
			yield return new WaitForSeconds(1);
			nTime ++;
			if(nTime > 4)
				break;
		}
		Application.Quit();
	}
	 
	/// <summary>
	/// Starts another WaitAndUpdate cycle on demand. Like the one started after connecting, it does
	/// nothing while the client is not connected.
	/// </summary>
	public void UpdateDatabase()
	{
		StartCoroutine(WaitAndUpdate());
	}

    /// <summary>
    /// Converts the victory-orb total from MissionController into rating points, using PlayerPrefs
    /// key "SPOC" to hold the orb total already counted. With isFirstTime it returns the stored
    /// baseline, creating it on the first call. Otherwise it returns only the orbs gained since the
    /// last call and advances the baseline.
    /// </summary>
    public int GetRankedSkill(bool isFirstTime=false)
    {
        MissionController _mController = GameObject.Find("MissionController").GetComponent<MissionController>();
        int currentResult = _mController.CalculateVictoryOrbs();
        Debug.Log("Result is for ORBS: " + currentResult);

        if (isFirstTime)
        {
            // The first call stores the current total raised to at least 6. For example, 3 orbs
            // are stored and returned as 6, while 9 orbs are stored and returned as 9. Later
            // first-time calls return the stored value unchanged.
            if (!PlayerPrefs.HasKey("SPOC"))
            {
                if (currentResult < 6)
                {
                    currentResult = 6;
                }
                PlayerPrefs.SetInt("SPOC", currentResult);
                PlayerPrefs.Save();
                return currentResult;
            }
            else
            {
                return PlayerPrefs.GetInt("SPOC");
            }
        }
        else
        {
            // Example: with "SPOC" at 10 and 14 orbs now, 14 is stored and 4 is returned. A second
            // call with 14 orbs then returns 0. An orb total below the stored value also returns 0
            // and leaves the baseline where it was.
            int nLastmatch = PlayerPrefs.GetInt("SPOC");
            if (currentResult > nLastmatch)
            {
                PlayerPrefs.SetInt("SPOC", currentResult);
                PlayerPrefs.Save();
                return (currentResult - nLastmatch);
            }
            else
            {
                return 0;
            }
        }
    }
	
	/// <summary>
	/// Runs right after connecting and on each UpdateDatabase call. It refreshes the shield once
	/// the multiplayer tutorial is done, waits 30 seconds, and then writes the local account state
	/// into "PlayerAccount", keyed by the Player.IO ConnectUserId.
	/// </summary>
	private IEnumerator WaitAndUpdate()
	{
		// Nothing runs before a connection exists, since isConnected is set only in the Connect
		// success callback.
		if (isConnected == true)
		{
			int nTutorialFinished = PlayerPrefs.GetInt("MPtutorialComplete");
			if (nTutorialFinished == 1)
			{
				RetrieveShield();
			}
			// The 30-second delay comes before MissionController is looked up.
			yield return new WaitForSeconds(30);
			MissionController _mCon = GameObject.Find("MissionController").GetComponent<MissionController>();
			if(_mCon == null)
			{
				Debug.Log("Failed to start in time");
			}
			else
			{
				if(m_Client == null)
					yield break;
				
				// LoadOrCreate means a first-time account gets a new record here instead of an
				// error.
				m_Client.BigDB.LoadOrCreate("PlayerAccount", m_Client.ConnectUserId, delegate(DatabaseObject result) {
					// "NewTimeGem" works as a one-shot grant flag. A record without it gets the
					// flag cleared and a zero grant.
					if (!result.Contains("NewTimeGem"))
					{
						result.Set("NewTimeGem", false);
						result.Set("FreeTimeGem", 0);
					}
					else if ((bool)result["NewTimeGem"] == true)
					{
						// A raised flag credits "FreeTimeGem" to the local wallet once, then
						// clears both fields. Because of this, the same grant is not credited
						// again on the next update.
						result.Set("NewTimeGem", false);
						if (result.Contains("FreeTimeGem")) {
							int nFreeTimeGems = (int)result["FreeTimeGem"];
							ItemManager.Instance.AddTimeGems(nFreeTimeGems);
							result.Set("FreeTimeGem", 0);
						}
					}
					
					// The creation date is set only the first time, so later updates keep the
					// original value.
					if (!result.Contains("AccountCreationDate"))
					{
						result.Set("AccountCreationDate", System.DateTime.UtcNow);
					}
					// The server copy is overwritten with the local counts, so the device's
					// ItemManager totals are the ones kept.
					result.Set("DarkMatterCount", ItemManager.Instance.GetDarkMatter());
					result.Set("GoldCount", ItemManager.Instance.GetGold());
					result.Set("TimeGemCount", ItemManager.Instance.GetTimeGems());
					
					result.Set("FurthestCompleted", _mCon.furthestCompleted);
				
					// Each owned list is stored as a flat array of item IDs, rebuilt in full on
					// every update.
					DatabaseArray _items = new DatabaseArray();
					for(int i = 0; i < _mCon.sideArms.Count; i++)
					{
						_items.Add(_mCon.sideArms[i].itemID);
					}
					result.Set("items", _items);
					
					DatabaseArray _weapons = new DatabaseArray();
					for(int i = 0; i < _mCon.weapons.Count; i++)
					{
						_weapons.Add(_mCon.weapons[i].itemID);
					}
					result.Set("weapons", _weapons);
					
					DatabaseArray _abilities = new DatabaseArray();
					for(int i = 0; i < _mCon.abilities.Count; i++)
					{
						_abilities.Add(_mCon.abilities[i].itemID);
					}
					result.Set("abilities", _abilities);
						
					DatabaseArray _characters = new DatabaseArray();
					for(int i = 0; i < _mCon.characters.Count; i++)
					{
						_characters.Add(_mCon.characters[i].itemID);
					}
					result.Set("characters", _characters);
					
					DatabaseArray _customizables = new DatabaseArray();
					for(int i = 0; i < _mCon.customizables.Count; i++)
					{
						_customizables.Add(_mCon.customizables[i].itemID);
					}
					result.Set("customizables", _customizables);
					result.Save();
				});
			}
		}
	}
	
	/// <summary>
	/// Sets "isBeingAttacked" on the raided player's record (RaidingKey) and restarts its attack
	/// timer at now. RetrieveActorsAndBuildings on the defender's side treats that flag as expired
	/// three minutes after this time.
	/// </summary>
	public void ReportRaiderAttacked(bool isAttacked)
	{
		m_Client.BigDB.Load("PlayerLevel", RaidingKey, delegate(DatabaseObject value) {
			value.Set("isBeingAttacked", isAttacked);
			value.Set("AttackTimeStart", System.DateTime.UtcNow);
			value.Save();
		});
	}
	
	/// <summary>
	/// Returning IEnumerator lets Unity run this pause callback as a coroutine. Only multiplayer
	/// sessions react. Outside "SquadSetup" it only clears isReloading one frame later. On
	/// "SquadSetup" it marks the player offline on pause, and on resume either reloads to the
	/// mission screen or marks the player online again.
	/// </summary>
	private IEnumerator OnApplicationPause(bool bState)
	{
		if(GameManager.Instance.m_isMultiplayer == false)
		{
			//do nothing
		}
		else
		{
			if (Application.loadedLevelName != "SquadSetup")
			{
				yield return null;
				isReloading = false;
			}
			else
			{
				Debug.Log("Last time played: " + _lastTimePlayed.ToString() + " and time spawn is: " + (System.DateTime.UtcNow - _lastTimePlayed).ToString());
				// bState is true when the app goes to the background. The pause time is stored
				// here so the resume branch can measure the time away.
				if(bState == true)
				{
					_lastTimePlayed = System.DateTime.UtcNow;
					if(GameManager.Instance.m_isMultiplayer == true)
					{
						if(isRaiding == true)
						{
							ReportRaiderAttacked(false);
						}
						SaveOnlineStatus(false);
					}
				}
				else
				{	System.TimeSpan timeAway = System.DateTime.UtcNow - _lastTimePlayed;
					// Uses the Minutes and Seconds components of the gap. For example, 45 seconds
					// away gives Minutes 0 and Seconds 45, so the scene reloads, while 20 seconds
					// away resumes in place.
					if((timeAway.Minutes > 0 || timeAway.Seconds >= 30))
					{
						// Forces normal time speed before the scene change, in case the game was
						// paused with timeScale at 0.
						isReloading = true;
						Time.timeScale = 1;
						if(GameManager.Instance.m_isMultiplayer == true)
						{
							isMatchMaking = false;
							GameObject tutorial = GameObject.Find("MPTutorialManager");
							
							if(tutorial)
							{
								MPTutorialManager.hasStarted = false;
								PlayerPrefs.SetInt("MPtutorialhasStarted", 0);
								
								PlayerPrefs.SetInt("MPFirstStart", 0);
								PlayerPrefs.Save();
								Destroy(tutorial);
							}
							if(isRaiding == true)
							{
								ReportRaiderAttacked(false);
							}
						}
						SaveOnlineStatus(false);
						// Leaving goes through LoadManager back to "MissionScreen".
						LoadManager.Instance.LoadScene("MissionScreen", true);
					}
					else
					{
						if(GameManager.Instance.m_isMultiplayer == true && isRaiding == true)
						{
							// On a short absence the raid is reported as still under way, which
							// also restarts the defender's three-minute attack window.
							ReportRaiderAttacked(true);
						}
						SaveOnlineStatus(true);
					}
				}
			}
		}
		yield return new WaitForSeconds(1);
	}
	
	/// <summary>
	/// Writes the shield flag and end time to this device's record and mirrors both locally. It
	/// also refreshes _lastDatabaseObject with the loaded object.
	/// </summary>
	public void ReportShieldActive(bool bShield, System.DateTime shieldEnd)
	{
		m_Client.BigDB.LoadOrCreate("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
				_lastDatabaseObject = result;
				isShielded = bShield;
				result.Set("isShielded", isShielded);
				result.Set("ShieldEndTime", shieldEnd);
				shieldEndTime = shieldEnd;
				result.Save();
		});
	}
	
	/// <summary>
	/// The parameter shadows the static isOnline field, so this writes the given value and leaves
	/// the connectivity flag unchanged.
	/// </summary>
	public void SaveOnlineStatus(bool isOnline)
	{
		m_Client.BigDB.LoadOrCreate("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
			// Writes only when the record already has an "isOnline" field. A record created by
			// this LoadOrCreate is therefore not saved.
			if(result.Contains("isOnline")==true)
			{
				_lastDatabaseObject = result;
				result.Set("isOnline", isOnline);
				result.Save();
			}
		});	
	}
	
	/// <summary>
	/// Sends a support message two ways. It stores a "PlayerSupport" database object and issues an
	/// HTTP GET through SendEmailAndWait, which reports the outcome to the given manager.
	/// </summary>
	public void SendEmail(string userID, string version, string emailFrom, string emailTo, string emailSubject, string emailBody, SupportEmailManager _manager)
	{
		DatabaseObject _newMessage = new DatabaseObject();
		_newMessage.Set("emailFrom", emailFrom);
		_newMessage.Set("userID", userID);
		_newMessage.Set("version", version);
		_newMessage.Set("emailSubject", emailSubject);
		_newMessage.Set("emailBody", emailBody);
		
		// Passing null as the key leaves the key choice to BigDB. The callback sets the same
		// fields again on the created object and saves it.
		m_Client.BigDB.CreateObject("PlayerSupport",null, _newMessage, delegate(DatabaseObject value) {
			value.Set("emailFrom", emailFrom);
			value.Set("userID", userID);
			value.Set("version", version);
			value.Set("emailSubject", emailSubject);
			value.Set("emailBody", emailBody);
			value.Save();
		});
		
		// The email address, body and subject are URL-escaped. userID and version are appended as
		// they are.
		string szURL = "userid=" + userID + "&email=" + WWW.EscapeURL(emailFrom) + "&message=" + WWW.EscapeURL(emailBody) + "&subject=" + WWW.EscapeURL(emailSubject) + "&version=" + version;
		
		
		StartCoroutine(SendEmailAndWait(szURL, _manager));
	}
	
	/// <summary>
	/// The result callback depends only on whether the GET errored. EmailFailed is called on any
	/// transport error and EmailSent otherwise; the response body is not examined.
	/// </summary>
	private IEnumerator SendEmailAndWait(string URL, SupportEmailManager _manager)
	{
		string szURL = "http://support.example/review/contact-app.php?" + URL;
		// Any spaces left in the query, for example in the version, become '+', the form encoding
		// for a space.
		szURL = szURL.Replace(" ", "+");
		Debug.Log(szURL);
		
		WWW www = new WWW(szURL);
		yield return www;

		if(www.error != null)
		{
			Debug.LogError("Error sending email");	
			_manager.EmailFailed();
		}
		else
		{
			_manager.EmailSent();
		}
	}
	
	/// <summary>
	/// Saves the current base into the cached _lastDatabaseObject and calls Save without loading
	/// first. Because no load is awaited, the Escape handler can call it just before quitting. It
	/// needs an earlier load of this device's record, and it saves nothing if the scene has no
	/// "Buildings" or "Enemies" object, no structures or no guardians.
	/// </summary>
	public void SaveBuildingsAndWait(bool isOnline = false, bool isQuitting = false)
	{
		if (_lastDatabaseObject == null)
		{
			return;
		}
		
		GameObject buildings = GameObject.Find("Buildings");
		GameObject actors = GameObject.Find("Enemies");
		
		// Both containers are looked up by name. When the scene is already being torn down they
		// are gone, so nothing is written.
		if(buildings == null || actors == null)
		{
			Debug.Log("TOO LATE TO SAVE");
			return;
		}
		
		MPEStructureItem[] towers = buildings.GetComponentsInChildren<MPEStructureItem>();
		MPEObstacle[] obstacles = buildings.GetComponentsInChildren<MPEObstacle>();
		TimeGuardianEnemy[] enemies = actors.GetComponentsInChildren<TimeGuardianEnemy>();
		
		// A base with no structures or no guardians is never saved, which keeps an empty layout
		// from overwriting a stored one.
		if(towers.Length == 0)
		{
			return;
		}
		if(enemies.Length == 0)
		{
			return;
		}
		
		DatabaseObject result = _lastDatabaseObject;
		userName = PlayerPrefs.GetString("UserName");
		// Uses the stored PlayerPrefs name. An empty name gets "NewAccount" followed by a random
		// number from 0 to 9999998, since the int overload of Random.Range excludes its upper
		// bound.
		if(userName != string.Empty)
		{
			result.Set("UserName", userName);
		}
		else
		{
			userName = "NewAccount" + Random.Range(0,9999999);
			result.Set("UserName", userName);
		}
		
		// The Facebook ID is attached only once, and only while a Facebook session is valid and an
		// ID was saved locally. This is the field GetFriends searches on.
		if(!result.Contains("FacebookID") && FacebookAndroid.isSessionValid() && PlayerPrefs.HasKey("MPFacebookID"))
		{
			result.Set("FacebookID", PlayerPrefs.GetString("MPFacebookID"));
			result.Save();
		}
		
		if(isShielded)
		{
			result.Set("isShielded", true);
		}
		
		
		
		// Adds only the rating earned since the last call to GetRankedSkill. For example, a stored
		// 40 plus 4 new points saves 44. With no stored rating the first-time baseline is not
		// used; only the increment is saved.
		if(result.Contains("RankedSkill") == true)
		{
            int newSkill = GetRankedSkill();
			// When the local rating is 0 the stored value is left as it is.
			if(rankedSkill != 0)
			{
				int oldSkill = result.GetInt("RankedSkill");
				rankedSkill = newSkill + oldSkill;
				result.Set("RankedSkill", newSkill + oldSkill);
			}
		}
		else
		{
            rankedSkill = GetRankedSkill();
			result.Set("RankedSkill", rankedSkill);
		}
		
		// Here the parameter isOnline, not the static field, is saved.
		result.Set("isOnline", isOnline);
		result.Set("lastOnline", System.DateTime.UtcNow);
		
		if(isShielded)
		{
			result.Set("isShielded", true);
		}
		
		// Saving your own base always clears the under-attack flag and resets its timer.
		result.Set("isBeingAttacked", false);
		result.Set("AttackTimeStart", System.DateTime.UtcNow);
		
		DatabaseArray _enemies = new DatabaseArray();
		DatabaseArray _towers = new DatabaseArray();
		DatabaseArray _obstacles = new DatabaseArray();
		for(int i = 0; i < towers.Length; i++)
		{
			if(towers[i] == null)
				return;
			
			DatabaseObject _towerInfo = new DatabaseObject();
			// Rotation and position are stored as the text of Quaternion.ToString and
			// Vector3.ToString, such as "(1.0, 2.0, 3.0)". RetrieveActorsAndBuildings strips the
			// parentheses and splits on commas to rebuild them.
			_towerInfo.Set("Rotation", towers[i].gameObject.transform.rotation.ToString());
			_towerInfo.Set("Position", towers[i].gameObject.transform.position.ToString());
			// Strips the "(Clone)" suffix Unity adds to instantiated objects, so the name can be
			// used as a Resources path when respawning.
			string szName = towers[i].gameObject.name.Replace("(Clone)", string.Empty);
			_towerInfo.Set("PrefabName", szName);
			// StatIndex, UpgradeStatus and isBuilding are saved as text. The loader reads them
			// back with int.Parse, so that text has to be an integer.
			if(towers[i].gameObject.GetComponent<UpgradeStatCollection>() != null)
			{
				UpgradeStatCollection _upgradable = towers[i].gameObject.GetComponent<UpgradeStatCollection>();
				_towerInfo.Set("StatIndex", _upgradable.currentIndex.ToString());
				_towerInfo.Set("UpgradeStatus", _upgradable.IsUpgrading().ToString());
				_towerInfo.Set("LastUpgradeTime", _upgradable.GrabLatestTime());
				// This branch assumes every structure with an UpgradeStatCollection also has a
				// BuildingProduction.
				BuildingProduction _production = towers[i].gameObject.GetComponent<BuildingProduction>();
				_towerInfo.Set("isBuilding", _production.IsBuilding().ToString());
				_towerInfo.Set("lastBuildTime", _production.GrabLatestTime());
			}
			// Resource collectors and storages are matched by prefab name. Their stored amount,
			// last collection time and boost state are saved so production can resume after
			// loading.
			if(szName.Contains("DMCollector") == true || szName.Contains("DMStorage") == true || szName.Contains("GoldCollector") == true || szName.Contains("GoldStorage") == true)
			{
				_towerInfo.Set("CurrentWorth", towers[i].gameObject.GetComponent<ProductionCollection>().currentProductionValue.ToString());
				_towerInfo.Set("LastKnownTime", towers[i].gameObject.GetComponent<ProductionCollection>().GrabLatestTime());
				_towerInfo.Set("isBoosting", towers[i].gameObject.GetComponent<ProductionCollection>().GetBoosting());
				_towerInfo.Set("lastBoostTime", towers[i].gameObject.GetComponent<ProductionCollection>().GrabLatestBoostTime());
			}
			_towers.Add(_towerInfo);
		}
		
		for(int i = 0; i < enemies.Length; i++)
		{
			if(enemies[i] == null)
				return;
			
			DatabaseObject _enemyInfo = new DatabaseObject();
			_enemyInfo.Set("Rotation", enemies[i].gameObject.transform.rotation.ToString());
			_enemyInfo.Set("Position", enemies[i].gameObject.transform.position.ToString());
			string szName = enemies[i].gameObject.name.Replace("(Clone)", string.Empty);
			_enemyInfo.Set("PrefabName", szName);
			// Each guardian's weapon stats are saved with it, because the loader in "MP Level 1"
			// applies them directly instead of recomputing them.
			_enemyInfo.Set("WeaponName", enemies[i].m_Weapon.ToString());
			_enemyInfo.Set("MaxHealth", enemies[i].m_MaxHealth);
			_enemyInfo.Set("WeaponDamage", enemies[i].damage_MP);
			_enemyInfo.Set("WeaponFireRate", enemies[i].fireRate_MP);
			_enemyInfo.Set("WeaponRange", enemies[i].range_MP);
			_enemyInfo.Set("WeaponLevel", enemies[i].weaponLevel);
			_enemies.Add(_enemyInfo);
		}
		
		for(int i = 0; i < obstacles.Length; i++)
		{
			if(obstacles[i] == null)
				return;
			
			DatabaseObject _obstacleInfo = new DatabaseObject();
			_obstacleInfo.Set("Rotation", obstacles[i].gameObject.transform.rotation.ToString());
			_obstacleInfo.Set("Position", obstacles[i].gameObject.transform.position.ToString());
			string szName = obstacles[i].gameObject.name.Replace("(Clone)", string.Empty);
			_obstacleInfo.Set("PrefabName", szName);
			if(obstacles[i].GetComponent<MPEObstacle>() != null)
			{
				MPEObstacle _obstacle = obstacles[i].GetComponent<MPEObstacle>();
				_obstacleInfo.Set("LastKnownTime", _obstacle.GrabLatestTime());
				_obstacleInfo.Set("IsRemoving", _obstacle.IsRemoving());
				_obstacleInfo.Set("RemoveTime", _obstacle.localTimer);
			}
			_obstacles.Add(_obstacleInfo);
		}
		
		result.Set("Actors", _enemies);
		result.Set("Buildings", _towers);
		result.Set("Obstacles", _obstacles);
		result.Save();
		
		Debug.Log("Saved: " + result.Key + " yay!");
		
		
		
		// Only the quitting path sets androidQuit, so WaitAndQuit can exit before its five-second
		// limit.
		if(isQuitting==true)
		{
			androidQuit = true;
		}
	}
	
	/// <summary>
	/// Saves the base like SaveBuildingsAndWait, but loads or creates this device's record first
	/// and does all the work in the load callback. A first save also sets the starting rating and a
	/// three-day shield and spawns the guardians. With loadRaiding, the shield is dropped and the
	/// raid flow starts only after Save has been called.
	/// </summary>
	public void SaveBuildingsAndActors(bool loadRaiding = false, bool firstTime = false, bool isOnline = false)
	{
		Debug.Log("Savedddddd");
		GameObject buildings = GameObject.Find("Buildings");
		
		GameObject actors = GameObject.Find("Enemies");
		
		if(buildings == null)
		{
			return;
		}
		if(actors == null)
		{
			return;
		}
		
		MPEStructureItem[] towers = buildings.GetComponentsInChildren<MPEStructureItem>();
		TimeGuardianEnemy[] enemies = actors.GetComponentsInChildren<TimeGuardianEnemy>();
		MPEObstacle[] obstacles = buildings.GetComponentsInChildren<MPEObstacle>();
		
		if(towers.Length == 0)
		{
			return;
		}
		if(enemies.Length == 0)
		{
			return;
		}
		
		// The structure, obstacle and guardian arrays are gathered before the load. The callback
		// serializes them as they are when the load completes.
		m_Client.BigDB.LoadOrCreate("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
			_lastDatabaseObject = result;
			// Unlike SaveBuildingsAndWait, this uses the userName field and does not re-read
			// PlayerPrefs first.
			if(userName != string.Empty)
			{
				result.Set("UserName", userName);
			}
			else
			{
				result.Set("UserName", "NewAccount" + Random.Range(0,9999999));
			}
			result.Set("isOnline", isOnline);
			result.Set("lastOnline", System.DateTime.UtcNow);
			
			// A first save stores the first-time orb baseline as the rating, at least 6. It also
			// grants a three-day shield.
			if(firstTime == true)
			{
				rankedSkill = GetRankedSkill(true);
				result.Set("RankedSkill", rankedSkill);
				result.Set("isShielded", true);
				result.Set("ShieldEndTime", System.DateTime.UtcNow.AddDays(3));
				
				// MPTGCheck instantiates guardians under "Enemies", so the guardian list is read
				// again in order to save the new ones too.
				MPTGCheck();
				enemies = actors.GetComponentsInChildren<TimeGuardianEnemy>();
			}
			else
			{
				if(isShielded)
				{
					result.Set("isShielded", true);
				}
				
				if(result.Contains("RankedSkill") == true)
				{
					
					int newSkill = GetRankedSkill();
					if(rankedSkill != 0)
					{
						int oldSkill = result.GetInt("RankedSkill");
						rankedSkill = newSkill + oldSkill;
						result.Set("RankedSkill", newSkill + oldSkill);
					}
				}
				else
				{
					rankedSkill = GetRankedSkill();
					result.Set("RankedSkill", rankedSkill);
				}
			}
			// Saving your own base always clears the under-attack flag and resets its timer.
			result.Set("isBeingAttacked", false);
			result.Set("AttackTimeStart", System.DateTime.UtcNow);
			
			DatabaseArray _enemies = new DatabaseArray();
			DatabaseArray _towers = new DatabaseArray();
			DatabaseArray _obstacles = new DatabaseArray();
			for(int i = 0; i < towers.Length; i++)
			{
				DatabaseObject _towerInfo = new DatabaseObject();
				// A destroyed entry makes the whole callback return here, before Save, so a
				// partial layout is never written.
				if(towers[i] == null)
					return;
				_towerInfo.Set("Rotation", towers[i].gameObject.transform.rotation.ToString());
				_towerInfo.Set("Position", towers[i].gameObject.transform.position.ToString());
				string szName = towers[i].gameObject.name.Replace("(Clone)", string.Empty);
				_towerInfo.Set("PrefabName", szName);
				if(towers[i].gameObject.GetComponent<UpgradeStatCollection>() != null)
				{
					UpgradeStatCollection _upgradable = towers[i].gameObject.GetComponent<UpgradeStatCollection>();
					_towerInfo.Set("StatIndex", _upgradable.currentIndex.ToString());
					_towerInfo.Set("UpgradeStatus", _upgradable.IsUpgrading().ToString());
					_towerInfo.Set("LastUpgradeTime", _upgradable.GrabLatestTime());
					BuildingProduction _production = towers[i].gameObject.GetComponent<BuildingProduction>();
					_towerInfo.Set("isBuilding", _production.IsBuilding().ToString());
					_towerInfo.Set("lastBuildTime", _production.GrabLatestTime());
				}
				if(szName.Contains("DMCollector") == true || szName.Contains("DMStorage") == true || szName.Contains("GoldCollector") == true || szName.Contains("GoldStorage") == true)
				{
					_towerInfo.Set("CurrentWorth", towers[i].gameObject.GetComponent<ProductionCollection>().currentProductionValue.ToString());
					_towerInfo.Set("LastKnownTime", towers[i].gameObject.GetComponent<ProductionCollection>().GrabLatestTime());
					_towerInfo.Set("isBoosting", towers[i].gameObject.GetComponent<ProductionCollection>().GetBoosting());
					_towerInfo.Set("lastBoostTime", towers[i].gameObject.GetComponent<ProductionCollection>().GrabLatestBoostTime());
				}
				_towers.Add(_towerInfo);
			}
			
			for(int i = 0; i < enemies.Length; i++)
			{
				DatabaseObject _enemyInfo = new DatabaseObject();
				if(enemies[i] == null)
					return;
				_enemyInfo.Set("Rotation", enemies[i].gameObject.transform.rotation.ToString());
				_enemyInfo.Set("Position", enemies[i].gameObject.transform.position.ToString());
				string szName = enemies[i].gameObject.name.Replace("(Clone)", string.Empty);
				_enemyInfo.Set("PrefabName", szName);
				_enemyInfo.Set("WeaponName", enemies[i].m_Weapon.ToString());
				_enemyInfo.Set("MaxHealth", enemies[i].m_MaxHealth);
				_enemyInfo.Set("WeaponDamage", enemies[i].damage_MP);
				_enemyInfo.Set("WeaponFireRate", enemies[i].fireRate_MP);
				_enemyInfo.Set("WeaponRange", enemies[i].range_MP);
				_enemyInfo.Set("WeaponLevel", enemies[i].weaponLevel);
				_enemies.Add(_enemyInfo);
			}
			
			for(int i = 0; i < obstacles.Length; i++)
			{
				DatabaseObject _obstacleInfo = new DatabaseObject();
				if(obstacles[i] == null)
					return;
				_obstacleInfo.Set("Rotation", obstacles[i].gameObject.transform.rotation.ToString());
				_obstacleInfo.Set("Position", obstacles[i].gameObject.transform.position.ToString());
				string szName = obstacles[i].gameObject.name.Replace("(Clone)", string.Empty);
				_obstacleInfo.Set("PrefabName", szName);
				if(obstacles[i].GetComponent<MPEObstacle>() != null)
				{
					MPEObstacle _obstacle = obstacles[i].GetComponent<MPEObstacle>();
					_obstacleInfo.Set("LastKnownTime", _obstacle.GrabLatestTime());
					_obstacleInfo.Set("IsRemoving", _obstacle.IsRemoving());
					_obstacleInfo.Set("RemoveTime", _obstacle.localTimer);
				}
				_obstacles.Add(_obstacleInfo);
			}
			
			// Starting a raid removes your own shield.
			if(loadRaiding == true)
			{
				result.Set("isShielded", false);
			}
			
			result.Set("Actors", _enemies);
			result.Set("Buildings", _towers);
			result.Set("Obstacles", _obstacles);
			result.Save();
			
			// The raid starts only after the save has been issued. The tutorial raid takes
			// priority, then a revenge raid on the RaidingKey already set, then normal
			// matchmaking.
			if(loadRaiding == true)
			{
				if (isRaidingTutorial == true)
				{
					StartCoroutine(RaidTutorialAccount());
				}
				else if (isRevenge == true)
				{
					StartRaiding(false);
				}
				else
				{
					FindRaidingMatch(false);
				}
			}
		});
	}
	
	/// <summary>
	/// Refreshes userName from PlayerPrefs, then writes it into this device's record. An empty name
	/// gets a random "NewAccount" name instead.
	/// </summary>
	public void SaveUserName()
	{
		userName = PlayerPrefs.GetString("UserName");
		m_Client.BigDB.LoadOrCreate("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
			if(userName != string.Empty)
			{
				result.Set("UserName", userName);
			}
			else
			{
				result.Set("UserName", "NewAccount" + Random.Range(0,9999999));
			}
			
			result.Save();
		});	
	}
	
	/// <summary>
	/// Saves level, XP and the TM level into a nested "PlayerStat" object, all as strings. The
	/// retrieve methods read them back with int.Parse. Nothing is saved when the scene has no
	/// "PlayerStats" object.
	/// </summary>
	public void SavePlayerInfo()
	{
		Debug.Log("Save player");
		GameObject player = GameObject.Find("PlayerStats");
		if(player == null)
		{
			return;
		}
		m_Client.BigDB.LoadOrCreate("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
			if(player != null)
			{
				DatabaseObject playerInfo = new DatabaseObject();
				playerInfo.Set("xpLevel", player.GetComponent<PlayerLevelCollection>().PlayerLevel.ToString());
				playerInfo.Set("currentXP", player.GetComponent<PlayerLevelCollection>().PlayerCurrentXP.ToString());
				playerInfo.Set("TMLevel", player.GetComponent<PlayerLevelCollection>().TMLevel.ToString());
				result.Set("PlayerStat", playerInfo);
				result.Save();
			}
		});	
	}
	
	public void RetrievePlayerInfo(string userID)
	{
		m_Client.BigDB.Load("PlayerLevel", userID, delegate(DatabaseObject result) {
			DatabaseObject playerInfo = (DatabaseObject)result.GetValue("PlayerStat");
			if(playerInfo != null)
			{
				string saveXPLevel = playerInfo.GetValue("xpLevel").ToString();
				string saveCurrentXP = playerInfo.GetValue("currentXP").ToString();
				string saveTMLevel = playerInfo.GetValue("TMLevel").ToString();
				
				int convertXPLevel = int.Parse(saveXPLevel);
				int convertCurrentXP = int.Parse(saveCurrentXP);
				int convertTMLevel = int.Parse(saveTMLevel);				
			}
		});
		
	}
	/// <summary>
	/// Loads "PlayerStat" from this device's record into the scene's PlayerLevelCollection. It then
	/// refreshes the HUD of whichever scene is loaded. It uses Load, not LoadOrCreate, so a missing
	/// record gives no callback here.
	/// </summary>
	public void RetrievePlayerInfo()
	{
		GameObject player = GameObject.Find("PlayerStats");
		m_Client.BigDB.Load("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
			DatabaseObject playerInfo = (DatabaseObject)result.GetValue("PlayerStat");
			if(playerInfo != null)
			{
				string saveXPLevel = playerInfo.GetValue("xpLevel").ToString();
				string saveCurrentXP = playerInfo.GetValue("currentXP").ToString();
				string saveTMLevel = playerInfo.GetValue("TMLevel").ToString();
				player.GetComponent<PlayerLevelCollection>().PlayerLevel = int.Parse(saveXPLevel);
				player.GetComponent<PlayerLevelCollection>().PlayerCurrentXP = int.Parse(saveCurrentXP);
				player.GetComponent<PlayerLevelCollection>().TMLevel = int.Parse(saveTMLevel);
				
				// In the raid scene the raid cost is based on the TM level minus one. For example,
				// a stored TM level of 3 gives SetRaidCost(2).
				if (Application.loadedLevelName == "MP Level 1")
				{
					GameObject.Find("MPRaid").GetComponent<MPRaidHUDManager>().SetRaidCost(int.Parse(saveTMLevel) - 1);
				}
				if(Application.loadedLevelName == "MP Editor")
				{
					GameObject.Find("MPEditorHUD").GetComponent<MPHUDManager>().UpdatePlayerInfo();
				}
			}
		});
		
	}
	
	/// <summary>
	/// Shows the "raid unavailable" message on the editor HUD when it exists, and otherwise on the
	/// raid HUD. At most one of them is used.
	/// </summary>
	private void ShowRaidUnavailable()
	{
		GameObject findHUD = GameObject.Find("MPEditorHUD");
		if(findHUD != null)
		{
			findHUD.GetComponent<MPHUDManager>().ShowRaidUnavailable();
		}
		else
		{
			findHUD = GameObject.Find("MPRaid");
			if(findHUD != null)
			{
				findHUD.GetComponent<MPRaidHUDManager>().ShowRaidUnavailable();
			}
		}
		
	}
	
	/// <summary>
	/// Prepares a raid against the fixed record "FakeAccount" after a 1.5-second delay. It sets the
	/// raid target fields, starts loading that base, configures MissionController for a four-member
	/// raid in "MP Level 1", charges the raid cost, and loads the level.
	/// </summary>
	public IEnumerator RaidTutorialAccount()
	{
		yield return new WaitForSeconds(1.5f);
		m_Client.BigDB.Load("PlayerLevel", "FakeAccount", delegate(DatabaseObject value) {
			RaidingKey = value.Key;
			
			DatabaseObject playerInfo = (DatabaseObject)value.GetValue("PlayerStat");
			if(playerInfo != null)
			{
				// The TM level of this record is read with GetString, so it must be stored as
				// text.
				RaidingLevel = int.Parse(playerInfo.GetString("TMLevel"));
			}
			isRaiding = true;
			
			RaidinguserName = value.GetString("UserName");
			RaidingSkill = value.GetInt("RankedSkill");
			// Starts the load of the target layout. The scene load below does not wait for it to
			// finish.
			RetrieveActorsAndBuildings(value.Key);
			MissionController _mCon = GameObject.Find("MissionController").GetComponent<MissionController>();
			_mCon.levelToLoad = "MP Level 1";
			_mCon.squadSize = 4;
			_mCon.m_bTimeRaid = true;
			
			// Both HUD lookups run. If both HUDs were present, the cost would be charged twice.
			GameObject findHUD = GameObject.Find("MPEditorHUD");
			if(findHUD != null)
			{
				findHUD.GetComponent<MPHUDManager>().ChargeRaidCost();
			}
			findHUD = GameObject.Find("MPRaid");
			if(findHUD != null)
			{
				findHUD.GetComponent<MPRaidHUDManager>().ChargeRaidCost();
			}
			LoadManager.Instance.LoadSceneAndMPLevel();
		});
	}
	
	/// <summary>
	/// Answers through the callback, with true meaning the name can be used. That is the case when
	/// no record has it, or when one of the matching records belongs to this device.
	/// </summary>
	public void CheckifUserNameTaken(NameInputManager.isUserNameTaken _eventRef, string userName)
	{
		m_UserNameTaken = _eventRef;
		// Loads at most two records from the "UserName" index with this exact name. One match from
		// another device is enough to answer false.
		m_Client.BigDB.LoadRange("PlayerLevel", "UserName", new object[] {userName}, null, null, 2, delegate(DatabaseObject[] value) {
			Debug.Log("Username taken value check: " + value.Length);
			if(value.Length==0)
			{
				//user name is FREE
				m_UserNameTaken(true);
				m_UserNameTaken = null;
			}
			else
			{
				// Finding this device's own key answers true and clears the stored callback, so
				// the check below does not also send false.
				for(int i = 0; i < value.Length; i++)
				{
					if(value[i].Key == m_DeviceID)
					{ 
						//same ID as before
						m_UserNameTaken(true);
						m_UserNameTaken = null;
					}
				}
				if(m_UserNameTaken != null)
				{
					m_UserNameTaken(false);
					//username taken
					m_UserNameTaken = null;
				}
			}
		});
	}
	
	/// <summary>
	/// Requests a raid opponent from a Player.IO service room. It resets the target to
	/// "FakeAccount" first, and a second call while a search is running is ignored.
	/// </summary>
	public void FindRaidingMatch(bool repeat = false)
	{
		
		GA.API.Design.NewEvent("MP Raid Button Pressed");
		FlurryBinding.logEvent("MP Raid Button Pressed", false);
		// Defaults used if no match reply arrives. RaidingKey is overwritten on "FoundMatch" or
		// "NoFoundMatch".
		RaidingKey = "FakeAccount";
		RaidinguserName = "ERROR";
		RaidingSkill = 6;
		// Example: a rating of 300 is tier 4, which sets the range 125 to 750. Tiers 9 and 10 have
		// no upper bound.
		int _TrophyTier = GetTrophyTier(rankedSkill);
		switch(_TrophyTier)
		{
		case 0:
			nMin = 0;
			nMax = 125;
			break;
		case 1:
			nMin = 0;
			nMax = 125;
			break;
		case 2:
			nMin = 0;
			nMax = 250;
			break;
		case 3:
			nMin = 51;
			nMax = 500;
			break;
		case 4:
			nMin = 125;
			nMax = 750;
			break;
		case 5:
			nMin = 250;
			nMax = 1000;
			break;
		case 6:
			nMin = 500;
			nMax = 1250;
			break;
		case 7:
			nMin = 750;
			nMax = 1500;
			break;
		case 8:
			nMin = 1250;
			nMax = 1500;
			break;
		case 9:
			nMin = 1251;
			nMax = int.MaxValue;
			break;
		case 10:
			nMin = 1501;
			nMax = int.MaxValue;
			break;
		}
		// isMatchMaking is the guard against overlapping searches. It is cleared by a reply, by
		// the seven-second timeout, or by a pause longer than 30 seconds.
		if(isMatchMaking == false)
		{
			isMatchMaking = true;
		
			// The room connection is made once and reused, and a new one is made only after it
			// disconnects. Its message handler is attached once, when the room is joined.
			if(m_MultiplayerRoom == null || m_MultiplayerRoom.Connected == false)
			{
				m_Client.Multiplayer.CreateJoinRoom("$service-room$", "MyGame", false, null, null, 
					delegate(Connection value) {
						value.AddOnMessage(delegate(object sender, Message e) {
							// Replies that arrive after the timeout has cleared isMatchMaking are
							// ignored. A late "FoundMatch" therefore does not start a raid.
							if(isMatchMaking == true)
							{
								if(e.Type == "FoundMatch")
								{
									RaidingKey = e.GetString(0);
									StartRaiding(repeat);
									isMatchMaking = false;
								}
								else
								if(e.Type == "NoFoundMatch")
								{
									RaidingKey = "NoFoundMatch";
									ShowRaidUnavailable();
									isMatchMaking = false;
								}
							}
						});
						// The request carries this device's key and the current rating.
						// WaitForMatchMaking starts the reply timeout at the same time.
						value.Send("MatchMaking", m_DeviceID, rankedSkill);
						StartCoroutine(WaitForMatchMaking());
						m_MultiplayerRoom = value;
					}, 
					delegate(PlayerIOError value) {
						// A failed join shows the unavailable message. isMatchMaking stays set, so
						// a new search cannot start until something else clears it.
						ShowRaidUnavailable();
					}
				);
			}
			else
			{
				m_MultiplayerRoom.Send("MatchMaking", m_DeviceID, rankedSkill);
				StartCoroutine(WaitForMatchMaking());
			}
		}
	}

    /// <summary>
    /// Gives the server seven seconds to answer. If the search is still open after that, it shows
    /// "raid unavailable" and closes the search.
    /// </summary>
    private IEnumerator WaitForMatchMaking()
    {
        yield return new WaitForSeconds(7);
        if(isMatchMaking == true)
        {
            ShowRaidUnavailable();
            isMatchMaking = false;
        }
    }

    /// <summary>
    /// Starts a raid on RaidingKey. It loads that record's layout, sets MissionController for a
    /// four-member raid in "MP Level 1", charges the cost on whichever HUD exists, and loads the
    /// level. The "NoFoundMatch" marker returns without doing anything.
    /// </summary>
    private void StartRaiding(bool repeat)
    {
        if (RaidingKey == "NoFoundMatch")
        {
            return;
        }
        RetrieveActorsAndBuildings(RaidingKey);
        MissionController _mCon = GameObject.Find("MissionController").GetComponent<MissionController>();
        _mCon.levelToLoad = "MP Level 1";
        _mCon.squadSize = 4;
        _mCon.m_bTimeRaid = true;

        GameObject findHUD = GameObject.Find("MPEditorHUD");
        if (findHUD != null)
        {
            findHUD.GetComponent<MPHUDManager>().ChargeRaidCost();
        }
        findHUD = GameObject.Find("MPRaid");
        if (findHUD != null)
        {
            findHUD.GetComponent<MPRaidHUDManager>().ChargeRaidCost();
        }


        LoadManager.Instance.LoadSceneAndMPLevel();
    }
	
	/// <summary>
	/// Shows the raids made against this player, then deletes them. "Raids" records are looked up
	/// by "SystemKey" equal to this device's key, with at most 512 per call. The delete happens
	/// after the panels are built, so each raid is shown once.
	/// </summary>
	public void DisplayAttackedTimes()
	{
		string szKey = m_DeviceID;
		m_Client.BigDB.LoadRange("Raids", "SystemKey", new object[] {szKey}, null, null, 512, delegate(DatabaseObject[] value) {
			Debug.Log("Found " + value.Length + " raids");
			if(value.Length > 0)
			{
				GameObject findHUD = GameObject.Find("MPEditorHUD");
				RaidPanelManager _panel = findHUD.GetComponent<MPHUDManager>().GetRaidWindow();
				List<RaidPanelManager.RaidInfo> _raidinfo = new List<RaidPanelManager.RaidInfo>();
				List<string> _keys = new List<string>();
				
				for(int i = 0; i < value.Length; i++)
				{
					RaidPanelManager.RaidInfo _raid = new RaidPanelManager.RaidInfo();
					_raid.nPerformance = value[i].GetInt("Performance");
					_raid.didLose = !value[i].GetBool("RaiderWon");
					_raid.DMCurrencyChange = value[i].GetInt("DMCurrencyChange");
					_raid.GoldCurrencyChange = value[i].GetInt("GoldCurrencyChange");
					_raid.RaiderKey = value[i].GetString("RaiderKey");
					_raid.RaiderUserName = value[i].GetString("RaiderName");
					
					if(value[i].Contains("RaiderLevel"))
					{
						// The stored raider level is zero-based, so 1 is added for display.
						// Records without it leave the RaidInfo default.
						_raid.RaiderLevel = value[i].GetInt("RaiderLevel")+1;
					}
					// "RaidTime" is stored as text and parsed with DateTime.Parse in the current
					// culture.
					_raid.RaidTime = System.DateTime.Parse(value[i].GetString("RaidTime"));
					_raidinfo.Add(_raid);
					_keys.Add(value[i].Key);
				}
				_panel.CreateRaidPanels(_raidinfo);
				
				// The delete is done by index range, not by the keys collected above. It therefore
				// removes every "Raids" record for this device's key, which can include records
				// beyond the 512 loaded.
				m_Client.BigDB.DeleteRange("Raids", "SystemKey", new object[] {szKey}, null, null, delegate() {
					});
			}
			else
			{
				//no attacks were made!
			}
		});
	}
	
	/// <summary>
	/// Re-saves the whole base and resets the loot-lost counters to zero, both in the record and
	/// locally. It always marks the player online and clears the attack flag.
	/// </summary>
	public void UpdateLootStolen()
	{
		Debug.Log("Savedddddd");
		
		GameObject buildings = GameObject.Find("Buildings");
		GameObject enemies = GameObject.Find("Enemies");
		
		MPEStructureItem[] towers = buildings.GetComponentsInChildren<MPEStructureItem>();
		TimeGuardianEnemy[] _enemies = enemies.GetComponentsInChildren<TimeGuardianEnemy>();
		MPEObstacle[] obstacles = buildings.GetComponentsInChildren<MPEObstacle>();
		
		if(towers.Length == 0)
		{
			return;
		}
		if(_enemies.Length == 0)
		{
			return;
		}
		// The "UserName" written here comes straight from PlayerPrefs, with no random fallback for
		// an empty name.
		m_Client.BigDB.LoadOrCreate("PlayerLevel", m_DeviceID, delegate(DatabaseObject result) {
			_lastDatabaseObject = result;
			result.Set("UserName", PlayerPrefs.GetString("UserName"));
			
			result.Set("isOnline", true);
			result.Set("lastOnline", System.DateTime.UtcNow);
			result.Set("isBeingAttacked", false);
			result.Set("AttackTimeStart", System.DateTime.UtcNow);
			
			DatabaseArray _enemyArray = new DatabaseArray();
			DatabaseArray _towerArray = new DatabaseArray();
			DatabaseArray _obstacleArray = new DatabaseArray();
			for(int i = 0; i < towers.Length; i++)
			{
				DatabaseObject _towerInfo = new DatabaseObject();
				_towerInfo.Set("Rotation", towers[i].gameObject.transform.rotation.ToString());
				_towerInfo.Set("Position", towers[i].gameObject.transform.position.ToString());
				string szName = towers[i].gameObject.name.Replace("(Clone)", string.Empty);
				_towerInfo.Set("PrefabName", szName);
				if(towers[i].gameObject.GetComponent<UpgradeStatCollection>() != null)
				{
					UpgradeStatCollection _upgradable = towers[i].gameObject.GetComponent<UpgradeStatCollection>();
					_towerInfo.Set("StatIndex", _upgradable.currentIndex.ToString());
					_towerInfo.Set("UpgradeStatus", _upgradable.IsUpgrading().ToString());
					_towerInfo.Set("LastUpgradeTime", _upgradable.GrabLatestTime());
					BuildingProduction _production = towers[i].gameObject.GetComponent<BuildingProduction>();
					_towerInfo.Set("isBuilding", _production.IsBuilding().ToString());
					_towerInfo.Set("lastBuildTime", _production.GrabLatestTime());
				}
				if(szName.Contains("DMCollector") == true || szName.Contains("DMStorage") == true || szName.Contains("GoldCollector") == true || szName.Contains("GoldStorage") == true)
				{
					_towerInfo.Set("CurrentWorth", towers[i].gameObject.GetComponent<ProductionCollection>().currentProductionValue.ToString());
					_towerInfo.Set("LastKnownTime", towers[i].gameObject.GetComponent<ProductionCollection>().GrabLatestTime());
					_towerInfo.Set("isBoosting", towers[i].gameObject.GetComponent<ProductionCollection>().GetBoosting());
					_towerInfo.Set("lastBoostTime", towers[i].gameObject.GetComponent<ProductionCollection>().GrabLatestBoostTime());
				}
				_towerArray.Add(_towerInfo);
			}
			
			for(int i = 0; i < _enemies.Length; i++)
			{
				DatabaseObject _enemyInfo = new DatabaseObject();
				_enemyInfo.Set("Rotation", _enemies[i].gameObject.transform.rotation.ToString());
				_enemyInfo.Set("Position", _enemies[i].gameObject.transform.position.ToString());
				string szName = _enemies[i].gameObject.name.Replace("(Clone)", string.Empty);
				_enemyInfo.Set("PrefabName", szName);
				_enemyInfo.Set("WeaponName", _enemies[i].m_Weapon.ToString());			
				_enemyInfo.Set("MaxHealth", _enemies[i].m_MaxHealth);
				_enemyInfo.Set("WeaponDamage", _enemies[i].damage_MP);
				_enemyInfo.Set("WeaponFireRate", _enemies[i].fireRate_MP);
				_enemyInfo.Set("WeaponRange", _enemies[i].range_MP);
				_enemyInfo.Set("WeaponLevel", _enemies[i].weaponLevel);
				_enemyArray.Add(_enemyInfo);
			}
			
			for(int i = 0; i < obstacles.Length; i++)
			{
				DatabaseObject _obstacleInfo = new DatabaseObject();
				_obstacleInfo.Set("Rotation", obstacles[i].gameObject.transform.rotation.ToString());
				_obstacleInfo.Set("Position", obstacles[i].gameObject.transform.position.ToString());
				string szName = obstacles[i].gameObject.name.Replace("(Clone)", string.Empty);
				_obstacleInfo.Set("PrefabName", szName);
				if(obstacles[i].GetComponent<MPEObstacle>() != null)
				{
					MPEObstacle _obstacle = obstacles[i].GetComponent<MPEObstacle>();
					_obstacleInfo.Set("LastKnownTime", _obstacle.GrabLatestTime());
					_obstacleInfo.Set("IsRemoving", _obstacle.IsRemoving());
					_obstacleInfo.Set("RemoveTime", _obstacle.localTimer);
				}
				_obstacleArray.Add(_obstacleInfo);
			}
			result.Set("Actors", _enemyArray);
			result.Set("Buildings", _towerArray);
			result.Set("Obstacles", _obstacleArray);
			
			// Zeroing the loss counters here is what stops the same loss from being reported on
			// the next load.
			result.Set("GoldCurrencyLost", 0);
			result.Set("DMCurrencyLost", 0);
			
			goldStolen = 0;
			DMStolen = 0;
			result.Save();
		});
	}
	
	/// <summary>
	/// Reads only the shield flag, plus the end time when the shield is active, from this device's
	/// record into the local fields.
	/// </summary>
	public void RetrieveShield()
	{
		m_Client.BigDB.Load("PlayerLevel", m_DeviceID, delegate(DatabaseObject value) {
			isShielded = value.GetBool("isShielded");
			if(isShielded == true)
			{
				shieldEndTime = value.GetDateTime("ShieldEndTime");
			}
		});
	}
	
	/// <summary>
	/// Loads any player's "PlayerLevel" record into _Actors, _Buildings and _Obstacles for
	/// SpawnBuildingsAndActors. For this device's own key it also updates the rating, shield and
	/// attack state. For another player it records that player's level and name as the raid target.
	/// Without a client, or when the load fails, it sets hasFailedLoading.
	/// </summary>
	public void RetrieveActorsAndBuildings(string userID)
	{
		if(m_Client == null)
		{
			hasFailedLoading = true;
			return;
		}
		MissionController _mCon = GameObject.Find("MissionController").GetComponent<MissionController>();
		m_Client.BigDB.Load("PlayerLevel", userID, delegate(DatabaseObject result) {
			// The lists are cleared only after the load returns. Until then, an earlier layout can
			// still be spawned.
			_Actors.Clear();
			_Buildings.Clear();
			_Obstacles.Clear();
			DatabaseArray TGs = new DatabaseArray();
			DatabaseArray towers = new DatabaseArray();
			DatabaseArray obstacles = new DatabaseArray();
			TGs = (DatabaseArray)result.GetValue("Actors");
			towers = (DatabaseArray)result.GetValue("Buildings");
			obstacles = (DatabaseArray)result.GetValue("Obstacles");
			// A missing array is treated as empty, so a record with no layout yields empty lists
			// instead of an exception.
			if(TGs==null)
			{
				TGs = new DatabaseArray();
			}
			if(towers == null)
			{
				towers = new DatabaseArray();
			}
			if(obstacles == null)
			{
				obstacles = new DatabaseArray();
			}
			// Own record: it is cached as _lastDatabaseObject, which SaveBuildingsAndWait needs.
			if(userID == m_DeviceID)
			{
				_lastDatabaseObject = result;
				rankedSkill = result.GetInt("RankedSkill");
				// Any orbs gained since the last count are added to the stored rating and saved
				// right away. For example, a stored 120 with 5 new orbs becomes 125.
				int skillIncrease = GetRankedSkill();
				if(skillIncrease > 0)
				{
					rankedSkill += skillIncrease;
					Debug.Log("Ranked skill increased by: " + rankedSkill);
					result.Set("RankedSkill", rankedSkill);
					result.Save();
				}
				
				isAttacked = result.GetBool("isBeingAttacked");
				isShielded = result.GetBool("isShielded");
				
				if(isShielded)
				{
					shieldEndTime = result.GetDateTime("ShieldEndTime");
				}
				
				Debug.Log("isAttacked is: " + isAttacked);
				if(isAttacked == true)
				{
					_lastAttack = result.GetDateTime("AttackTimeStart");
					// Subtracts now from the attack start, so the result is negative for past
					// attacks. An attack that started 5 minutes ago gives -5 and counts as over.
					// One that started 1 minute ago gives -1, so the base is still marked as being
					// attacked.
					System.TimeSpan timeDifference = _lastAttack - System.DateTime.UtcNow;
					
					if(timeDifference.TotalMinutes <= -3)
					{
						isBeingAttacked = false;
					}
					else
					{
						isBeingAttacked = true;
					}
					
					result.Save();
				}
			}
			else
			{
				// Another player's record: the TM level and name fill RaidingLevel and
				// RaidinguserName for the raid HUD.
				DatabaseObject playerInfo = (DatabaseObject)result.GetValue("PlayerStat");
				if(playerInfo != null)
				{
					string aTMLevel = playerInfo.GetValue("TMLevel").ToString();
					RaidingLevel = int.Parse(aTMLevel);
				}
				if(result.Contains("UserName") == true)
				{
					RaidinguserName = result.GetString("UserName");
				}
			}
			
			
			// The loss counters are read from the loaded record, whoever owns it. Missing counters
			// count as 0.
			if(result.Contains("GoldCurrencyLost") == true)
			{
				goldStolen = result.GetInt("GoldCurrencyLost");
			}
			else
			{
				goldStolen=0;
			}
			
			if(result.Contains("DMCurrencyLost") == true)
			{
				DMStolen = result.GetInt("DMCurrencyLost");
			}
			else
			{
				DMStolen=0;
			}
			
			for(int i=0;i<TGs.Count;i++)
			{
				DatabaseObject aActorObject = TGs.GetObject(i);
				if(aActorObject != null)
				{
					// Entries without a "Rotation" field are skipped. Entries that have one must
					// also have "Position", "PrefabName" and "WeaponName".
					if(aActorObject.Contains("Rotation"))
					{
				 		string aRotation = aActorObject.GetValue("Rotation").ToString();
						string aPosition = aActorObject.GetValue("Position").ToString();
						string aPrefabName = aActorObject.GetValue("PrefabName").ToString();
						aPrefabName = aPrefabName.Replace("(Clone)",string.Empty);
						string aWeaponName = aActorObject.GetValue("WeaponName").ToString();
						
						//##Rotation
						aRotation = aRotation.Replace("(", string.Empty);
						aRotation = aRotation.Replace(")", string.Empty);
						float _rotX,_rotY,_rotZ,_rotW;
						// After the parentheses are removed, "(0.0, 0.7, 0.0, 0.7)" splits into
						// four parts for x, y, z and w. float.Parse uses the current culture, so a
						// comma decimal separator would change this split.
						string[] rot = aRotation.Split(',');
						_rotX = float.Parse(rot[0]);
						_rotY = float.Parse(rot[1]);
						_rotZ = float.Parse(rot[2]);
						_rotW = float.Parse(rot[3]);
						Quaternion _newRot = new Quaternion(_rotX,_rotY,_rotZ,_rotW);
						//##Position
						aPosition = aPosition.Replace("(", string.Empty);
						aPosition = aPosition.Replace(")", string.Empty);
						float _posX,_posY,_posZ;
						string[] pos = aPosition.Split(',');
						_posX = float.Parse(pos[0]);
						_posY = float.Parse(pos[1]);
						_posZ = float.Parse(pos[2]);
						Vector3 _newPos = new Vector3(_posX,_posY,_posZ);
						
						LevelActorDatabase _newAction = new LevelActorDatabase();
						_newAction.prefabName = aPrefabName;
						_newAction._position = _newPos;
						_newAction._rotation = _newRot;
						_newAction.WeaponName = aWeaponName;
						// MaxHealth is read as a float and truncated to an int, for example 150.9
						// becomes 150.
						_newAction.maxHealth = (int)aActorObject.GetFloat("MaxHealth");
						
						_newAction.weaponRange = aActorObject.GetFloat("WeaponRange");
						_newAction.weaponDamage = aActorObject.GetFloat("WeaponDamage");
						_newAction.weaponFireRate = aActorObject.GetFloat("WeaponFireRate");
						_newAction.weaponLevel = aActorObject.GetInt("WeaponLevel");
						_Actors.Add(_newAction);
						
					}
				}
			}
			
			for(int i=0;i<towers.Count;i++)
			{
				DatabaseObject aActorObject = towers.GetObject(i);
				if(aActorObject != null)
				{
					if(aActorObject.Contains("Rotation"))
					{
				 		string aRotation = aActorObject.GetValue("Rotation").ToString();
						string aPosition = aActorObject.GetValue("Position").ToString();
						string aPrefabName = aActorObject.GetValue("PrefabName").ToString();
						// Empty strings mark fields missing from the entry. Each one becomes 0 in
						// the branches below.
						string StatIndex = string.Empty;
						string UpgradeIndex = string.Empty;
						System.DateTime UpgradeTime= System.DateTime.UtcNow;
						string buildingIndex = string.Empty;
						System.DateTime buildingTime= System.DateTime.UtcNow;
						
						string worthIndex = string.Empty;
						System.DateTime productionTime= System.DateTime.UtcNow;	
						
						string boostIndex = string.Empty;
						System.DateTime boostTime= System.DateTime.UtcNow;	
						
						aPrefabName = aPrefabName.Replace("(Clone)",string.Empty);
						// The upgrade fields are saved only for structures that have an
						// UpgradeStatCollection. StatIndex being present is taken to mean that
						// UpgradeStatus and LastUpgradeTime are present too.
						if(aActorObject.GetValue("StatIndex") != null)
						{
							StatIndex = aActorObject.GetValue("StatIndex").ToString();
							UpgradeIndex = aActorObject.GetValue("UpgradeStatus").ToString();
							UpgradeTime = aActorObject.GetDateTime("LastUpgradeTime");
						}
						if(aActorObject.GetValue("isBuilding") != null)
						{
							buildingIndex = aActorObject.GetValue("isBuilding").ToString();
							buildingTime = aActorObject.GetDateTime("lastBuildTime");
						}
						
						// Production data is read only for collector and storage prefabs, matching
						// the name check used when saving.
						if(aPrefabName.Contains("DMCollector") == true || aPrefabName.Contains("DMStorage") == true || aPrefabName.Contains("GoldCollector") == true || aPrefabName.Contains("GoldStorage") == true)
						{
							if(aActorObject.GetValue("CurrentWorth") != null)
							{
								worthIndex = aActorObject.GetValue("CurrentWorth").ToString();
								productionTime = aActorObject.GetDateTime("LastKnownTime");
							}
							if(aActorObject.GetValue("isBoosting") != null)
							{
								boostIndex = aActorObject.GetValue("isBoosting").ToString();
								boostTime = aActorObject.GetDateTime("lastBoostTime");
							}
						}
						
						//##Rotation
						aRotation = aRotation.Replace("(", string.Empty);
						aRotation = aRotation.Replace(")", string.Empty);
						float _rotX,_rotY,_rotZ,_rotW;
						string[] rot = aRotation.Split(',');
						_rotX = float.Parse(rot[0]);
						_rotY = float.Parse(rot[1]);
						_rotZ = float.Parse(rot[2]);
						_rotW = float.Parse(rot[3]);
						Quaternion _newRot = new Quaternion(_rotX,_rotY,_rotZ,_rotW);
						//##Position
						aPosition = aPosition.Replace("(", string.Empty);
						aPosition = aPosition.Replace(")", string.Empty);
						float _posX,_posY,_posZ;
						string[] pos = aPosition.Split(',');
						_posX = float.Parse(pos[0]);
						_posY = float.Parse(pos[1]);
						_posZ = float.Parse(pos[2]);
						Vector3 _newPos = new Vector3(_posX,_posY,_posZ);
						
						LevelObjDatabase _newAction = new LevelObjDatabase();
						// Stored numeric values come back as text and are parsed with int.Parse.
						// An empty string, meaning the field was not stored, becomes 0.
						if(worthIndex!=string.Empty)
						{
							_newAction.productionValue	= int.Parse(worthIndex);
						}
						else
						{
							_newAction.productionValue = 0;
						}
						if(productionTime != System.DateTime.UtcNow)
						{
							_newAction._LastKnown = productionTime;
						}
						
						if(StatIndex!=string.Empty)
						{
							_newAction.currentIndex = int.Parse(StatIndex);
						}
						else
						{
							_newAction.currentIndex = 0;
						}
						if(boostIndex!=string.Empty)
						{
							_newAction.boostState = int.Parse(boostIndex);
						}
						else
						{
							_newAction.boostState = 0;
						}
						if(boostTime != System.DateTime.UtcNow)
						{
							_newAction.boostTime = boostTime;
						}

						if(UpgradeIndex!=string.Empty)
						{
							_newAction.isUpgrading = int.Parse(UpgradeIndex);
						}
						else
						{
							_newAction.isUpgrading = 0;
						}
						if(UpgradeTime != System.DateTime.UtcNow)
						{
							_newAction.upgradeTime = UpgradeTime;
						}
						
						if(buildingIndex!=string.Empty)
						{
							_newAction.isBuilding = int.Parse(buildingIndex);
						}
						else
						{
							_newAction.isBuilding = 0;
						}
						if(buildingTime != System.DateTime.UtcNow)
						{
							_newAction.buildTime = buildingTime;
						}
						
						_newAction.prefabName = aPrefabName;
						_newAction._rotation = _newRot;
						_newAction._position = _newPos;
						_Buildings.Add(_newAction);
						
					}
				}
			}
			for(int i=0;i<obstacles.Count;i++)
			{
				DatabaseObject aObstacleObject = obstacles.GetObject(i);
				if(aObstacleObject != null)
				{
					if(aObstacleObject.Contains("Rotation"))
					{
				 		string aRotation = aObstacleObject.GetValue("Rotation").ToString();
						string aPosition = aObstacleObject.GetValue("Position").ToString();
						string aPrefabName = aObstacleObject.GetValue("PrefabName").ToString();
						aPrefabName = aPrefabName.Replace("(Clone)",string.Empty);
						System.DateTime ObstacleTime= System.DateTime.UtcNow;	
						
						string isObstacleRemoving = string.Empty;
						// Obstacles must have "IsRemoving" and "LastKnownTime". Unlike the other
						// fields, these are read without a presence check.
						isObstacleRemoving = aObstacleObject.GetValue("IsRemoving").ToString();
						ObstacleTime = aObstacleObject.GetDateTime("LastKnownTime");
						
						//##Rotation
						aRotation = aRotation.Replace("(", string.Empty);
						aRotation = aRotation.Replace(")", string.Empty);
						float _rotX,_rotY,_rotZ,_rotW;
						string[] rot = aRotation.Split(',');
						_rotX = float.Parse(rot[0]);
						_rotY = float.Parse(rot[1]);
						_rotZ = float.Parse(rot[2]);
						_rotW = float.Parse(rot[3]);
						Quaternion _newRot = new Quaternion(_rotX,_rotY,_rotZ,_rotW);
						//##Position
						aPosition = aPosition.Replace("(", string.Empty);
						aPosition = aPosition.Replace(")", string.Empty);
						float _posX,_posY,_posZ;
						string[] pos = aPosition.Split(',');
						_posX = float.Parse(pos[0]);
						_posY = float.Parse(pos[1]);
						_posZ = float.Parse(pos[2]);
						Vector3 _newPos = new Vector3(_posX,_posY,_posZ);
						
						
						LevelObstacleDatabase _newAction = new LevelObstacleDatabase();
						_newAction.prefabName = aPrefabName;
						_newAction._position = _newPos;
						_newAction._rotation = _newRot;
						if(ObstacleTime != System.DateTime.UtcNow)
						{
							_newAction._LastKnown = ObstacleTime;
						}
						
						if(isObstacleRemoving != string.Empty)
						{
							_newAction.isRemoving = int.Parse(isObstacleRemoving);
						}
						else
						{
							_newAction.isRemoving = 0;
						}
						// The same stored time is used for both the last-known time and the
						// removal time.
						_newAction.removeTime = ObstacleTime;
						_Obstacles.Add(_newAction);
						
					}
				}
			}
		}, delegate(PlayerIOError value) {
			hasFailedLoading = true;
		});
	}
	
	/// <summary>
	/// Destroys the current scene objects before a spawn. Guardians and structures are removed only
	/// when the loaded lists contain some of them, so an empty load leaves the existing ones in
	/// place. Obstacles are always removed.
	/// </summary>
	private void ClearOldPrefabs()
	{
		GameObject buildings = GameObject.Find("Buildings");
		GameObject enemies = GameObject.Find("Enemies");
		
		MPEStructureItem[] towers = buildings.GetComponentsInChildren<MPEStructureItem>();
		TimeGuardianEnemy[] _enemies = enemies.GetComponentsInChildren<TimeGuardianEnemy>();
		MPEObstacle[] obstacles = buildings.GetComponentsInChildren<MPEObstacle>();
		if(_Actors.Count != 0)
		{
			for(int i = 0; i < _enemies.Length; i++)
			{
				Destroy(_enemies[i].gameObject);
			}
		}
		
		if(_Buildings.Count != 0)
		{
			for(int i = 0; i < towers.Length; i++)
			{
				Destroy(towers[i].gameObject);
			}
		}
		for(int i = 0; i < obstacles.Length; i++)
		{
			Destroy(obstacles[i].gameObject);
		}
	}
	
	/// <summary>
	/// Rebuilds the scene from the three lists filled by RetrieveActorsAndBuildings. Structures and
	/// obstacles come from "Destructible Buildings/" and guardians from "Characters/", each under
	/// its container with its saved local transform. In the editor scene, SwapTGsForActive then
	/// sorts out which guardians are placed.
	/// </summary>
	public void SpawnBuildingsAndActors()
	{
		// Old objects are destroyed first. Destroy takes effect at the end of the frame, so they
		// are still present while the new ones are created.
		ClearOldPrefabs();
		
		GameObject buildings = GameObject.Find("Buildings");
		GameObject enemies = GameObject.Find("Enemies");
		
		// Caches each prefab by name, so every distinct prefab is loaded from Resources only once
		// per spawn.
		Dictionary<string, GameObject> _preFabTempHolder = new Dictionary<string, GameObject>();
		
		for(int i=0;i<_Buildings.Count;i++)
		{
			if(_preFabTempHolder.ContainsKey(_Buildings[i].prefabName) == false)
			{
				_preFabTempHolder.Add(_Buildings[i].prefabName, Resources.Load("Destructible Buildings/" + _Buildings[i].prefabName) as GameObject);
			}
			
			Debug.Log(_Buildings[i].prefabName);
			GameObject _Build = (GameObject)Instantiate(_preFabTempHolder[_Buildings[i].prefabName]);
			// Saved build and upgrade states are restored only on prefabs with an
			// UpgradeStatCollection, and the same prefab is assumed to carry a BuildingProduction.
			if(_Build.GetComponent<UpgradeStatCollection>() != null)
			{
				_Build.GetComponent<BuildingProduction>().StartBuilding(_Buildings[i].isBuilding);
				_Build.GetComponent<BuildingProduction>().SetLastKnownTime(_Buildings[i].buildTime);
				_Build.GetComponent<BuildingProduction>().IsLoaded(true);
				_Build.GetComponent<UpgradeStatCollection>().currentIndex = _Buildings[i].currentIndex;
				_Build.GetComponent<UpgradeStatCollection>().StartUpgrading(_Buildings[i].isUpgrading);
				_Build.GetComponent<UpgradeStatCollection>().SetLastKnownTime(_Buildings[i].upgradeTime);
				_Build.GetComponent<UpgradeStatCollection>().IsLoaded(true);
			}
			
			// Production state is restored by tag here, while saving picks collectors and storages
			// by prefab name. The two have to match for the values to come back.
			if(_Build.tag == "MP_DMCollector" || _Build.tag == "MP_DMStorage" || _Build.tag == "MP_GoldCollector" || _Build.tag == "MP_GoldStorage")
			{
				_Build.GetComponent<ProductionCollection>().currentProductionValue = _Buildings[i].productionValue;
				_Build.GetComponent<ProductionCollection>().SetLastKnownTime(_Buildings[i]._LastKnown);
				_Build.GetComponent<ProductionCollection>().IsBoosting(_Buildings[i].boostState);
				_Build.GetComponent<ProductionCollection>().SetBoostTime(_Buildings[i].boostTime);
				_Build.GetComponent<ProductionCollection>().IsLoaded(true);
			}
			// The parent is set before the local position and rotation, because the saved values
			// are relative to that container.
			_Build.transform.parent = buildings.transform;
			_Build.transform.localPosition = _Buildings[i]._position;
			_Build.transform.localRotation = _Buildings[i]._rotation;
		}
		
		for(int i=0;i<_Actors.Count;i++)
		{
			if(_preFabTempHolder.ContainsKey(_Actors[i].prefabName) == false)
			{
				_preFabTempHolder.Add(_Actors[i].prefabName, Resources.Load("Characters/" + _Actors[i].prefabName) as GameObject);
			}
			
			GameObject _Actor = (GameObject)Instantiate(_preFabTempHolder[_Actors[i].prefabName]);
			_Actor.transform.parent = enemies.transform;
			_Actor.transform.localPosition = _Actors[i]._position;
			_Actor.transform.localRotation = _Actors[i]._rotation;
			TimeGuardianEnemy _tg = _Actor.GetComponent<TimeGuardianEnemy>();
			
			Debug.Log ("Database has: " + _Actors[i].WeaponName);
			// Saved health and weapon stats are applied only in the raid scene. In other scenes
			// the guardians keep their prefab defaults.
			if (Application.loadedLevelName == "MP Level 1")
			{
				_tg.m_MaxHealth = _Actors[i].maxHealth;
				_tg.SetHealth(_Actors[i].maxHealth);
				_tg.SetWeaponByEnumName(_Actors[i].WeaponName, true);
				
				_tg.damage_MP = _Actors[i].weaponDamage;
				_tg.range_MP = _Actors[i].weaponRange;
				// The saved fire rate is divided by 10 when applied. For example, a stored 5
				// becomes 0.5.
				_tg.fireRate_MP = _Actors[i].weaponFireRate/10;
			
				_tg.weaponLevel = _Actors[i].weaponLevel;
			}
		}
		
		for(int i=0;i<_Obstacles.Count;i++)
		{
			if(_preFabTempHolder.ContainsKey(_Obstacles[i].prefabName) == false)
			{
				_preFabTempHolder.Add(_Obstacles[i].prefabName, Resources.Load("Destructible Buildings/" + _Obstacles[i].prefabName) as GameObject);
			}
			
			GameObject _Build = (GameObject)Instantiate(_preFabTempHolder[_Obstacles[i].prefabName]);
			_Build.transform.parent = buildings.transform;
			_Build.transform.localPosition = _Obstacles[i]._position;
			_Build.transform.localRotation = _Obstacles[i]._rotation;
			MPEObstacle _obstacle = _Build.GetComponent<MPEObstacle>();
			// An obstacle saved while being removed resumes its removal, starting from the saved
			// time.
			if(_Obstacles[i].isRemoving == 1)
			{
				_obstacle.Remove();
				_obstacle.SetLastKnownTime(_Obstacles[i]._LastKnown);
				
			}
			_obstacle.IsLoaded(true);
		}
		if(Application.loadedLevelName == "MP Editor")
		{
			StartCoroutine(SwapTGsForActive());
		}
		
	}
	
	/// <summary>
	/// Returns the trophy change for a ranked result. Wins pay by the player's own tier only.
	/// Losses also depend on whether the opponent's tier is higher, equal or lower. Example: a
	/// player rated 300 (tier 4) against one rated 100 (tier 2) gets +14 for a win and -5 for a
	/// loss.
	/// </summary>
	public int GetTrophyChange(int RankedSkill, int oppRankedSkill, bool didWin)
	{
		int opponentTrophyTier = GetTrophyTier(oppRankedSkill);
		int currentTrophyTier = GetTrophyTier(RankedSkill);
		int nTrophyTier = currentTrophyTier;
		
		// nTrophyTier is a copy of the player's own tier, so the cases below select on it.
		switch(nTrophyTier)
		{
		// Tier 0 only comes from a negative rating. It pays +5 or -1 whatever the opponent's tier.
		case 0:
			return (didWin == true) ? 5 : -1;
		// Tier 1 loses 2 against a higher tier and 1 otherwise; equal and lower tiers cost the
		// same.
		case 1:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 5 : -2;
			}
			else
			{
				return (didWin == true) ? 5 : -1;
			}
		case 2:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 9 : -3;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 9 : -2;
			}
			else
			{
				return (didWin == true) ? 9 : -1;
			}
		case 3:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 12 : -1;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 12 : -2;
			}
			else
			{
				return (didWin == true) ? 12 : -4;
			}
		case 4:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 14 : -1;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 14 : -3;
			}
			else
			{
				return (didWin == true) ? 14 : -5;
			}
		case 5:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 16 : -1;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 16 : -3;
			}
			else
			{
				return (didWin == true) ? 16 : -6;
			}
		case 6:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 18 : -1;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 18 : -4;
			}
			else
			{
				return (didWin == true) ? 18 : -7;
			}
		case 7:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 20 : -2;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 20 : -4;
			}
			else
			{
				return (didWin == true) ? 20 : -8;
			}
		case 8:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 22 : -2;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 22 : -5;
			}
			else
			{
				return (didWin == true) ? 22 : -9;
			}
		case 9:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 24 : -3;
			}
			else
				if(currentTrophyTier == opponentTrophyTier)
			{
				return (didWin == true) ? 24 : -5;
			}
			else
			{
				return (didWin == true) ? 24 : -10;
			}
		// Tier 10 is the highest. A loss costs 3 only when the opponent's tier is higher, and 6 in
		// every other case.
		case 10:
			if(currentTrophyTier < opponentTrophyTier)
			{
				return (didWin == true) ? 26 : -3;
			}
			else
			{
				return (didWin == true) ? 26 : -6;
			}
		default:
			return 0;	
		}
	}
	
	/// <summary>
	/// Maps a rating to a tier from 1 to 10. The ranges are 0-50, 51-125, 126-250, 251-500,
	/// 501-750, 751-1000, 1001-1250, 1251-1500, 1501-1750 and 1751 and up. For example, 126 gives
	/// tier 3 and 1751 gives tier 10.
	/// </summary>
	public int GetTrophyTier(int RankedSkill)
	{
		if(RankedSkill >= 0 && RankedSkill <= 50)
		{
			return 1;
		}
		if(RankedSkill >= 51 && RankedSkill <= 125)
		{
			return 2;
		}
		if(RankedSkill >= 126 && RankedSkill <= 250)
		{
			return 3;
		}
		if(RankedSkill >= 251 && RankedSkill <= 500)
		{
			return 4;
		}
		if(RankedSkill >= 501 && RankedSkill <= 750)
		{
			return 5;
		}
		if(RankedSkill >= 751 && RankedSkill <= 1000)
		{
			return 6;
		}
		if(RankedSkill >= 1001 && RankedSkill <= 1250)
		{
			return 7;
		}
		if(RankedSkill >= 1251 && RankedSkill <= 1500)
		{
			return 8;
		}
		if(RankedSkill >= 1501 && RankedSkill <= 1750)
		{
			return 9;
		}
		if(RankedSkill >= 1751)
		{
			return 10;
		}
		// Only negative ratings reach this line and get tier 0.
		return 0;
	}
	
	/// <summary>
	/// Set only by the Connect success callback. It stops the retry loop in WaitAndConnect and
	/// allows WaitAndUpdate to run.
	/// </summary>
	private bool isConnected;
	/// <summary>
	/// Matchmaking room connection, kept so later searches can reuse it.
	/// </summary>
	private Connection m_MultiplayerRoom;
	private bool isReloading;

	/// <summary>
	/// PlayerIO.UnityInit is called before any connection attempt; the retries then run as a
	/// coroutine.
	/// </summary>
	public void ConnectToServer()
	{
		PlayerIO.UnityInit(this);
		
		StartCoroutine(WaitAndConnect());
	}
	
	/// <summary>
	/// Tries to connect, then waits 30 seconds, and repeats until a success callback sets
	/// isConnected. The wait does not depend on the reply, so a slow reply can overlap the next
	/// attempt.
	/// </summary>
	private IEnumerator WaitAndConnect()
	{
		while(isConnected == false)
		{
			// The device identifier is used as the Player.IO user name, which also makes it the
			// ConnectUserId used for "PlayerAccount".
			PlayerIO.Connect(
				"YOUR_PLAYERIO_GAME_ID",						//Game id
				"public",						//Connection id, default is public
				m_DeviceID,							//Username
				null,							//User auth
				null,							//Player insight segments
				delegate(Client client) {
					m_Client = client;
					Debug.Log("Successfully connected to Player.IO with " + client.ConnectUserId);
					isConnected = true;
					hasLoadedDB = true;
					// Each successful connection immediately starts the first account update.
					StartCoroutine(WaitAndUpdate());
					// Client recieved and you can now start using the Player.IO API
				}, delegate(PlayerIOError error) {
					Debug.Log("Error connecting: " + error.ToString());
			});
			yield return new WaitForSeconds(30);
		}
	}
	
	/// <summary>
	/// Used on the first base save. For every owned character from index 2 onward, it instantiates
	/// the "_MP" prefab at the origin under "Enemies", then starts SwapTGsForActive to place the
	/// active ones.
	/// </summary>
	private void MPTGCheck()
	{
		List<CharacterItem> _tgs = ItemManager.Instance.GetCharacters();
		Transform _tgParent = GameObject.Find("Enemies").transform;
		// we start at 2 because we don't want the first companion
		for(int k = 2; k < _tgs.Count; k++)
		{
			// The "_MP" name is set explicitly so that EquipTGsWithWeapons can find the object by
			// name without the "(Clone)" suffix.
			GameObject _tg = (GameObject)Instantiate(Resources.Load("Characters/" + _tgs[k].prefabName + "_MP"));
			_tg.gameObject.name = _tgs[k].prefabName + "_MP";
			_tg.transform.parent = _tgParent;
			// Being at x = 0 is what SwapTGsForActive uses to tell that a guardian has not been
			// placed yet.
			_tg.transform.position = Vector3.zero;
			
			// Without a saved party, companion slot 1 defaults to "TG_002" and its weapon to
			// "LaserRifle 1".
			if(!PlayerPrefs.HasKey("Companion 1"))
			{
				PlayerPrefs.SetString("Companion 1", "TG_002");
				PlayerPrefs.SetString("Weapon 1", "LaserRifle 1");
			}
			// This runs once for each character created, so several SwapTGsForActive coroutines
			// can be queued, each at the end of the frame.
			StartCoroutine(SwapTGsForActive());
		}	
	}
	
	/// <summary>
	/// Waits for the end of the frame so that newly instantiated guardians exist. It then makes the
	/// scene match the saved party: slot 0 is always "Retro", and slots 1 to 3 come from "Companion
	/// 1" to "Companion 3". Active guardians get their levelled health and are placed if they are
	/// at the origin. Inactive ones are taken off the grid and moved back to the origin. Weapons
	/// are equipped afterwards.
	/// </summary>
	private IEnumerator SwapTGsForActive()
	{
		yield return new WaitForEndOfFrame();
        // Slot 0 is the fixed lead character. A missing or unknown companion ID leaves its slot
        // empty.
        string[] activeTGs = new string[4];
		
		activeTGs[0] = ItemManager.Instance.GetCharacterByName("Retro").prefabName;
		for(int i = 1; i < activeTGs.Length; i++)
		{
			if(PlayerPrefs.HasKey("Companion " + i))
			{
				if(ItemManager.Instance.GetCharacterByID(PlayerPrefs.GetString("Companion " + i)) != null)
				{
					activeTGs[i] = ItemManager.Instance.GetCharacterByID(PlayerPrefs.GetString("Companion " + i)).prefabName;
				}
				else
				{
					activeTGs[i] = string.Empty;
				}
			}
			else
			{
				activeTGs[i] = string.Empty;
			}
		}
		
		TimeGuardianEnemy[] _tgEnemies = GameObject.Find("Enemies").GetComponentsInChildren<TimeGuardianEnemy>();
		
		
		for(int i = 0; i < _tgEnemies.Length; i++)
		{
			bool haveFoundActiveTG = false;
			int activeNum = -1;
			for(int j = 0; j < activeTGs.Length; j++)
			{
				
				// Matching ignores case and compares only the part of the object name before the
				// first '_'. For example, "Ninja_MP" matches a prefab named "ninja".
				if(_tgEnemies[i].gameObject.name.Split('_')[0].ToLower() == (activeTGs[j].ToLower()))
				{
					haveFoundActiveTG = true;
					activeNum = j;
					break;
				}
				
			}
			if(haveFoundActiveTG)
			{
				CharacterItem currTG;
				// Objects with "Ninja" in the name are always treated as the "Retro" character.
				if(_tgEnemies[i].name.Contains("Ninja"))
				{
					currTG = ItemManager.Instance.GetCharacterByName("Retro");
				}
				else
				{
					currTG = ItemManager.Instance.GetCharacterByName(ItemManager.Instance.GetCharacterNameByPrefab(activeTGs[activeNum]));
				}
				// The level is stored in PlayerPrefs under the character's item ID and defaults to
				// 1. UpdateLevelValues recomputes health from it.
				if(PlayerPrefs.HasKey(currTG.itemID))
				{
					currTG.curLevel = PlayerPrefs.GetInt(currTG.itemID);
				}
				else
				{
					currTG.curLevel = 1;
				}
				currTG.UpdateLevelValues();
				Debug.Log("Setting health to: " + currTG.maxHealth);
				_tgEnemies[i].m_MaxHealth = currTG.maxHealth;
                                                              
				// A guardian still at x = 0 has never been placed, so the store finds it a free
				// grid spot.
				if(_tgEnemies[i].transform.position.x == 0)
				{
					Debug.Log("Placing in a new location");
					MPEStoreObjectRef.instance.PlaceNewTimeGuardian(_tgEnemies[i].GetComponent<MPEStructureItem>());
				}
			}
			else
			{
				// An inactive guardian that was placed frees its grid squares before being moved
				// back to the origin, the unplaced position.
				if(_tgEnemies[i].transform.position.x != 0)
				{
					MPEController.instance.grid.EmptyGridSquares(_tgEnemies[i].transform.position.x, _tgEnemies[i].transform.position.z, _tgEnemies[i].GetComponent<MPEObject>());
					_tgEnemies[i].transform.position = Vector3.zero;
				}
			}
		}
		StartCoroutine(EquipTGsWithWeapons());
	}
	
	
	
	/*******************************************************************************
		Leaderboard Stuff
*******************************************************************************/
	
	private int nFriendCount;
	/// <summary>
	/// Counts replies, both found and missing, so that the callback fires once every lookup has
	/// answered.
	/// </summary>
	private int totalFriends;
	/// <summary>
	/// Looks up each Facebook ID through the "FacebookID" index, one request per ID. It calls
	/// _event once, when the number of replies, including misses and errors, reaches the number of
	/// IDs. A reply that finds nobody gives (false, null). With an empty ID list no request is sent
	/// and _event is never called.
	/// </summary>
	public void GetFriends(LeaderboardManager.LeaderBoardEvent _event, List<string> _facebookIDs)
	{
		FacebookFriends.Clear();
		_friends.Clear();
		nFriendCount = 0;
		totalFriends = _facebookIDs.Count;

		for(int i = 0; i < _facebookIDs.Count; i++)
		{
			m_Client.BigDB.LoadSingle("PlayerLevel", "FacebookID", new object[] {_facebookIDs[i]}, delegate(DatabaseObject value) {
				// A lookup that finds no record still counts as a reply, so one missing friend
				// does not stop the callback.
				if(value==null)
				{
					nFriendCount ++;
					if(nFriendCount == totalFriends)
					{
						if(_friends.Count == 0)
						{
							if(_event != null)
							{
								_event(false, null);
								_event = null;
							}
						}
						else
						{
							if(_event != null)
							{
								_event(true, _friends);
								_event = null;
							}
						}
					}
				}
				else
				{
					DBPlayer _player = new DBPlayer();
					
					if(value.Contains("FacebookID") == true)
						_player._facebookID = value.GetString("FacebookID");
					if(value.Contains("DefenseVictory") == true)
						_player._rankedMatchesDefended = value.GetInt("DefenseVictory");
					if(value.Contains("RaidingVictory") == true)
						_player._rankedMatchesWon = value.GetInt("RaidingVictory");
					_player._name = value.GetString("UserName");
					_player._rankedSkill = value.GetInt("RankedSkill");
					DatabaseObject playerInfo = (DatabaseObject)value.GetValue("PlayerStat");
					if(playerInfo != null)
					{
						_player._level = int.Parse(playerInfo.GetValue("xpLevel").ToString());
					}
					// A player already collected under the same Facebook ID is counted but not
					// added again.
					if(FacebookFriends.ContainsKey(_player._facebookID) == true)
					{
						nFriendCount ++;
						if(nFriendCount == totalFriends)
						{
							if(_friends.Count == 0)
							{
								if(_event != null)
								{
									_event(false, null);
									_event = null;
								}
							}
							else
							{
								if(_event != null)
								{
									_event(true, _friends);
									_event = null;
								}
							}
						}
					}
					else
					{
						FacebookFriends.Add(_player._facebookID, _player);
						_friends.Add(_player);
						nFriendCount ++;
						if(nFriendCount == totalFriends)
						{
							if(_friends.Count == 0)
							{
								if(_event != null)
								{
									_event(false, null);
									_event = null;
								}
							}
							else
							{
								if(_event != null)
								{
									_event(true, _friends);
									_event = null;
								}
							}
						}
					}
				}
			}, delegate(PlayerIOError value) {
				// A failed lookup counts the same way as a missing one, so an error still lets the
				// callback finish.
				nFriendCount ++;
				if(nFriendCount == totalFriends)
				{
					if(_friends.Count == 0)
					{
						if(_event != null)
						{
							_event(false, null);
							_event = null;
						}
					}
					else
					{
						if(_event != null)
						{
							_event(true, _friends);
							_event = null;
						}
					}
				}
			});
		}
	}
	
	/// <summary>
	/// Loads up to 200 records from the "Matchmaking" index with no range bounds and converts them
	/// to DBPlayer entries. It calls _event once, with false and null when nothing is left.
	/// </summary>
	public void GetTopPlayers(LeaderboardManager.LeaderBoardEvent _event)
	{
		m_Client.BigDB.LoadRange("PlayerLevel", "Matchmaking", null, null, null, 200, delegate(DatabaseObject[] _value) {
			List<DBPlayer> _allPlayers = new List<DBPlayer>();
			for(int i = 0; i < _value.Length; i++)
			{
					DBPlayer _player = new DBPlayer();
					
					if(_value[i].Contains("FacebookID") == true)
						_player._facebookID = _value[i].GetString("FacebookID");
					if(_value[i].Contains("DefenseVictory") == true)
						_player._rankedMatchesDefended = _value[i].GetInt("DefenseVictory");
					if(_value[i].Contains("RaidingVictory") == true)
						_player._rankedMatchesWon = _value[i].GetInt("RaidingVictory");
					_player._name = _value[i].GetString("UserName");
				// Records with one fixed user name are left out of the list.
				if(_player._name == "GarnoFen")
				{
					continue;
				}
					_player._rankedSkill = _value[i].GetInt("RankedSkill");
					DatabaseObject playerInfo = (DatabaseObject)_value[i].GetValue("PlayerStat");
					if(playerInfo != null)
					{
						_player._level = int.Parse(playerInfo.GetValue("xpLevel").ToString());
					}
				_allPlayers.Add(_player);
			}
			if(_allPlayers.Count != 0)
			{
				_event(true, _allPlayers);
			}
			else
			{
				_event(false, null);
			}
			_event = null;
		});
	}
	
	
	/// <summary>
	/// Waits for the end of the frame after the guardians have been sorted, then builds the weapon
	/// items and equips the party from PlayerPrefs. "Weapon 0" is for the lead and "Weapon 1" to
	/// "Weapon 3" for the companion slots. Any weapon that cannot be found falls back to "Purple
	/// Laser Rifle".
	/// </summary>
	private IEnumerator EquipTGsWithWeapons()
	{
		yield return new WaitForEndOfFrame();
		ItemManager.Instance.CreateWeapons();
		GameObject enemyContainer = GameObject.Find("Enemies");
		// The lead is found by its child name, either "Ninja_MP" or the name with Unity's
		// "(Clone)" suffix.
		Transform retro = enemyContainer.transform.Find("Ninja_MP");
		if(retro == null)
		{
			retro = enemyContainer.transform.Find("Ninja_MP(Clone)");
		}
		TimeGuardianEnemy retroTG = retro.GetComponent<TimeGuardianEnemy>();
		WeaponItem currWeapon = ItemManager.Instance.GetWeaponByPrefabName(PlayerPrefs.GetString("Weapon 0"));
		if(currWeapon == null)
		{
			currWeapon = ItemManager.Instance.GetWeaponByName("Purple Laser Rifle");
			Debug.Log("Couldn't find " + PlayerPrefs.GetString("Weapon 0") + " for Retro. Equipping Purple Laser");
		}
		Debug.Log("EQUIPPING RETRO WITH " + currWeapon.itemName);
		retroTG.SetWeaponByName(currWeapon.itemName, true);
		retroTG.SetWeaponDamage(currWeapon.damage);
		retroTG.SetWeaponRange(currWeapon.range);
		retroTG.SetWeaponFireRate(currWeapon.fireRate);
		retroTG.SetWeaponLevel(currWeapon.curLevel);
		
		// Companion slots 1 to 3 use the same PlayerPrefs keys that SwapTGsForActive reads. Empty
		// slots are skipped.
		for(int i = 1; i < 4; i++)
		{
			Debug.Log("Checking for Companion " + i);
			if(PlayerPrefs.HasKey("Companion " + i))
			{
				string searchName = ItemManager.Instance.GetCharacterByID(PlayerPrefs.GetString("Companion " + i)).prefabName;
				// This prefab name is changed to "BlackBeard" so it matches the scene object's
				// name when searching.
				if(searchName == "Blackbeard")
					searchName = "BlackBeard";
				Debug.Log("Searching for: " + searchName + " i: " + i);
				Transform tgPrefab = enemyContainer.transform.Find(searchName + "_MP");
				if(tgPrefab == null)
				{
					tgPrefab = enemyContainer.transform.Find(searchName + "_MP(Clone)");
				}
				TimeGuardianEnemy tgEnemy = tgPrefab.GetComponent<TimeGuardianEnemy>();
				WeaponItem wTGItem = ItemManager.Instance.GetWeaponByPrefabName(PlayerPrefs.GetString("Weapon " + i));
				if(wTGItem == null)
				{
					Debug.Log("Couldn't find weapon for " + searchName + ". Equipping purple laser rifle");
					wTGItem = ItemManager.Instance.GetWeaponByName("Purple Laser Rifle");
				}
				Debug.Log("EQUIPPING " + tgEnemy.name + " with " + wTGItem.itemName);
				tgEnemy.SetWeaponByName(wTGItem.itemName, true);
				tgEnemy.SetWeaponDamage(wTGItem.damage);
				tgEnemy.SetWeaponRange(wTGItem.range);
				tgEnemy.SetWeaponFireRate(wTGItem.fireRate);
				tgEnemy.SetWeaponLevel(wTGItem.curLevel);
			}
		}
		
	}
}
