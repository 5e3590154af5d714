/*
 * Drives the revive popup shown when a character goes down. Confirm spends 5000 dark matter to
 * restore the character and resume combat, or opens a "need more" panel when the balance is short.
 * Decline either ends a battle-mode run with a post-battle results panel, fails or kills the
 * level, or resumes play when DeathOnlyCheck returns non-null. Awake caches the combat manager,
 * and Start caches the panel that the cleanup paths read. Every path that completes destroys this
 * popup, first disabling the colliders under it.
 */
using UnityEngine;

public class ReviveManager : MonoBehaviour {
	
	/// <summary>
	/// Must carry Player and AstarAI components, because both revive paths read them.
	/// </summary>
	public GameObject objectToRevive;
	public UILabel costLabel;
	
	public NeedMoreManager needMorePanel;
	
	private CombatManager combatManager;
	private UIPanel thisPanel;
	private int timeGems;
	
	/// <summary>
	/// Dark-matter price of one revive, also passed to the need-more panel.
	/// </summary>
	private int cost = 5000;
	
	void Awake(){
		timeGems = ItemManager.Instance.GetDarkMatter();
		combatManager = GameObject.Find( "Combat Manager" ).GetComponent< CombatManager >();
	}
	/// <summary>
	/// Re-reads the balance and, if it covers the cost, performs the same revive as Confirm. When
	/// the balance is short it does nothing and opens no panel.
	/// </summary>
	public void CheckSale()
	{
		GameObject.Find("HUD").SendMessage("UpdateCurrency");
		timeGems = ItemManager.Instance.GetDarkMatter();
		if(timeGems >= cost){
			
			ItemManager.Instance.SpendDarkMatter(cost);
			UpdateCurrency();
			
			objectToRevive.GetComponent<Player>().ResetHealth();
			
			MissionController missionCon = GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>();
			// Only these four names re-enable the ability panel at the character's slotID; any
			// other name leaves it as it is.
			switch(objectToRevive.name)
			{
				case "Ninja":
					missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
					break;
				case "Ninja Companion 1":
					missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
					break;
				case "Ninja Companion 2":
					missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
					break;
				case "Ninja Companion 3":
					missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
					break;
			}
			
			// Clears the died flag and sets idle so the AI resumes from a neutral state.
			objectToRevive.GetComponent<AstarAI>().SetHasDied(false);
			objectToRevive.GetComponent<AstarAI>().SetIdle(true);
			
			combatManager.revivePanelShowing = false;
			
			if(combatManager.GetComponent<BattleModeManager>() != null)
			{
				combatManager.GetComponent<BattleModeManager>().m_bPaused = false;
			}
			combatManager.ToggleEnemies(true);
			Camera.main.GetComponent<CameraFollow>().ChangeTarget(objectToRevive);
			Camera.main.GetComponent<CameraFollow>().TogglePause(false);
			Camera.main.GetComponent<TerrainInput>().ToggleInput(true);

			
			//turn off colliders so the rest of the game is clickable
			
			UIWidget[] widgets = thisPanel.GetComponentsInChildren<UIWidget>();
			
			// Destroy only takes effect after the current frame, so the colliders are switched off
			// at once to stop the popup's buttons from catching clicks in the meantime.
			foreach(UIWidget widg in widgets)
			{
				if(widg.transform.parent.collider != null)
					widg.transform.parent.collider.enabled = false;
			}
			
			//get rid of sprites and texture references to this panel
			UISprite[] sprites = GetComponentsInChildren<UISprite>();
			// Clearing each atlas reference before destroying the sprite lets UnloadUnusedAssets
			// release the atlas texture.
			for(int i = 0; i < sprites.Length; i++)
			{
				sprites[i].atlas = null;
				Destroy (sprites[i]);
			}
		
			Destroy(gameObject);
			Resources.UnloadUnusedAssets();
			
		}
	}
	void RevivePurchased()
	{
	}
	
	void HandleClick(string name)
	{
		timeGems = ItemManager.Instance.GetDarkMatter();
		switch(name){
        case "Confirm":
            Debug.Log ("Pressed Confirm");
            // Confirm with no target does nothing and leaves the popup open.
            if (objectToRevive != null)
            {
                //Check time gem count
                if (timeGems >= cost)
                {
                    ItemManager.Instance.SpendDarkMatter(cost);
                    UpdateCurrency();

                    objectToRevive.GetComponent<Player>().ResetHealth();

                    MissionController missionCon = GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>();
                    switch (objectToRevive.name)
                    {
                        case "Ninja":
                            missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
                            break;
                        case "Ninja Companion 1":
                            missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
                            break;
                        case "Ninja Companion 2":
                            missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
                            break;
                        case "Ninja Companion 3":
                            missionCon.abilityHandlers[objectToRevive.GetComponent<Player>().slotID].GetComponent<UIPanel>().enabled = true;
                            break;
                    }

                    objectToRevive.GetComponent<AstarAI>().SetHasDied(false);
                    objectToRevive.GetComponent<AstarAI>().SetIdle(true);

                    combatManager.revivePanelShowing = false;

                    if (combatManager.GetComponent<BattleModeManager>() != null)
                    {
                        combatManager.GetComponent<BattleModeManager>().m_bPaused = false;
                    }
                    combatManager.ToggleEnemies(true);

                    Camera.main.GetComponent<CameraFollow>().ChangeTarget(objectToRevive);
                    Camera.main.GetComponent<CameraFollow>().TogglePause(false);
                    Camera.main.GetComponent<TerrainInput>().ToggleInput(true);

                    //turn off colliders so the rest of the game is clickable
                    UIWidget[] widgets = thisPanel.GetComponentsInChildren<UIWidget>();

                    foreach (UIWidget widg in widgets)
                    {
                        if (widg.transform.parent.collider != null)
                            widg.transform.parent.collider.enabled = false;
                    }

                    //get rid of sprites and texture references to this panel
                    UISprite[] sprites = GetComponentsInChildren<UISprite>();
                    for (int i = 0; i < sprites.Length; i++)
                    {
                        sprites[i].atlas = null;
                        Destroy(sprites[i]);
                    }

                    Destroy(gameObject);
                    Resources.UnloadUnusedAssets();
                }
                else
                {
                    //gem count isn't enough to revive
                    ShowNeedMore();
                }
            }
            break;

        case "Decline":
            Debug.Log ("Next player is: " + combatManager.getNextPlayer ());
            // A null result from DeathOnlyCheck ends the run. Any other result falls through to
            // the resume path below.
            if (combatManager.DeathOnlyCheck () == null)
            {
                // In battle mode, input, enemies and players are stopped, and a post-battle panel
                // is spawned. Every HUD child is hidden, and the wave, score and reward totals are
                // copied into the panel.
                if (GameObject.Find ("MissionController").GetComponent<MissionController> ().m_bBattleMode)
                {
                    Camera.main.GetComponent<TerrainInput> ().ToggleInput (false);
                    GameObject combatManObj = GameObject.Find ("Combat Manager");
                    combatManObj.GetComponent<CombatManager> ().ToggleEnemies (false);
                    combatManObj.GetComponent<CombatManager> ().m_bPaused = true;
                    combatManObj.GetComponent<CombatManager> ().TogglePlayers (false);
                    GameObject pbPanel = (GameObject)Instantiate ((GameObject)Resources.Load ("HUD/PostBattlePanel"));
                    GameObject myHUD = GameObject.FindGameObjectWithTag ("HUDCamera");
                    for (int i = 0; i < myHUD.transform.childCount; ++i)
                    {
                        myHUD.transform.GetChild (i).gameObject.SetActive (false);
                    }

                    //code to stop waves and saying how many waves were completed with final score
                    combatManObj.GetComponent<BattleModeManager> ().StopWaves ();

                    pbPanel.SetActive (true);
                    pbPanel.GetComponent<PostBattleManager> ().OpenPostBattlePanel ();
                    pbPanel.GetComponent<PostBattleManager> ().nScore = combatManObj.GetComponent<BattleModeManager> ().nScore;
                    pbPanel.GetComponent<PostBattleManager> ()._WavesCompleted.text = (combatManObj.GetComponent<BattleModeManager> ().nWaveNum + 1).ToString ();
                    pbPanel.GetComponent<PostBattleManager> ()._DarkMatterGained.text = (combatManObj.GetComponent<BattleModeManager> ().toRewardDarkMatter).ToString ();
                    pbPanel.GetComponent<PostBattleManager> ()._GoldGained.text = (combatManObj.GetComponent<BattleModeManager> ().toRewardGold).ToString ();
                    pbPanel.GetComponent<PostBattleManager> ()._EnemiesKilled.text = (combatManObj.GetComponent<BattleModeManager> ().totalKills).ToString ();
                    pbPanel.GetComponent<PostBattleManager> ()._Score.text = (combatManObj.GetComponent<BattleModeManager> ().nScore).ToString ();
                    pbPanel.GetComponent<PostBattleManager> ()._Deaths.text = (combatManObj.GetComponent<BattleModeManager> ().nDeaths).ToString ();

                    // Elapsed seconds are shown as minutes:seconds with two-digit seconds, so 125
                    // becomes "2:05".
                    int time = (int)GameManager.Instance.EndTimer ();
                    int minutes = time / 60;
                    int seconds = time % 60;
                    string secondsText = seconds.ToString ("00");
                    pbPanel.GetComponent<PostBattleManager> ()._TotalTime.text = minutes + ":" + secondsText;

                    // Each reward is credited and then zeroed on the battle manager, so a later
                    // read cannot credit it again.
                    ItemManager.Instance.AddGold (combatManObj.GetComponent<BattleModeManager> ().toRewardGold);

                    combatManObj.GetComponent<BattleModeManager> ().toRewardGold = 0;

                    ItemManager.Instance.AddDarkMatter (combatManObj.GetComponent<BattleModeManager> ().toRewardDarkMatter);
                    combatManObj.GetComponent<BattleModeManager> ().toRewardDarkMatter = 0;

                    // Parented under the HUD camera at a fixed local offset with unit scale, so it
                    // appears in HUD space.
                    pbPanel.transform.parent = GameObject.FindGameObjectWithTag ("HUDCamera").transform;
                    pbPanel.transform.localPosition = new Vector3 (-4.0f, -5.574f, -669.0f);
                    pbPanel.transform.localScale = Vector3.one;

                    //turn off colliders so the rest of the game is clickable

                    UIWidget[] widgets = thisPanel.GetComponentsInChildren<UIWidget> ();
                    combatManager.revivePanelShowing = false;

                    foreach (UIWidget widg in widgets)
                    {
                        if (widg.transform.parent.collider != null)
                            widg.transform.parent.collider.enabled = false;
                    }

                    // Returns here, so the shared resume code below never runs after a battle-mode
                    // end.
                    Destroy (gameObject);
                    return;
                }
                // Outside battle mode, "MP Level 1" asks the Evacuation object to trigger its
                // failure, and any other level is killed through the combat manager. In both cases
                // the abilities are then cleaned.
                if (Application.loadedLevelName == "MP Level 1")
                {
                    GameObject evacuation = GameObject.Find ("Evacuation");
                    if (evacuation != null)
                    {
                        evacuation.SendMessage ("ActivateMPFail");
                    }
                    Destroy (gameObject);
                }
                else
                {
                    GameObject.Find ("Combat Manager").GetComponent<CombatManager> ().KillThisLevel ();
                    //get rid of panel
                    Destroy (gameObject);
                }
                
                GameObject.FindGameObjectWithTag ("MissionController").GetComponent<MissionController> ().CleanAbilities ();
            }
            else
            {
                // Some character is still available, so a paused battle mode is resumed.
                if (combatManager.GetComponent<BattleModeManager> () != null)
                {
                    combatManager.GetComponent<BattleModeManager> ().m_bPaused = false;
                }
            }
            // This tail runs for both non-battle-mode outcomes, restoring enemies, the camera and
            // input before the popup is removed.
            combatManager.revivePanelShowing = false;
            combatManager.ToggleEnemies (true);
            Camera.main.GetComponent<CameraFollow> ().TogglePause (false);
            Camera.main.GetComponent<TerrainInput> ().ToggleInput (true);

            //turn off colliders so the rest of the game is clickable

            UIWidget[] woodgets = thisPanel.GetComponentsInChildren<UIWidget> ();

            foreach (UIWidget widg in woodgets)
            {
                if (widg.transform.parent.collider != null)
                    widg.transform.parent.collider.enabled = false;
            }
            
            //get rid of panel
            Destroy (gameObject);
            break;
        }
	}
	
	// Use this for initialization
	void Start () {
		// All three cleanup paths read thisPanel to find the widgets whose colliders they disable.
		thisPanel = gameObject.GetComponent<UIPanel>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void UpdateCurrency(){
		GameObject.Find("HUD").SendMessage("UpdateCurrency");
	}
	
	/// <summary>
	/// The need-more panel is created once, parented to this popup and then reused. The messages
	/// set the purchase target, the revive mode, the currency and the cost, and UpdateWindow comes
	/// last so it sees those values.
	/// </summary>
	void ShowNeedMore(){
		if(needMorePanel == null){
			GameObject needMore = Resources.Load("HUD/NeedMorePanel") as GameObject;
			GameObject needMoreInst = Instantiate(needMore, Vector3.zero, Quaternion.identity) as GameObject;
			needMorePanel = needMoreInst.GetComponent<NeedMoreManager>();
			needMorePanel.transform.parent = transform;
			needMorePanel.transform.localScale = Vector3.one;
			needMorePanel.BroadcastMessage("CheckParent", SendMessageOptions.DontRequireReceiver);
			needMorePanel.name = "NeedMorePanel";
		}
		Debug.Log ("Showing Need More");
		needMorePanel.gameObject.SetActive(true);
		needMorePanel.SendMessage("SetPurchasePanel", gameObject);
		needMorePanel.SendMessage("SetIsRevive", true);
		needMorePanel.SendMessage("SetCurrency", "Dark Matter");
		needMorePanel.SendMessage("SetItemsCost", cost);
		needMorePanel.SendMessage("UpdateWindow");
	}
	
}
