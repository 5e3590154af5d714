/*
 * Runs the multiplayer scene's lifecycle against the ServerController found in the scene: Start
 * checks whether loading failed, then either shows the no-connection warning or starts periodic
 * connection checks, builds the editor HUD, moves the tutorial on, and spawns or seeds the base.
 * While the scene runs, pausing saves the editor state, and resuming after 30 seconds or more
 * reloads to the mission screen. OnDestroy saves the base or reports the raid. The flags
 * isQuitting, hasLoadedDB and isReloading decide which of these saves run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MPManager : MonoBehaviour {
	
	/// <summary>
	/// Each member has an explicit value, so reordering the members does not change any weapon's
	/// integer.
	/// </summary>
	public enum Weapons{
		PurpleLaser = 0,
		BlueLaser = 1,
		RedLaser = 2,
		OrangeLaser = 3,
		Shotgun = 4,
		PlasmaCannon = 5,
		GatlingLaser = 6,
		Shurikenator = 7,
		ThorsHammer = 8,
		DragonFire = 9,
		SilentButDeadly = 10
	}
	
	//Server Controller
	private ServerController m_Database;
	/// <summary>
	/// Set to true only in Start, on the path where loading did not fail. OnDestroy saves only
	/// while this is true.
	/// </summary>
	public bool hasLoadedDB = false;
	public List<BRIRODEX.LevelActorDatabase> m_Actors = new List<BRIRODEX.LevelActorDatabase>();
	public List<BRIRODEX.LevelObjDatabase> m_LevelObjects = new List<BRIRODEX.LevelObjDatabase>();
	public string RaidName = string.Empty;
	
	//Check if In Editor
	public bool isEditor = false;
	
	/// <summary>
	/// Set when loading fails or the connection check fails, and never reset here. Once it is true,
	/// OnDestroy and OnApplicationPause skip all saving and reloading.
	/// </summary>
	private bool isQuitting = false;
	/// <summary>
	/// While true, resuming neither reloads nor saves, whatever time has passed.
	/// </summary>
	private bool showingAd = false;
	
	//Editor UI Object
	public GameObject EditorUI = null;

	//Time since last played
	private System.DateTime _lastTimePlayed = DateTime.UtcNow;

	/// <summary>
	/// Set when a resume starts the reload to the mission screen. It then blocks the editor saves
	/// in later pause and resume events while the scene change is under way.
	/// </summary>
	private bool isReloading = false;

	//What to do when game closes and saving needs to occur
	void OnDestroy(){
		//UI
		Destroy(EditorUI);
		//Memory
		Resources.UnloadUnusedAssets();
		//Check if we want to save
		if(!isQuitting && hasLoadedDB){
			// Outside the editor this scene is a raid, so the raid is reported as finished instead
			// of the buildings being saved.
			GameObject temp = GameObject.Find ("ServerController");
			//If we're not in the editor it means we're raiding so save the raided time and so forth
			if(!isEditor){
				if(temp != null){
					temp.GetComponent<ServerController>().isRaiding = false;
					temp.GetComponent<ServerController>().ReportRaiderAttacked(false);
				}
			}else if(isEditor) {
				if(temp != null) {
					// The isRaiding flag picks the argument: false, false and offline status when
					// not raiding, or true, false and online status when raiding.
					if(!(temp.GetComponent<ServerController>().isRaiding)) {
						temp.GetComponent<ServerController>().SaveBuildingsAndWait(false, false);
						temp.GetComponent<ServerController>().SaveOnlineStatus(false);
					}else {
						temp.GetComponent<ServerController>().SaveBuildingsAndWait(true, false);
						temp.GetComponent<ServerController>().SaveOnlineStatus(true);
					}
				}
			}
		}
	}

	//When app is of focus
	IEnumerator OnApplicationPause(bool bState)
	{ 
		if(!isQuitting) {
			// This is the Application Paused/Minimized section of code
			if(bState) {
				GameObject temp = GameObject.Find ("ServerController");
				if(isEditor && !isReloading) {
					//Save player info, buildings, and online status
					temp.GetComponent<ServerController>().SavePlayerInfo();
					temp.GetComponent<ServerController>().SaveBuildingsAndWait(false, false);
					temp.GetComponent<ServerController>().SaveOnlineStatus(false);
				}

				// The pause time is recorded on every pause, whether or not a save ran, so the
				// away time on resume is always measured from the latest pause.
				_lastTimePlayed = DateTime.UtcNow;
			}else {
				// For example, a pause of 45 s gives TotalSeconds 45, which is 30 or more, so the
				// level reloads. A pause of 20 s only saves. The logged Minutes and Seconds are
				// the components of the span, not its totals.
				System.TimeSpan timePassed = (System.DateTime.UtcNow) - _lastTimePlayed;

				Debug.Log ("Was away for: " + timePassed + " Total minutes is: " + timePassed.Minutes + " total seconds is: " + timePassed.Seconds);
				if(!showingAd) {
					if(timePassed.TotalSeconds >= 30) {
						GameObject temp = GameObject.Find ("ServerController");
						temp.GetComponent<ServerController>().isMatchMaking = false;
						
						//Delete the tutorial to ensure the player doesn't have the tutorial running while trying to play
						GameObject tutorial = GameObject.Find ("MPTutorialManager");
						// An unfinished tutorial is reset and its object destroyed, so it starts
						// fresh after the reload rather than resuming mid-step.
						if(tutorial != null && PlayerPrefs.GetInt ("MPtutorialComplete") == 0) {
							MPTutorialManager.hasStarted = false;
							PlayerPrefs.SetInt ("MPtutorialhasStarted", 0);
							PlayerPrefs.SetInt ("MPFirstStart", 0);
							PlayerPrefs.Save ();
							Destroy (tutorial);
						}
						
						//Once the app has been inactive for an alloted time, reset the level
						//Save player data
						isReloading = true;
						// Time.timeScale is global and carries over into the next scene, so it is
						// restored to 1 before loading.
						Time.timeScale = 1;
						if(!isEditor) {
							temp.GetComponent<ServerController>().isRaiding = false;
							temp.GetComponent<ServerController>().ReportRaiderAttacked(false);
							temp.GetComponent<ServerController>().SaveOnlineStatus(false);
						}
						LoadManager.Instance.LoadScene("MissionScreen", true);
					}else {
						GameObject temp = GameObject.Find ("ServerController");
						if(isEditor && !isReloading) {
							Debug.Log ("Saving");
							//Save player info, buildings, and online status
							temp.GetComponent<ServerController>().SavePlayerInfo();
							temp.GetComponent<ServerController>().SaveBuildingsAndWait(true, false);
							temp.GetComponent<ServerController>().SaveOnlineStatus(true);
						}
					}
				}
			}
		}
		yield return new WaitForSeconds(1.0f);
	}
	
	//Wait for the beinRaided tag
	private IEnumerator WaitAndCheckRaided() {
		// The isBeingAttacked flag is read 2 seconds after Start. It is cleared after the notice
		// is shown, so each attack report produces one notice.
		yield return new WaitForSeconds(2);
		
		//Grab references
		GameObject temp = GameObject.Find("ServerController");
		m_Database = temp.GetComponent<ServerController>();
		Debug.Log (m_Database.isBeingAttacked + " is BEING ATTACKED!");
		//Notify the player if attacked
		if(m_Database.isBeingAttacked) {
			
			//Boat and fire effect
			GameObject camera = GameObject.FindGameObjectWithTag("HUDCamera");
			// The notice is parented under the HUD camera, reset to unit scale, and every UIAnchor
			// is pointed at that camera, the same setup Start uses for the editor UI.
			GameObject temp2 = Instantiate(Resources.Load("HUD/BeingRaided"))as GameObject;
			temp2.transform.parent = camera.transform;
			temp2.transform.localScale = new Vector3(1,1,1);
			UIAnchor[] anchors = temp2.GetComponentsInChildren<UIAnchor>();
			for(int i = 0; i < anchors.Length; i++){
				anchors[i].uiCamera = camera.GetComponent<Camera>();
			}
			m_Database.isBeingAttacked = false;
		}
	}

	//Wait before showing the attack tutorial
	private IEnumerator WaitAndDisplayTutorial() {
		// The tutorial advances only if its current step is LoadRaid after 10 seconds. Then every
		// tower and enemy is set to 45 health.
		yield return new WaitForSeconds(10);
		
		//Display the tutorial for attacking
		GameObject tutorial = GameObject.Find ("MPTutorialManager");
		if(tutorial != null && PlayerPrefs.GetInt ("MPtutorialComplete") == 0 && tutorial.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.LoadRaid) {
			tutorial.GetComponent<MPTutorialManager>().NextPage ();
			//Set the HP of the buildings to facilitate the "battle detection" system
			GameObject buildings = GameObject.Find ("Buildings");
			TowerObject[] towers = buildings.GetComponentsInChildren<TowerObject>();
			for(int i = 0; i < towers.Length; i++) {
				towers[i].SetHealthMP(45f);
			}
			//Set the HP of the enemies to facilitate the "battle detection" system
			GameObject actors = GameObject.Find ("Enemies");
			TimeGuardianEnemy[] enemies = actors.GetComponentsInChildren<TimeGuardianEnemy>();
			for(int i = 0; i < enemies.Length; i++) {
				enemies[i].SetPortalEnemyHealth(45f);
			}
		}
	}

	/// <summary>
	/// Each cycle waits 1 s, checks, then waits 19 s. The first check comes 1 s after Start and
	/// later checks come every 20 s. The loop keeps running after a failure.
	/// </summary>
	private IEnumerator WaitAndCheckInternet() {
		while(true) {
			yield return new WaitForSeconds(1);
			if(!ServerController.CheckInternet()){
				isQuitting = true;
				
				//Delete the tutorial
				GameObject tutorial = GameObject.Find ("MPTutorialManager");
				if(tutorial != null && PlayerPrefs.GetInt ("MPtutorialComplete") == 0) {
					MPTutorialManager.hasStarted = false;
					PlayerPrefs.SetInt ("MPtutorialhasStarted", 0);
					PlayerPrefs.SetInt ("MPFirstStart", 0);
					PlayerPrefs.Save ();
					Destroy (tutorial);
				}
				
				GameObject.Find ("NoInternet").GetComponent<NoInternetManager>().DisplayNoConnectionWarning();
			}
			yield return new WaitForSeconds(19);
		}
	}

	private void AdClosed(string szResult) {
		//Do nothing
	}

	/// <summary>
	/// The interstitial ad appears 5 seconds after Start.
	/// </summary>
	private IEnumerator WaitAndShowAd(){
		yield return new WaitForSeconds (5f);
		ChartboostAndroid.showInterstitial(CBLocation.Startup);
	}

	/// <summary>
	/// The short delay lets the scene finish its setup before the warning object is looked up by
	/// name.
	/// </summary>
	private IEnumerator WaitAndDisplayNoInternet() {
		yield return new WaitForSeconds(0.3f);
		GameObject.Find ("NoInternet").GetComponent<NoInternetManager>().DisplayNoConnectionWarning();
	}
	
	// Use this for initialization
	void Start () {
		//Check initial Connection
		GameObject temp = GameObject.Find ("ServerController");
		ServerController database = temp.GetComponent<ServerController>();
		// The failure flag is cleared so the next Start does not see it again. The editor UI is
		// still built so the HUD shows behind the warning.
		if(database.hasFailedLoading){
			database.hasFailedLoading = false;
			isQuitting = true;
			//Delete the tutorial
			GameObject tutorial = GameObject.Find ("MPTutorialManager");
			if(tutorial != null && PlayerPrefs.GetInt ("MPtutorialComplete") == 0) {
				MPTutorialManager.hasStarted = false;
				PlayerPrefs.SetInt ("MPtutorialhasStarted", 0);
				PlayerPrefs.SetInt ("MPFirstStart", 0);
				PlayerPrefs.Save ();
				Destroy (tutorial);
			}
			if(isEditor) {
				EditorUI = Instantiate(Resources.Load ("UI/MPEditorUI")) as GameObject;
				GameObject camera = GameObject.FindGameObjectWithTag("HUDCamera");
				EditorUI.transform.parent = camera.transform;
				EditorUI.transform.localScale = new Vector3(1,1,1);
				UIAnchor[] anchors = EditorUI.GetComponentsInChildren<UIAnchor>();
				for(int i = 0; i < anchors.Length; i++){
					anchors[i].uiCamera = camera.GetComponent<Camera>();
				}
				
				//Update HUD
				EditorUI.BroadcastMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
			}
			
			StartCoroutine (WaitAndDisplayNoInternet());
			// Returning here leaves hasLoadedDB false, so OnDestroy skips every save for this
			// scene.
			return;
		}else{
			StartCoroutine(WaitAndCheckInternet());
			hasLoadedDB = true;
		}
		
		if(isEditor) {
			// The showAd flag is cleared whether or not the ad was shown, so the ad is considered
			// once per time the server sets the flag. It needs a finished tutorial and no
			// purchased ad removal.
			if(database.showAd){
				int isTutorialComplete = PlayerPrefs.GetInt ("MPtutorialComplete");
				if(isTutorialComplete == 1 && PlayerPrefs.GetInt ("BoughtNoAds") == 0){
					StartCoroutine (WaitAndShowAd ());
				}
				database.showAd = false;
			}
			EditorUI = Instantiate(Resources.Load ("UI/MPEditorUI")) as GameObject;
			GameObject camera = GameObject.FindGameObjectWithTag("HUDCamera");
			EditorUI.transform.parent = camera.transform;
			EditorUI.transform.localScale = new Vector3(1,1,1);
			UIAnchor[] anchors = EditorUI.GetComponentsInChildren<UIAnchor>();
			for(int i = 0; i < anchors.Length; i++){
				anchors[i].uiCamera = camera.GetComponent<Camera>();
			}
			
			//Update HUD
			EditorUI.BroadcastMessage("UpdateCurrency", SendMessageOptions.DontRequireReceiver);
			temp = GameObject.Find ("MPTutorialManager");
			// GetCurrentStep is checked for null before its m_Action is read, and only a
			// LoadEditMode step is advanced.
			if(temp != null && PlayerPrefs.GetInt ("MPtutorialComplete") == 0 && temp.GetComponent<MPTutorialManager>().GetCurrentStep() != null  && temp.GetComponent<MPTutorialManager>().GetCurrentStep().m_Action == MPTutorialStep.TutorialAction.LoadEditMode) {
				temp.GetComponent<MPTutorialManager>().NextPage ();
			}
			
			StartCoroutine(WaitAndCheckRaided());
		} else {
			//Display the tutorial for attacking after X seconds
			StartCoroutine (WaitAndDisplayTutorial ());
		}

		// This check runs even after the internet coroutine has started. It shows the warning at
		// once and resets an unfinished tutorial.
		if(!ServerController.CheckInternet()){
			isQuitting = true;
			GameObject.Find ("NoInternet").GetComponent<NoInternetManager>().DisplayNoConnectionWarning();
			//Delete the tutorial
			GameObject tutorial = GameObject.Find ("MPTutorialManager");
			if(tutorial != null && PlayerPrefs.GetInt ("MPtutorialComplete") == 0) {
				MPTutorialManager.hasStarted = false;
				PlayerPrefs.SetInt ("MPFirstStart", 0);
				PlayerPrefs.SetInt ("MPtutorialhasStarted", 0);
				PlayerPrefs.Save ();
				Destroy (tutorial);
			}
		}
		//Load in important cities and stuffs
		temp = GameObject.Find ("ServerController");
		if(isEditor) {
			int isTutorialComplete = PlayerPrefs.GetInt ("MPtutorialComplete");
			int isFirstStart = PlayerPrefs.GetInt ("MPFirstStart");
			// Because && binds tighter than ||, this reads as isFirstStart == 0 || (!hasStarted &&
			// isTutorialComplete == 0). The inner check then seeds only while the tutorial is
			// unfinished.
			if(isFirstStart == 0 || !MPTutorialManager.hasStarted && isTutorialComplete == 0) {
				if(isTutorialComplete == 0){
					Debug.Log ("Currently enabling shield again");
					// MPFirstStart is set to 1 before saving, so this seeding block runs once
					// until the tutorial reset clears the flag again.
					PlayerPrefs.SetInt ("MPFirstStart", 1);
					PlayerPrefs.Save ();
					temp.GetComponent<ServerController>().isShielded = true;
					// A new or restarted tutorial player gets a shield lasting 3 days from now in
					// UTC, saved along with buildings, actors, player info and online status.
					temp.GetComponent<ServerController>().shieldEndTime = DateTime.UtcNow.AddDays(3);
					temp.GetComponent<ServerController>().SaveBuildingsAndActors(false, true, true);
					temp.GetComponent<ServerController>().SavePlayerInfo();
					temp.GetComponent<ServerController>().SaveOnlineStatus(true);
				}
			}else{
				// A returning editor player sees the times they were attacked, then their saved
				// buildings and player info are loaded from the server.
				temp.GetComponent<ServerController>().DisplayAttackedTimes();
				temp.GetComponent<ServerController>().SpawnBuildingsAndActors();
				temp.GetComponent<ServerController>().RetrievePlayerInfo();
				temp.GetComponent<ServerController>().SaveOnlineStatus(true);
			}
		}else{
			// A raid always spawns the defender's buildings and player info, with no tutorial or
			// shield logic.
			temp.GetComponent<ServerController>().SpawnBuildingsAndActors();
			Debug.Log ("RETRIEVED");
			temp.GetComponent<ServerController>().RetrievePlayerInfo();
			temp.GetComponent<ServerController>().SaveOnlineStatus(true);
		}
	}
}
