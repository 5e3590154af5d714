/*
 * Runs the combat side of a mission for a squad of player characters. Start collects the tagged
 * player and up to three named companions into playerArray, scales level enemies by a stored
 * difficulty, and builds two pools of 50 pickups each. Every frame, Update drops dead targets from
 * targetArray, clears that list when its short timer runs out, gathers attacking enemies into
 * attackerList and points them at players. AddTarget handles a chosen target: it spreads shots
 * across living players, or hands them to currentTank while useVehicleControls is set, and pulses
 * a cursor through coroutines. The vehicle methods hide the squad in a vehicle and dim the HUD,
 * and the exit methods undo this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CombatManager : MonoBehaviour 
{
    /// <summary>
    /// Targets the player has picked, oldest first. AssignTargets gives targetArray[i] to living
    /// player i, so order matters. AddTarget clears the list when it already holds more than 4
    /// entries and then adds, so it never holds more than 5. Update empties it when the selection
    /// timer runs out.
    /// </summary>
    public List<GameObject> targetArray = new List<GameObject>();
    /// <summary>
    /// Index 0 is the object tagged "Player" and later indices are companions in the order Start
    /// found them. SpawnAntiMatter, SpawnGold, GetOutVehicle and VehicleAtEnd switch on the index,
    /// so an entry's position decides its pickup slot and its exit offset. Entries can become null
    /// when their objects are destroyed.
    /// </summary>
    private List<GameObject> playerArray = new List<GameObject>(); // For use with multiple characters in the parts
    /// <summary>
    /// Set to 100 in Start. Outside the aim-assist case, AddTarget only engages targets closer than
    /// this to the active player.
    /// </summary>
    private float combatRange;
    /// <summary>
    /// How long a selection lasts, in seconds: Update clears targetArray once timer reaches this
    /// value (2.75, set in Start).
    /// </summary>
    private float waitForMoreTimer;
    /// <summary>
    /// AddTarget sets this flag but does not reset timer. A second selection inside a running
    /// window therefore does not extend it, and the list is cleared 2.75 s after the window began.
    /// </summary>
    private bool startTimer;
    /// <summary>
    /// Update adds Time.deltaTime to this while startTimer is set and puts it back to 0 when the
    /// window expires.
    /// </summary>
    private float timer;

    /// <summary>
    /// Prefab loaded from Resources in Start. It serves only as the template for the antimatter
    /// pool.
    /// </summary>
    private GameObject m_AntiMatter;
    /// <summary>
    /// Prefab loaded from Resources in Start. It serves only as the template for the gold coin
    /// pool.
    /// </summary>
    private GameObject m_GoldCoin;

    /// <summary>
    /// Fixed pool of 50 antimatter pickups. An entry is free while its Antimatter.isUsed is false:
    /// SpawnAntiMatter sets the flag to claim an entry and ReportPickup clears it to return the
    /// entry.
    /// </summary>
    private List<GameObject> m_AntiMatterList;
    /// <summary>
    /// Fixed pool of 50 gold coins, managed the same way through GoldCoin.isUsed.
    /// </summary>
    private List<GameObject> m_GoldCoinList;   

    /// <summary>
    /// Attack cursor, looked up by the "AttackCursor" tag the first time it is needed. The cursor
    /// coroutines scale and move it, then park it at (999,999,999).
    /// </summary>
    private GameObject _plane;

    /// <summary>
    /// Start replaces any inspector contents with a new list before SetupEnemies fills it. AddEnemy
    /// and RemoveEnemy keep it current after that.
    /// </summary>
    public List<GameObject> lvlEnemyContainer; //fill this up with enemy objects in the level on Start()
    /// <summary>
    /// DetermineEnemyAttackers adds to this list every frame and AddEnemyAttacker adds without
    /// duplicates. Entries only leave through RemoveEnemy; an enemy that stops attacking stays in
    /// the list.
    /// </summary>
    public List<GameObject> attackerList; //this should be filled up by DetermineEnemyAttackers as needed

    /// <summary>
    /// RemovePlayer sets this flag. Nothing in this class clears it.
    /// </summary>
    private bool hasDied;

    //seperation vars
    Vector3 enemySeperation;

    //VEHICLE VARS
    private bool useVehicleControls;
    //MAGNET
    private bool hasMagnet;
    /// <summary>
    /// Update sets this back to 0 whenever a controllable player exists or the revive panel is
    /// showing.
    /// </summary>
    private float loadTimer;
    /// <summary>
    /// Vehicle the squad is riding in. Only GetInVehicle assigns it, and the vehicle targeting
    /// methods shoot through it.
    /// </summary>
    private GameObject currentTank;

    /// <summary>
    /// Found by the "HUDCamera" tag in Start. The vehicle methods fade the "AbilityPanel" and
    /// "SideArmPanel" children under it.
    /// </summary>
    private GameObject hudCam;
    /// <summary>
    /// Set by DisplayEndMission so the HUD is hidden and the popout notified only the first time.
    /// </summary>
    private bool missionEnded;
    public bool missionSuccess;

    ///Flag for determining game is active or paused
    public bool m_bPaused;

    ///Number of pickups the user picks up
    private int m_nPickUpCount;

    /// <summary>
    /// Set from outside this class. While true, Update resets loadTimer even when no controllable
    /// player exists.
    /// </summary>
    public bool revivePanelShowing;

    ////DOUBLE REWARDS
    private bool doubleRewards;

    ///Variable pointing to an object in the level which acts as the level boss
    public GameObject lvlBoss;

    ///AUDIO
    public AudioSource m_SpeedBoost;

    ///Multiplayer flag
    [SerializeField]
    public bool UseMultiplayerBehavior;

    /// Speed boost object
    private GameObject speedBoost;

    /// <summary>
    /// Assumes Start has run, because the pool lists are only created there. Each pooled pickup is
    /// activated and then destroyed. Level enemies and attackers are only dropped from the lists,
    /// not destroyed.
    /// </summary>
    void OnDestroy()
    {   
        playerArray.Clear();
        playerArray.TrimExcess();
        targetArray.Clear();
        targetArray.TrimExcess();

        // Pool entries destroyed elsewhere compare equal to null in Unity, so they are skipped.
        for(int x = 0; x < m_AntiMatterList.Count; x++)
        {
            if (m_AntiMatterList[x] != null)
            {
                m_AntiMatterList[x].SetActive(true);
                Destroy(m_AntiMatterList[x]);
            }
        }

        m_AntiMatterList.Clear();
        m_AntiMatterList.TrimExcess();

        for (int x = 0; x < m_GoldCoinList.Count; x++)
        {
            if (m_GoldCoinList[x] != null)
            {
                m_GoldCoinList[x].SetActive(true);
                Destroy(m_GoldCoinList[x]);
            }
        }

        m_GoldCoinList.Clear();
        m_GoldCoinList.TrimExcess();

        // Clearing these lists removes only the references; the enemy objects themselves are left
        // alone.
        lvlEnemyContainer.Clear();
        lvlEnemyContainer.TrimExcess();

        attackerList.Clear();
        attackerList.TrimExcess();
    }

    // Use this for initialization
    void Start() 
    {
        // The speed-boost sound gets its own instantiated object, and its AudioSource is exposed
        // through m_SpeedBoost.
        speedBoost = (GameObject)Instantiate( (GameObject)Resources.Load("Abilities/SpeedBoostAudio") );
        m_SpeedBoost = speedBoost.GetComponent<AudioSource>();
        
        // The tagged player always goes in at index 0, even when the find returns null. Every
        // method that reads playerArray[0] depends on this.
        playerArray.Add(GameObject.FindGameObjectWithTag("Player"));
        // Companions are looked up by fixed names in order 1, 2, 3. A missing one is skipped, so
        // later companions move down: if only 1 and 3 exist, companion 3 sits at index 2.
        GameObject temp = GameObject.Find("Ninja Companion 1");
        
        if(temp != null)
        {
            playerArray.Add(temp);
        }
        
        temp = GameObject.Find("Ninja Companion 2");
        
        if(temp != null)
        {
            playerArray.Add(temp);
        }
        
        temp = GameObject.Find("Ninja Companion 3");
        
        if(temp != null)
        {
            playerArray.Add(temp);
        }

        // These lists must exist before SetupEnemies, because SetupEnemies appends to
        // lvlEnemyContainer.
        lvlEnemyContainer = new List<GameObject>();
        attackerList = new List<GameObject>();

        //Adjust Enemy difficulty prefs based on if easy or Hard mode; do it here cause it only happens once and is straight forward
        SetupEnemies();

        m_AntiMatter = (GameObject)Resources.Load("Pickups/Pickup_Antimatter");
        m_GoldCoin = (GameObject)Resources.Load("Pickups/Pickup_GoldCoin");
		
		// The ID counter is shared by both pools. Antimatter gets IDs 0–49 and gold coins 50–99,
		// so every pooled object has a distinct m_InstanceID and name.
		int nInstanceID = 0;

        m_AntiMatterList = new List<GameObject>(); 
        m_GoldCoinList = new List<GameObject>();

        // Each pickup is created far away at (1000,1000,1000) and deactivated until a spawn call
        // claims it. The pool stays at 50; nothing here adds more entries.
        for(int x = 0;x < 50;x++)
        {
            // Create our antimatter object list
            GameObject antimatterPickup = (GameObject)Instantiate(m_AntiMatter, new Vector3(1000, 1000, 1000), Quaternion.identity);
			
            // Set our instance so we know index this pickup occupies
			antimatterPickup.GetComponent<Antimatter>().m_InstanceID = nInstanceID;
			antimatterPickup.name = "AntimatterPickup" + nInstanceID;
			nInstanceID++;
			
            antimatterPickup.SetActive(false);
            m_AntiMatterList.Add(antimatterPickup);
        }

        // Same setup as the antimatter loop, continuing the shared ID count from 50.
        for (int x = 0; x < 50; x++)
        {
            // Create our gold coin object list
            GameObject goldCoinPickup = (GameObject)Instantiate(m_GoldCoin, new Vector3(1000, 1000, 1000), Quaternion.identity);

            // Set our instance so we know index this pickup occupies
			goldCoinPickup.GetComponent<GoldCoin>().m_InstanceID = nInstanceID;
			goldCoinPickup.name = "GoldCoinPickup" + nInstanceID;
			nInstanceID++;
			
            goldCoinPickup.SetActive(false);
            m_GoldCoinList.Add(goldCoinPickup);
        }

        // Used by AddTarget as the upper distance limit for engaging a target.
        combatRange = 100; 
              
        waitForMoreTimer = 2.75f;   
        
        // SetMagnet also records hasMagnet. FindObjectsOfType skips inactive objects, so the
        // inactive pooled pickups are not changed here. They get the magnet when SpawnAntiMatter
        // or SpawnGold activates them.
        SetMagnet();
        

        hudCam = GameObject.FindGameObjectWithTag("HUDCamera");

        //Analytics call
        GA.API.Design.NewEvent("Mission Info: Mission Start");
        // Analytics events that mark the start of the mission.
        FlurryBinding.logEvent("Mission Info: Mission Start", false);

        // The game-wide timer is started only after all setup above has finished.
        GameManager.Instance.StartTimer();
    }

    /// <summary>
    /// Returns a list of active Playable Ninjas
    /// </summary>
    public List<GameObject> GetPlayerArray()
    {
        // Builds a new list on each call, holding players that are non-null, not dead and not
        // frozen according to their AstarAI. Callers can change it without touching playerArray.
        // It is empty when nobody qualifies.
        List<GameObject> ninjaArray = new List<GameObject>();
        for(int x = 0;x < playerArray.Count;x++)
        {
            if(playerArray[x] != null && !playerArray[x].GetComponent<AstarAI>().GetDeathStatus() && !playerArray[x].GetComponent<AstarAI>().GetFrozen())
            {
                ninjaArray.Add(playerArray[x]);
            }
        }
        return ninjaArray;
    }

    /// <summary>
    /// Returns a reference to all Playable Ninjas
    /// </summary>
    public List<GameObject> GetOriginalPlayerArray()
    {
        // Returns the live list itself, not a copy. Changes made by the caller affect this
        // manager, and the list may hold null, dead or frozen entries.
        return playerArray;
    }

    /// <summary>
    /// Checks if all Playable Ninjas are alive
    /// </summary>
    public bool AllPlayersLive()
    {
        // Null entries are skipped, so destroyed characters do not count as dead here. An empty
        // list returns true.
        foreach (GameObject p in playerArray)
        {
            if (p != null && p.GetComponent<AstarAI>().GetDeathStatus())
            { 
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns a reference to the primary Playable Ninja
    /// </summary>
    public GameObject getPlayer()
    {
        // Needs a non-empty playerArray. It can still return null if the tagged player was missing
        // or has been destroyed.
        return playerArray[0];
    }

    /// <summary>
    /// Returns the active Playable Ninja, or any living one if none is active
    /// </summary>
    public GameObject getBestUnavailableCharacter()
    {
        // Prefers the first controllable player. When none exists, it falls back to the first
        // living one even if frozen, and returns null when every player is dead or null.
        if (getNextPlayer() == null)
        {
            foreach (GameObject ninjaGO in playerArray)
            {
                if (ninjaGO != null && !ninjaGO.GetComponent<AstarAI>().GetDeathStatus())
                    return ninjaGO;
            }
        }

        return getNextPlayer();
    }

    /// <summary>
    /// Only GetInVehicle assigns currentTank; the exit methods leave it pointing at the last
    /// vehicle used.
    /// </summary>
    public GameObject getCurrentTank()
    {
        return currentTank;
    }

    /// <summary>
    /// Returns the second controllable player in array order. For example, with [player dead,
    /// companion 1 ok, companion 2 ok], getNextPlayer gives companion 1 and this returns companion
    /// 2. Returns null when fewer than two qualify.
    /// </summary>
    public GameObject getNextNextPlayer()
    {
        if (getNextPlayer() != null)
        {
            GameObject nextGO = getNextPlayer();

            foreach (GameObject ninjaGO in playerArray)
            {
                if (ninjaGO != null && ninjaGO != nextGO && !ninjaGO.GetComponent<AstarAI>().GetDeathStatus() && !ninjaGO.GetComponent<AstarAI>().GetFrozen())
                {
                    return ninjaGO;
                }
            }
            return null;
        }
        return null;
    }

    /// <summary>
    /// Returns a reference to the active Playable Ninja
    /// </summary>
    public GameObject getNextPlayer()
    {
        // Defines the "active" player used by Update, AddTarget and the vehicle code: the first
        // entry that is non-null, not dead and not frozen. Returns null when none qualifies.
        foreach (GameObject ninjaGO in playerArray)
        {
            if (ninjaGO != null && !ninjaGO.GetComponent<AstarAI>().GetDeathStatus() && !ninjaGO.GetComponent<AstarAI>().GetFrozen())
            {
                return ninjaGO;
            }
        }
        return null;
    }

    /// <summary>
    /// Same as getNextPlayer but ignores the frozen state. Spawned pickups use it as their player
    /// reference, so they still get one when the only living player is frozen.
    /// </summary>
    public GameObject DeathOnlyCheck()
    {
        foreach(GameObject ninjaGO in playerArray)
        {
            if(ninjaGO != null && !ninjaGO.GetComponent<AstarAI>().GetDeathStatus())
            {
                return ninjaGO;
            }
        }
        return null;
    }

    /// <summary>
    /// Counts and returns the number of living Playable Ninjas
    /// </summary>
    public int getPlayerCount()
    {
        // Counts living players, frozen ones included. Null entries are not counted.
        int nPlayerCount = 0;

        foreach (GameObject ninjaGO in playerArray)
        {
            if (ninjaGO != null && !ninjaGO.GetComponent<AstarAI>().GetDeathStatus())
            { 
                nPlayerCount++;
            }
        }
        return nPlayerCount;
    }

    /// <summary>
    /// Checks if all Playable Ninjas are alive
    /// </summary>
    public bool getAllPlayersAlive()
    {
        // Same rule as AllPlayersLive: null entries are ignored and an empty list gives true.
        foreach (GameObject ninjaGO in playerArray)
        {
            if (ninjaGO != null && ninjaGO.GetComponent<AstarAI>().GetDeathStatus())
            { 
                return false;
            }
        }
        return true;
    }
    
    /// <summary>
    /// Attracts nearby pickups to the character
    /// </summary>
    public void SetMagnet()
    {
        // This sets the field read by SpawnAntiMatter and SpawnGold.
        hasMagnet = false;
        
        // The magnet is read from whether the "Magnet" key exists in PlayerPrefs; its stored value
        // is never checked.
        if(PlayerPrefs.HasKey("Magnet"))
        {
            hasMagnet = true;
        }
        
        if(hasMagnet)
        {
            // Applies the magnet only to pickups that are active in the scene at this moment.
            Antimatter[] antimatter = FindObjectsOfType(typeof(Antimatter)) as Antimatter[];
            foreach(Antimatter a in antimatter)
            {
                a.SetMagnet();
            }
            
            GoldCoin[] gold = FindObjectsOfType(typeof(GoldCoin)) as GoldCoin[];
            foreach(GoldCoin g in gold)
            {
                g.SetMagnet();
            }
        }
    }

    //REWARDS
    public void EnableDoubleRewards()
    {
        // No method here turns this off. Only pickups spawned after this call get double value;
        // ones already spawned keep theirs.
        doubleRewards = true;
    }
    
    //POWERUPS
    public void AddArmor()
    {
        // Passes a damage modifier of 0.5 to every entry that has a Player component, dead or
        // frozen ones included.
        foreach(GameObject p in playerArray)
        {
            if (p.GetComponent<Player>() != null)
            {
                p.GetComponent<Player>().SetDamageModifier(.5f);
            }
        }
    }

    /// <summary>
    /// Sets weapon accuracy to 1 on every entry that has a Player component.
    /// </summary>
    public void MakeWeaponsAccurate()
    {
        foreach (GameObject p in playerArray)
        {
            if (p.GetComponent<Player>() != null)
            {
                p.GetComponent<Player>().weapon.accuracy = 1;
            }
        }
    }

    public bool noAttackers()
    {
        // Null entries still count toward attackerList.Count, so a list holding only destroyed
        // enemies reports that attackers exist.
        if (attackerList.Count <= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool HasDied()
    {
        return hasDied;
    }

    /// <summary>
    /// Arithmetic mean of every entry's position, dead ones included. For example, players at
    /// (0,0,0) and (4,0,2) give (2,0,1).
    /// </summary>
    public Vector3 GetAveragePosition()
    {
        Vector3 av = new Vector3(0, 0, 0);
        for(int x = 0;x < playerArray.Count;x++)
        {
            av += playerArray[x].transform.position;
        }
        return av / playerArray.Count;
    }

    public void SetupEnemies()
    {
        // Only direct children of the object named "Enemies" are collected. When that object is
        // absent, the method returns and lvlEnemyContainer stays empty.
        GameObject container = GameObject.Find("Enemies");
        if(container == null)
        {
            return;
        }
        
        // Difficulty 1 scales stats by 1.5 and difficulty 2 by 2. Any other value, including 0
        // when the key is missing, leaves stats as authored. With a BattleModeManager on this
        // object, enemies are still collected but not scaled.
        int nDifficulty = PlayerPrefs.GetInt("Difficulty");
        bool bBattleMode = (GetComponent<BattleModeManager>() != null);
        foreach (Transform child in container.transform)
        {
            lvlEnemyContainer.Add(child.gameObject);
            
            if(!bBattleMode)
            {
                // Only the first match in the order RPG, grenader, Enemy, monkey is scaled, so
                // each object is scaled once. For example, an Enemy with 100 max health and 10
                // damage becomes 150 health (also set as current health) and 15 damage.
                if(nDifficulty == 1)
                {
                    EnemyRPG rpg = child.gameObject.GetComponent<EnemyRPG>();
                    EnemyGrenader grenader = child.gameObject.GetComponent<EnemyGrenader>();
                    EnemyGiant giant = child.gameObject.GetComponent<EnemyGiant>();
                    EnemyMonkey monkey = child.gameObject.GetComponent<EnemyMonkey>();
                    Enemy enemy = child.gameObject.GetComponent<Enemy>();
                    
                    if(rpg != null)
                    {
                        // Max health is raised before SetHealth so the enemy starts at its full
                        // scaled health.
                        rpg.m_MaxHealth = rpg.m_MaxHealth * 1.5f;
                        rpg.SetHealth(rpg.m_MaxHealth);
                        rpg.SetDamage(rpg.damage * 1.5f);
                    }
                    else if(grenader != null)
                    {
                        grenader.m_MaxHealth = grenader.m_MaxHealth * 1.5f;
                        grenader.SetHealth(grenader.m_MaxHealth);
                        grenader.SetGrenadeDamage(grenader.damage * 1.5f);
                    }
                    else if(enemy != null)
                    {
                        enemy.m_MaxHealth = enemy.m_MaxHealth * 1.5f;
                        enemy.SetHealth(enemy.m_MaxHealth);
                        enemy.SetDamage(enemy.damage * 1.5f);
                    }
                    else if(monkey != null)
                    {
                        // The monkey's laser damage is changed directly on the field; no setter is
                        // used.
                        monkey.laserDamage = monkey.laserDamage * 1.5f;
                        monkey.m_MaxHealth = monkey.m_MaxHealth * 1.5f;
                        monkey.SetHealth(monkey.m_MaxHealth);
                    }
                }
                else if(nDifficulty == 2)
                {
                    // Same order and rules as difficulty 1, with a factor of 2: 100 max health
                    // becomes 200.
                    EnemyRPG rpg = child.gameObject.GetComponent<EnemyRPG>();
                    EnemyGrenader grenader = child.gameObject.GetComponent<EnemyGrenader>();
                    EnemyGiant giant = child.gameObject.GetComponent<EnemyGiant>();
                    EnemyMonkey monkey = child.gameObject.GetComponent<EnemyMonkey>();
                    Enemy enemy = child.gameObject.GetComponent<Enemy>();
                    
                    if(rpg != null)
                    {
                        rpg.m_MaxHealth = rpg.m_MaxHealth * 2f;
                        rpg.SetHealth(rpg.m_MaxHealth);
                        rpg.SetDamage(rpg.damage * 2f);
                    }
                    else if(grenader != null)
                    {
                        grenader.m_MaxHealth = grenader.m_MaxHealth * 2f;
                        grenader.SetHealth(grenader.m_MaxHealth);
                        grenader.SetGrenadeDamage(grenader.damage * 2f);
                    }
                    else if(enemy != null)
                    {
                        enemy.m_MaxHealth = enemy.m_MaxHealth * 2f;
                        enemy.SetHealth(enemy.m_MaxHealth);
                        enemy.SetDamage(enemy.damage * 2f);
                    }
                    else if(monkey != null)
                    {
                        monkey.laserDamage = monkey.laserDamage * 2f;
                        monkey.m_MaxHealth = monkey.m_MaxHealth * 2f;
                        monkey.SetHealth(monkey.m_MaxHealth);
                    }
                }
            }
        }

    }

    //cancel pathing ninja target movement
    public void CancelPathing()
    {
        // Stops the current path of every non-null player through its AstarAI.
        for (int x = 0; x < playerArray.Count; x++)
        {
            if (playerArray[x] != null)
            {
                playerArray[x].GetComponent<AstarAI>().CancelPath();
            }
        }
    }
	
	// this function disables health bar UI on enemies to stop sorting conflicts with results screen	
	public void DisableEnemyHpbars ()
	{
		// For each enemy, the first of Enemy, EnemyMonkey, EnemyGrenader and VehicleEnemy it has
		// receives RemoveHealthBar. An enemy in both lists is called twice.
		for(int x = 0;x < attackerList.Count;x++)
		{
			if(attackerList[x] == null)
			{
				continue;
			}
			
			if(attackerList[x].GetComponent<Enemy>() != null)
			{
					attackerList[x].GetComponent<Enemy>().RemoveHealthBar();
			}
			else if(attackerList[x].GetComponent<EnemyMonkey>() != null)
			{
					attackerList[x].GetComponent<EnemyMonkey>().RemoveHealthBar();
			}
			else if(attackerList[x].GetComponent<EnemyGrenader>() != null)
			{
					attackerList[x].GetComponent<EnemyGrenader>().RemoveHealthBar();
			}
			else if(attackerList[x].GetComponent<VehicleEnemy>() != null)
			{
					attackerList[x].GetComponent<VehicleEnemy>().RemoveHealthBar();
			}
		}
		// This second pass reaches level enemies that have not joined attackerList.
		for(int x = 0;x < lvlEnemyContainer.Count;x++)
		{
			if(lvlEnemyContainer[x] == null)
			{
				continue;
			}
			
			if(lvlEnemyContainer[x].GetComponent<Enemy>() != null)
			{
					lvlEnemyContainer[x].GetComponent<Enemy>().RemoveHealthBar();
			}
			else if(lvlEnemyContainer[x].GetComponent<EnemyMonkey>() != null)
			{
					lvlEnemyContainer[x].GetComponent<EnemyMonkey>().RemoveHealthBar();
			}
			else if(lvlEnemyContainer[x].GetComponent<EnemyGrenader>() != null)
			{
					lvlEnemyContainer[x].GetComponent<EnemyGrenader>().RemoveHealthBar();
			}
			else if(lvlEnemyContainer[x].GetComponent<VehicleEnemy>() != null)
			{
					lvlEnemyContainer[x].GetComponent<VehicleEnemy>().RemoveHealthBar();
			}
		}
	}

    public void ToggleTowers(bool isEnabled)
    {
        // Looks for the holder tagged "MP_BuildingHolder". For each direct child with a
        // TowerObject, its m_Enemies that have an Enemy component get SetPause(!isEnabled). False
        // pauses them; nothing happens when no holder exists.
        GameObject Tower = GameObject.FindGameObjectWithTag("MP_BuildingHolder");
        if(Tower != null)
        {
            for(int i = 0; i < Tower.transform.childCount;i++)
            {
                GameObject child = Tower.transform.GetChild(i).gameObject;
                if (child.GetComponent<TowerObject>() != null)
                {
                    TowerObject childObj = child.GetComponent<TowerObject>();

                    for (int j = 0; j < childObj.m_Enemies.Length; j++)
                    {
                        if (childObj.m_Enemies[j] != null && childObj.m_Enemies[j].GetComponent<Enemy>() != null)
                        {
                            childObj.m_Enemies[j].GetComponent<Enemy>().SetPause(!isEnabled);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// isEnabled false pauses and true resumes. The flag is inverted because the enemy scripts take
    /// a pause flag. Enemies are checked in the same component order as DisableEnemyHpbars.
    /// </summary>
    public void ToggleEnemies(bool isEnabled)
    {
        for (int x = 0; x < attackerList.Count; x++)
        {
            if (attackerList[x] == null)
            {
                continue;
            }

            if (attackerList[x].GetComponent<Enemy>() != null)
            {
                attackerList[x].GetComponent<Enemy>().SetPause(!isEnabled);
            }
            else if(attackerList[x].GetComponent<EnemyMonkey>() != null)
                {
                    attackerList[x].GetComponent<EnemyMonkey>().SetPause(!isEnabled);
                }
            else if(attackerList[x].GetComponent<EnemyGrenader>() != null)
                {
                    attackerList[x].GetComponent<EnemyGrenader>().SetPause(!isEnabled);
                }
            else if(attackerList[x].GetComponent<VehicleEnemy>() != null)
                {
                    attackerList[x].GetComponent<VehicleEnemy>().SetPause(!isEnabled);
                }
        }
        for (int x = 0; x < lvlEnemyContainer.Count; x++)
        {
            if (lvlEnemyContainer[x] == null)
            {
                continue;
            }

            if (lvlEnemyContainer[x].GetComponent<Enemy>() != null)
            {
                lvlEnemyContainer[x].GetComponent<Enemy>().SetPause(!isEnabled);
            }
            else if(lvlEnemyContainer[x].GetComponent<EnemyMonkey>() != null)
                {
                    lvlEnemyContainer[x].GetComponent<EnemyMonkey>().SetPause(!isEnabled);
                }
            else if(lvlEnemyContainer[x].GetComponent<EnemyGrenader>() != null)
                {
                    lvlEnemyContainer[x].GetComponent<EnemyGrenader>().SetPause(!isEnabled);
                }
            else if(lvlEnemyContainer[x].GetComponent<VehicleEnemy>() != null)
                {
                    lvlEnemyContainer[x].GetComponent<VehicleEnemy>().SetPause(!isEnabled);
                }
        }
        if (lvlBoss != null)
        {
            // The boss is reached with DontRequireReceiver, so a boss object without SetPause or
            // MuteIdle causes no error.
            lvlBoss.SendMessage("SetPause", !isEnabled, SendMessageOptions.DontRequireReceiver);
            lvlBoss.SendMessage("MuteIdle", !isEnabled, SendMessageOptions.DontRequireReceiver);
        }
        // Outside battle mode, objective timers under "ObjManager" and the "UFO Spotter" spotlight
        // are paused too. Battle mode is checked in two ways here: the component on this object,
        // then the MissionController flag for the timers.
        if(GetComponent<BattleModeManager>() == null)
        {
            // MissionController is found by name here, while RemoveEnemy and KillLevel find it by
            // tag; both lookups must succeed.
            MissionController missionController = GameObject.Find("MissionController").GetComponent<MissionController>();
            if(!missionController.m_bBattleMode)
            {
                TimerObj[] in_objTimers = GameObject.Find("ObjManager").GetComponentsInChildren<TimerObj>();
                foreach(TimerObj objTimer in in_objTimers)
                {
                    objTimer.pause = !isEnabled;
                }
            }
            GameObject SpotLight = GameObject.Find("UFO Spotter");
            if(SpotLight != null)
            {
                SpotLight.GetComponentInChildren<SpotlightSweep>().SetPause(!isEnabled);
            }
        }
    }

    public void RemoveEnemy(GameObject enemy)
    {
        // In battle mode, points and drops from an Enemy and from an EnemyMonkey are both credited
        // if the object has both. The enemy then leaves both lists in every mode. List.Remove
        // removes only the first occurrence and does nothing if the enemy is absent.
        MissionController missionController = GameObject.FindGameObjectWithTag("MissionController").GetComponent<MissionController>();
        if(missionController.m_bBattleMode)
        {
            Enemy enemyScript = enemy.GetComponent<Enemy>();
            if (enemyScript != null)
            {
                GetComponent<BattleModeManager>().AddScore(enemyScript.nPoints);
                GetComponent<BattleModeManager>().Reward(enemyScript.nDrop);
            }
            EnemyMonkey monkeyScript = enemy.GetComponent<EnemyMonkey>();
            if (monkeyScript != null)
            {
                GetComponent<BattleModeManager>().AddScore(monkeyScript.nPoints);
                GetComponent<BattleModeManager>().Reward(monkeyScript.nDrop);
            }
        }
        attackerList.Remove(enemy);
        lvlEnemyContainer.Remove(enemy);
    }
    /// <summary>
    /// Every collider in the sphere that has an EnemyInput sends "AggroClosest" to its rootObject.
    /// The default SendMessage options need a receiver, so each rootObject must have that method.
    /// An enemy with several colliders is messaged once per collider.
    /// </summary>
    public void AggroArea(Vector3 location, float radius)
    {
        Collider[] hitColliders = Physics.OverlapSphere(location, radius);
        foreach (Collider col in hitColliders)
        {
            EnemyInput ei = col.GetComponent<EnemyInput>();
            if (ei != null)
            {
                ei.rootObject.SendMessage("AggroClosest");
            }
        }
    }
    /// <summary>
    /// Removing an entry moves later companions down one index, which changes their pickup slot and
    /// exit offset.
    /// </summary>
    public void RemovePlayer(GameObject player)
    {
        playerArray.Remove(player);
        hasDied = true;
    }

    /// <summary>
    /// No duplicate check here, unlike AddEnemyAttacker.
    /// </summary>
    public void AddEnemy(GameObject enemy)
    {
        lvlEnemyContainer.Add(enemy);
    }

    public void AddEnemyAttacker(GameObject enemy)
    {
        if (!attackerList.Contains(enemy))
        {
            attackerList.Add(enemy);
        }
    }

    /// <summary>
    /// Counts pickups only in the "Level 1-1" scene, and only while the tutorial step is
    /// PickupItems. The count is never reset here, so from the fourth pickup on, every pickup
    /// during that step calls NextPage.
    /// </summary>
    public void CheckPickups()
    {
        if (Application.loadedLevelName == "Level 1-1")
        {
            GameObject temp = GameObject.FindGameObjectWithTag("Tutorial");
            if (temp != null)
            {
                TutorialManager man = temp.GetComponent<TutorialManager>();
                if (man.GetCurrentStep().m_Action == TutorialStep.TutorialAction.PickupItems)
                {
                    m_nPickUpCount++;
                    if (m_nPickUpCount >= 4)
                    {
                        man.NextPage();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Pushes obj away from attackers closer than 2.5 units. Each near attacker adds its offset
    /// times min(-dist², maxSpeed), which is -dist² for a non-negative maxSpeed. For example, a
    /// neighbour 2 units along +x adds (2,0,0) × -4 = (-8,0,0). obj's own entry is at distance 0,
    /// so obj needs an RVOController, but its own term is zero.
    /// </summary>
    public Vector3 GetEnemySeperationVelocity(GameObject obj)
    {
        Vector3 totalDist = Vector3.zero;

        for (int x = 0; x < attackerList.Count; x++)
        {
            if (attackerList[x] == null)
            {
                continue;
            }

            float adjustmentMagnitude = 0;
            Vector3 thisOne = (attackerList[x].transform.position - obj.transform.position);
            float dist = Vector3.Distance(attackerList[x].transform.position, obj.transform.position);

            if (dist < 2.5f)
            {
                adjustmentMagnitude = Mathf.Min(-1f * Mathf.Pow(dist, 2f), obj.GetComponent<RVOController>().maxSpeed);
            }
            totalDist += thisOne * adjustmentMagnitude;
        }
        // The sum is divided by the full list count, including null and distant entries. The
        // (-8,0,0) example with 4 attackers returns (-2,0,0).
        totalDist /= attackerList.Count;
        return totalDist;
    }

    public float GetCombatRange()
    {
        return combatRange;
    }

    /// <summary>
    /// Marks the mission as not completed, shows the end-mission UI and reports the failure. It
    /// then waits on UnloadUnusedAssets to free unreferenced assets.
    /// </summary>
    IEnumerator KillLevel()
    {
        GameObject missionController = GameObject.FindGameObjectWithTag("MissionController");

        missionController.GetComponent<MissionController>().completedMission = false;
        DisplayEndMission();

        AchievementManager.Instance.ReportMissionFailure();

        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Public entry point so callers can start the failure sequence without starting a coroutine
    /// themselves.
    /// </summary>
    public void KillThisLevel()
    {
        StartCoroutine(KillLevel());
    }

    /// <summary>
    /// Dead targets are pruned first, then the timer may empty targetArray. Attackers are refreshed
    /// before SetAttackersTargets, so the targeting pass sees this frame's attackers.
    /// </summary>
    void Update()
    {
        if (getNextPlayer() != null || revivePanelShowing)
        {
            loadTimer = 0;
        }
        CleanUpTargets();

        if(startTimer)
        {
            // At 60 frames per second, the 2.75 s window lasts about 165 frames.
            timer += Time.deltaTime;
            
            if(timer >= waitForMoreTimer)
            {
                targetArray.Clear();
                timer = 0;
                startTimer = false;
            }
        }

        DetermineEnemyAttackers();

        SetAttackersTargets();
    }

    /// <summary>
    /// Stopping clears AstarAI.canMove on every non-null player, and false sets it again.
    /// </summary>
    public void SetPlayerStop(bool stopped)
    {
        for (int x = 0; x < playerArray.Count; x++)
        {
            if (playerArray[x] != null)
            {
                playerArray[x].GetComponent<AstarAI>().canMove = !stopped;
            }
        }
    }

    /// <summary>
    /// Drops targets whose EnemyPathing reports death, whose DestructibleObject health is at or
    /// below 0, or that are null or destroyed. Targets with neither component stay until the timer
    /// clears the list.
    /// </summary>
    private void CleanUpTargets()
    {
        for(int x = 0;x < targetArray.Count;x++)
        {
            GameObject tempGO = targetArray[x];
            if(tempGO != null)
            {
                EnemyPathing pathing = tempGO.GetComponent<EnemyPathing>();
                DestructibleObject destructiblePathing = tempGO.GetComponent<DestructibleObject>();
                if(pathing != null)
                {
                    if(pathing.GetDeathStatus())
                    {
                        targetArray.Remove(tempGO);
                    }
                }
                else if(destructiblePathing != null)
                {
                    if(destructiblePathing.GetHealth() <= 0)
                    {
                        targetArray.Remove(tempGO);
                    }
                }
            }
            else
            {
                targetArray.Remove(tempGO);
            }
        }
    }

    //Resource Pickup stuff
    void DisplayEndMission()
    {
        // In battle mode it returns before setting missionEnded, so the HUD is never hidden
        // through this path.
        MissionController missionController = GameObject.Find("MissionController").GetComponent<MissionController>();
        if (missionController.m_bBattleMode)
        {
            return;
        }
        // Every HUD child except "ObjectivePopout" is turned off. The popout stays active because
        // it shows the end-of-mission display.
        if (!missionEnded)
        {
            GameObject hudCamera = GameObject.FindGameObjectWithTag("HUDCamera");
            for (int i = 0; i < hudCamera.transform.childCount; i++ )
            {
                if (hudCamera.transform.GetChild(i).name != "ObjectivePopout")
                {
                    hudCamera.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
            //this script handles mission completion UI as well
            GameObject.Find("ObjectivePopout").SendMessage("DisplayMissionComplete", false);
        }
        missionEnded = true;
    }

    /// <summary>
    /// Clearing isUsed returns the pickup to its pool so GetAntiMatter or GetGoldCoin can hand it
    /// out again. The object is not moved or deactivated here.
    /// </summary>
    public void ReportPickup(GameObject temp)
    {
        Antimatter tempAM = temp.GetComponent<Antimatter>();
        GoldCoin tempGC = temp.GetComponent<GoldCoin>();

        if (tempAM != null)
		{
            tempAM.isUsed = false;
		}

        if (tempGC != null)
		{
			tempGC.isUsed = false;
		}
    }

    /// <summary>
    /// Searches from the start of the pool and returns the first entry whose Antimatter.isUsed is
    /// false, or null when all 50 are claimed.
    /// </summary>
    private GameObject GetAntiMatter()
    {
        for(int x = 0;x < m_AntiMatterList.Count;x++)
        {
            if(!m_AntiMatterList[x].GetComponent<Antimatter>().isUsed)
            {
                return m_AntiMatterList[x];
            }
        }
        
        return null;
    }

    /// <summary>
    /// Same search over the gold coin pool, testing GoldCoin.isUsed.
    /// </summary>
    private GameObject GetGoldCoin()
    {
        for(int x = 0;x < m_GoldCoinList.Count;x++)
		{
			if(!m_GoldCoinList[x].GetComponent<GoldCoin>().isUsed)
			{
				return m_GoldCoinList[x];
			}
		}
		
		return null;
    }

    /// <summary>
    /// Spawns numDrop pickups at one position; zero or a negative count spawns none. Each drop
    /// needs a free pool entry, since GetAntiMatter returns null once all 50 are claimed.
    /// </summary>
    public void SpawnAntiMatter(Vector3 position, int numDrop, int value, bool inTower)
    {
        for (int i = numDrop, j = 0; j < i; j++)
        {
            GameObject temp = GetAntiMatter();
            temp.SetActive(true);
            temp.transform.position = position;
            temp.GetComponent<ResourcePickup>().ActivateResource();
            // Claiming the entry inside the loop makes the next iteration's GetAntiMatter return a
            // different object. Without it, every drop would reuse the same pickup.
            temp.GetComponent<Antimatter>().isUsed = true;
            temp.GetComponent<Antimatter>().SetPlayerReference(DeathOnlyCheck());
            temp.GetComponent<Antimatter>().SetTowerStatus(inTower);
            // The player reference and tower status are set before ActivateAntimatter, and the
            // magnet is applied after it.
            temp.GetComponent<Antimatter>().ActivateAntimatter();
            if (hasMagnet)
            {
                temp.GetComponent<Antimatter>().SetMagnet();
            }
            Pickup tempPickupScript = temp.GetComponent<Pickup>();
            // The value is doubled while doubleRewards is on: a value of 5 becomes 10.
            tempPickupScript.pickupValue = value;
            if (doubleRewards)
            {
                tempPickupScript.pickupValue = value * 2;
            }
            // Fills companion slots from index 1. Each non-null companion sets its own slot and
            // clears the higher ones, and later iterations fill those again. With [player, c1, c2]
            // the result is N1=c1, N2=c2, N3=null; with playerArray[2] null, N2 and N3 stay null.
            for(int x = 1;x < playerArray.Count;x++)
            {
                if(playerArray[x] != null)
                {
                    switch(x)
                    {
                        case 1:
                            {
                                tempPickupScript.N1 = playerArray[x];
                                tempPickupScript.N2 = null;
                                tempPickupScript.N3 = null;
                                break;
                            }
                        case 2:
                            {
                                tempPickupScript.N2 = playerArray[x];
                                tempPickupScript.N3 = null;
                                break;
                            }
                        case 3:
                            {
                                tempPickupScript.N3 = playerArray[x];
                                break;
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works like SpawnAntiMatter for the gold pool, except that it calls ActivateGoldCoin and not
    /// ResourcePickup.ActivateResource.
    /// </summary>
    public void SpawnGold(Vector3 position, int numDrop, int value, bool inTower)
    {
        for (int i = numDrop, j = 0; j < i; j++)
        {
            GameObject temp = GetGoldCoin();
            temp.SetActive(true);
            temp.transform.position = position;
            // Claiming the coin here keeps later iterations from getting the same pool entry.
            temp.GetComponent<GoldCoin>().isUsed = true;
            temp.GetComponent<GoldCoin>().SetPlayerReference(DeathOnlyCheck());
            temp.GetComponent<GoldCoin>().SetTowerStatus(inTower);
            temp.GetComponent<GoldCoin>().ActivateGoldCoin();
            if (hasMagnet)
            {
                temp.GetComponent<GoldCoin>().SetMagnet();
            }
            Pickup tempPickupScript = temp.GetComponent<Pickup>();
            tempPickupScript.pickupValue = value;
            if (doubleRewards)
            {
                tempPickupScript.pickupValue = value * 2;
            }
            for(int x = 1;x < playerArray.Count;x++)
            {
                if(playerArray[x] != null)
                {
                    switch(x)
                    {
                        case 1:
                            {
                                tempPickupScript.N1 = playerArray[x];
                                tempPickupScript.N2 = null;
                                tempPickupScript.N3 = null;
                                break;
                            }
                        case 2:
                            {
                                tempPickupScript.N2 = playerArray[x];
                                tempPickupScript.N3 = null;
                                break;
                            }
                        case 3:
                            {
                                tempPickupScript.N3 = playerArray[x];
                                break;
                            }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Compares squared distances, which avoids square roots. For example, living players at
    /// squared distances 400 and 900 return the first. Anyone at or beyond 1000 units (squared
    /// 1,000,000) is never chosen, so null comes back when all are that far or dead. Each living
    /// entry needs a Player component.
    /// </summary>
    public GameObject GetClosestPlayer(Vector3 position)
    {
        float closestDist = 1000000;
        int closestIndex = -1;

        for (int x = 0; x < playerArray.Count; x++)
        {
            if( playerArray[x] != null && !playerArray[x].GetComponent<AstarAI>().GetDeathStatus())
            {
                float temp = 1000000;
                Player tempGO = playerArray[x].GetComponent<Player>();
                if (tempGO.gameObject != null)
                {
                    temp = (position - tempGO.gameObject.transform.position).sqrMagnitude;
                }
                if (temp < closestDist)
                {
                    closestDist = temp;
                    closestIndex = x;
                }
            }
        }
        if (closestIndex != -1)
        {
            return playerArray[closestIndex];
        }

        return null;
    }
    
    //companion stuff
    private void AssignVehicleTargetsMove()
    {
        // The vehicle shoots targetArray[0], the oldest entry. AddTarget calls this only after
        // adding a target, so the list is not empty then.
        if (currentTank != null)
        {
            currentTank.GetComponent<VehicleControl>().Shoot(targetArray[0]);
        }
    }
    
    /// <summary>
    /// Works the same as AssignVehicleTargetsMove; AddTarget uses it for targets already within
    /// combatRange.
    /// </summary>
    private void AssignVehicleTargets()
    {
        if (currentTank != null)
        {
            currentTank.GetComponent<VehicleControl>().Shoot(targetArray[0]);
        }
    }
    
    /// <summary>
    /// Turns the Player, RVOController and AstarAI components on or off; the GameObjects themselves
    /// stay active.
    /// </summary>
    public void TogglePlayers(bool bState)
    {
        for(int x = 0;x < playerArray.Count;x++)
        {
            if(playerArray[x] == null)
            {
                continue;
            }
            playerArray[x].GetComponent<Player>().enabled = bState;
            playerArray[x].GetComponent<RVOController>().enabled = bState;
            playerArray[x].GetComponent<AstarAI>().enabled = bState;
        }
    }

    /// <summary>
    /// First moves each living player's AstarAI target toward pos by (distance − range). For
    /// example, a player at the origin, a target at (30,0,0), a range of 20 and a distance of 30
    /// give a point at (10,0,0), putting the target at weapon range. distance and range come from
    /// the active player, so every companion moves the same amount along its own direction.
    /// </summary>
    private void AssignTargetsMove(Vector3 pos, float range, float distance)
    {
        int assignCount = 0;
        Player temp;
        List<GameObject> actualPlayerArray = new List<GameObject>();
        foreach (GameObject ninja in playerArray)
        {
            if(ninja != null)
            {
                AstarAI tempAI = ninja.GetComponent<AstarAI>();
                if (!tempAI.GetDeathStatus())
                {
                    tempAI.target.position = ninja.transform.position + (pos - ninja.transform.position).normalized * (distance - range);
                    actualPlayerArray.Add(ninja);
                }
            }
        }
        int[] temporaryplayerAssignments = new int[actualPlayerArray.Count];

        // assignCount is the smaller of the target count and the living-player count: 3 targets
        // and 2 players give 2. Any count outside 1–4 matches no case and no one shoots.
        if (targetArray.Count > actualPlayerArray.Count)
        {
            assignCount = actualPlayerArray.Count;
        }
        else
        {
            assignCount = targetArray.Count;
        }

        switch(assignCount)
        {
            // With one target, every living player shoots it. Players without a stealth weapon
            // drop stealth first, a step repeated in every case.
            case 1:
            {
                //Shoot
                for(int x = 0;x < actualPlayerArray.Count;x++)
                {
                    if(actualPlayerArray[x] != null)
                    {
                        temp = actualPlayerArray[x].GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        temp.Shoot(targetArray[0]);
                    }
                }
                break;
            }
            // With exactly two players, player 0 takes target 0 and player 1 takes target 1, or
            // target 0 if target 1 was destroyed.
            case 2:
            {
                if(actualPlayerArray.Count == 2)
                {
                    if(actualPlayerArray[0] != null)
                    {
                        temp = actualPlayerArray[0].GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        temp.Shoot(targetArray[0]);
                    }
                    if(actualPlayerArray[1] != null)
                    {
                        temp = actualPlayerArray[1].GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        if(targetArray[1] != null)
                        {
                            temp.Shoot(targetArray[1]);
                        }
                        else
                        {
                            temp.Shoot(targetArray[0]);
                        }
                    }
                }
                else
                {
                    // Reached with two targets and three or four players. Each player takes the
                    // nearer target, but a target already shot at by two moves the player to the
                    // other. Example: three players all nearer target 0 shoot 0, 0, then 1.
                    int numberOfect1 = 0;
                    int numberOfect2 = 0;

                    for(int x = 0;x < actualPlayerArray.Count;x++)
                    {
                        if(temporaryplayerAssignments[x] != 1)
                        {
                            if(actualPlayerArray[x] != null)
                            {
                                GameObject temper = actualPlayerArray[x];
                                temp = temper.GetComponent<Player>();
                                GameObject ect01 = targetArray[0];
                                GameObject ect02 = targetArray[1];

                                if(!temp.GetStealthWeapon())
                                {
                                    temp.SetStealthStatus(false);
                                }

                                if(ect01 != null && ect02 != null)
                                {
                                    float ect01Dist = Vector3.Distance(temper.transform.position,ect01.transform.position);
                                    float ect02Dist = Vector3.Distance(temper.transform.position,ect02.transform.position);
                                    
                                    if(ect01Dist > ect02Dist || numberOfect1 >= 2)
                                    {
                                        if(numberOfect2 < 2)
                                        {
                                            temp.Shoot(targetArray[1]);
                                            numberOfect2++;
                                        }
                                    }
                                    else
                                    {
                                        if(numberOfect1 < 2)
                                        {
                                            temp.Shoot(targetArray[0]);
                                            numberOfect1++;
                                        }
                                    }
                                }
                                else
                                {
                                    temp.Shoot (targetArray[0]);
                                }
                            }
                        }
                    }
                }
                break;
            }
            case 3:
            {
                // Reached only with at least three players and three targets. Players 0–2 take
                // targets 0–2, and a fourth player also shoots target 2, giving 0, 1, 2, 2.
                if(actualPlayerArray.Count > 2)
                {
                    for(int x = 0;x < actualPlayerArray.Count;x++)
                    {
                        // actualPlayerArray holds only non-null living players, so no null check
                        // is needed before GetComponent.
                        GameObject temper = actualPlayerArray[x];
                        temp = temper.GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        if(x >= 3)
                        {
                            temp.Shoot(targetArray[2]);
                        }
                        else
                        {
                            temp.Shoot(targetArray[x]);
                        }
                    }
                }
                break;
            }
            case 4:
            {
                // Four players and at least four targets: player i shoots target i. A fifth entry
                // in targetArray gets no shooter.
                if(actualPlayerArray.Count > 3)
                {
                    for(int x = 0;x < actualPlayerArray.Count;x++)
                    {
                        GameObject temper = actualPlayerArray[x];
                        temp = temper.GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }
                        temp.Shoot(targetArray[x]);
                    }
                }
                break;
            }
        }
        actualPlayerArray.Clear();
    }

    /// <summary>
    /// Same split of targets across living players as AssignTargetsMove, but players are not moved
    /// toward the target. AddTarget uses it when the target is within combatRange.
    /// </summary>
    private void AssignTargets()
    {
        int assignCount = 0;
        Player temp;
        List<GameObject> actualPlayerArray = new List<GameObject>();
        foreach (GameObject ninja in playerArray)
        {
            if(ninja != null)
            {
                AstarAI tempAI = ninja.GetComponent<AstarAI>();
                if (!tempAI.GetDeathStatus())
                {
                    actualPlayerArray.Add(ninja);
                }
            }
        }
        int[] temporaryplayerAssignments = new int[actualPlayerArray.Count];

        // Same limit as AssignTargetsMove: the smaller of targets and living players decides which
        // case runs.
        if (targetArray.Count > actualPlayerArray.Count)
        {
            assignCount = actualPlayerArray.Count;
        }
        else
        {
            assignCount = targetArray.Count;
        }

        switch(assignCount)
        {
            case 1:
            {
                //Shoot
                for(int x = 0;x < actualPlayerArray.Count;x++)
                {
                    if(actualPlayerArray[x] != null)
                    {
                        temp = actualPlayerArray[x].GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        temp.Shoot(targetArray[0]);
                    }
                }
                break;
            }
            case 2:
            {
                if(actualPlayerArray.Count == 2)
                {
                    if(actualPlayerArray[0] != null)
                    {
                        temp = actualPlayerArray[0].GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        temp.Shoot(targetArray[0]);
                    }
                    if(actualPlayerArray[1] != null)
                    {
                        temp = actualPlayerArray[1].GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        if(targetArray[1] != null)
                        {
                            temp.Shoot(targetArray[1]);
                        }
                        else
                        {
                            temp.Shoot(targetArray[0]);
                        }
                    }
                }
                else
                {
                    // Two targets shared among three or four players, at most two shooters on each
                    // and the nearer target preferred.
                    int numberOfect1 = 0;
                    int numberOfect2 = 0;

                    for(int x = 0;x < actualPlayerArray.Count;x++)
                    {
                        if(temporaryplayerAssignments[x] != 1)
                        {
                            if(actualPlayerArray[x] != null)
                            {
                                GameObject temper = actualPlayerArray[x];
                                temp = temper.GetComponent<Player>();
                                GameObject ect01 = targetArray[0];
                                GameObject ect02 = targetArray[1];

                                if(!temp.GetStealthWeapon())
                                {
                                    temp.SetStealthStatus(false);
                                }

                                if(ect01 != null && ect02 != null)
                                {
                                    float ect01Dist = Vector3.Distance(temper.transform.position,ect01.transform.position);
                                    float ect02Dist = Vector3.Distance(temper.transform.position,ect02.transform.position);
                                    
                                    if(ect01Dist > ect02Dist || numberOfect1 >= 2)
                                    {
                                        if(numberOfect2 < 2)
                                        {
                                            temp.Shoot(targetArray[1]);
                                            numberOfect2++;
                                        }
                                    }
                                    else
                                    {
                                        if(numberOfect1 < 2)
                                        {
                                            temp.Shoot(targetArray[0]);
                                            numberOfect1++;
                                        }
                                    }
                                }
                                else
                                {
                                    temp.Shoot (targetArray[0]);
                                }
                            }
                        }
                    }
                }
                break;
            }
            case 3:
            {
                // Players 0–2 take targets 0–2 and a fourth player also shoots target 2.
                if(actualPlayerArray.Count > 2)
                {
                    for(int x = 0;x < actualPlayerArray.Count;x++)
                    {
                        GameObject temper = actualPlayerArray[x];
                        temp = temper.GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }

                        if(x >= 3)
                        {
                            temp.Shoot(targetArray[2]);
                        }
                        else
                        {
                            temp.Shoot(targetArray[x]);
                        }
                    }
                }
                break;
            }
            case 4:
            {
                // One target per player when four players face at least four targets.
                if(actualPlayerArray.Count > 3)
                {
                    for(int x = 0;x < actualPlayerArray.Count;x++)
                    {
                        GameObject temper = actualPlayerArray[x];
                        temp = temper.GetComponent<Player>();

                        if(!temp.GetStealthWeapon())
                        {
                            temp.SetStealthStatus(false);
                        }
                        temp.Shoot(targetArray[x]);
                    }
                }
                break;
            }
        }
        actualPlayerArray.Clear();
    }

    /// <summary>
    /// Objects tagged "Enemies" join attackerList when attacking and m_Attackable, read from Enemy
    /// if present and otherwise from EnemyMonkey. Other entries are read as VehicleEnemy and added
    /// without a Contains check. The Distinct call below removes those duplicates.
    /// </summary>
    public void DetermineEnemyAttackers()
    {
        for (int x = 0; x < lvlEnemyContainer.Count; x++)
        {
            if (lvlEnemyContainer[x] == null)
            {
                continue;
            }

            if (lvlEnemyContainer[x].gameObject.tag == "Enemies")
            {
                Enemy attackingEnemy = lvlEnemyContainer[x].GetComponent<Enemy>();
                EnemyMonkey monkeyEnemy = lvlEnemyContainer[x].GetComponent<EnemyMonkey>();

                if (attackingEnemy != null)
                {
                    if (lvlEnemyContainer[x].GetComponent<Enemy>().IsAttacking() && !attackerList.Contains(lvlEnemyContainer[x]) && lvlEnemyContainer[x].GetComponent<Enemy>().m_Attackable)
                    {
                        attackerList.Add(lvlEnemyContainer[x]);
                    }
                }
                else
                {
                    if (lvlEnemyContainer[x].GetComponent<EnemyMonkey>().IsAttacking() && !attackerList.Contains(lvlEnemyContainer[x]) && lvlEnemyContainer[x].GetComponent<EnemyMonkey>().m_Attackable)
                    {
                        attackerList.Add(lvlEnemyContainer[x]);
                    }
                }
            }
            else if (lvlEnemyContainer[x] != null)
            {
                if (lvlEnemyContainer[x].GetComponent<VehicleEnemy>().IsAttacking())
                {
                    attackerList.Add(lvlEnemyContainer[x]);
                }
            }
        }

        //remove duplicate entries from the attackerList
        attackerList = attackerList.Distinct().ToList();

        // Tagged attackers with an Enemy component report whether any is charging, and each gets
        // its separation push; these attackers must also have an EnemyPathing.
        bool chargerPresent = false;
        for (int x = 0; x < attackerList.Count; x++)
        {
            if (attackerList[x] == null)
            {
                continue;
            }

            if (attackerList[x].gameObject.tag == "Enemies")
            {
                if (attackerList[x].GetComponent<Enemy>() != null)
                {
                    if (attackerList[x].GetComponent<Enemy>().isCharging)
                    {
                        chargerPresent = true;
                    }

                    attackerList[x].GetComponent<EnemyPathing>().setSeperationVelocity(GetEnemySeperationVelocity(attackerList[x]));
                }
            }
        }
        // While no one is charging, the tagged attacker nearest playerArray[0] is told to
        // ChargeIn, so only one charge starts per frame. For example, attackers at 5 and 12 units:
        // the 5-unit one charges. playerArray[0] must be non-null when tagged attackers exist.
        if (!chargerPresent)
        {
            int closestIndex = 0;
            float tempClosestDistance = float.MaxValue;
            for (int x = 0; x < attackerList.Count; x++)
            {
                if (attackerList[x] == null)
                {
                    continue;
                }

                if (attackerList[x].gameObject.tag == "Enemies")
                {
                    if (attackerList[x].gameObject.tag == "Enemies")
                    {
                        float tempDist = Vector3.Distance(attackerList[x].transform.position, playerArray[0].transform.position);
                        if (tempDist < tempClosestDistance)
                        {
                            tempClosestDistance = tempDist;
                            closestIndex = x;
                        }
                    }
                }
            }

            if (attackerList.Count > 0 && closestIndex <= attackerList.Count)
            {
                if (attackerList[closestIndex].GetComponent<Enemy>() != null)
                {
                    attackerList[closestIndex].GetComponent<Enemy>().ChargeIn();
                }
            }
        }
    }

    /// <summary>
    /// If any attacker is within 45 units of friend, the friend's VehicleEnemy gets setClick(true).
    /// Nothing here sets it back to false.
    /// </summary>
    public void DetermineFriendAttackers(GameObject friend)
    {
        if (attackerList.Count == 0)
        {
            return;
        }
        else
        {
            for (int x = 0; x < attackerList.Count; x++)
            {
                if (Vector3.Distance(friend.transform.position, attackerList[x].transform.position) < 45)
                friend.GetComponent<VehicleEnemy>().setClick(true);
            }
        }
    }

    public void SetAttackersTargets()
    {
        GameObject tempTarget = playerArray[0];
        int shortestDistance = 9999;
        int shortestIndex = 0;
        
        if (tempTarget != null)
        {
            for (int x = 0; x < attackerList.Count; x++)
            {
                if (attackerList[x] != null)
                {
                    if (attackerList[x].gameObject.tag == "Enemies")
                    {
                        if (Vector3.Distance(attackerList[x].transform.position, tempTarget.transform.position) < shortestDistance)
                        {
                            shortestIndex = x;
                        }
                    }
                }
            }
        }
        // Spreads tagged attackers over playerArray in turn, each frame moving the attacker's
        // EnemyPathing or MonkeyPathing target to that player's position. For example, 3 players
        // and 4 attackers are assigned P0, P1, P2, P0. Dead players are part of the rotation.
        int temp = 0;
        for (int x = 0; x < attackerList.Count; x++)
        {
            if (attackerList[x] != null)
            {
                if (attackerList[x].gameObject.tag == "Enemies")
                {
                    EnemyPathing tempGO = attackerList[x].GetComponent<EnemyPathing>();
                    MonkeyPathing monkeyPath = attackerList[x].GetComponent<MonkeyPathing>();

                    tempTarget = playerArray[temp];
                    if (tempTarget != null)
                    {
                        if (tempGO != null)
                        {
                            tempGO.target.position = tempTarget.transform.position;
                        }
                        else if (monkeyPath != null)
                        {
                            monkeyPath.target.position = tempTarget.transform.position;
                        }
                        temp++;
                        if (temp >= playerArray.Count)
                        {
                            temp = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the player nearest target among those closer than 10000, and defaults to
    /// playerArray[0]. It prints every entry to the console while searching.
    /// </summary>
    private GameObject FindClosestPlayer(GameObject target)
    {
        GameObject returnValue = playerArray[0];
        float tempClosestDist = 10000;
        for(int x = 0;x < playerArray.Count;x++)
        {
            print(playerArray[x] + "  " + x);
            GameObject temp = playerArray[x];
            float tempDist = Vector3.Distance(target.transform.position, temp.transform.position);
            if( tempDist < tempClosestDist)
            {
                tempClosestDist = tempDist;
                returnValue = temp;
            }
        }
        return returnValue;
    }
    
    /// <summary>
    /// Puts the "MoveCursor" at the vehicle at ground height 0.01 and has the active player's
    /// AstarAI form up on it. StopAllCoroutines stops every coroutine on this component, including
    /// pending DeactivateHealthBar and KillLevel runs, not just cursor pulses.
    /// </summary>
    public void GoToVehicle(GameObject vehicleGO)
    {
        GameObject cursor = GameObject.FindGameObjectWithTag("MoveCursor");
        Vector3 tempPos = vehicleGO.transform.position;
        tempPos.y = 0.01f;
        cursor.transform.position = tempPos;
		getNextPlayer().GetComponent<AstarAI>().DetermineTargetFormation(vehicleGO.transform.position);
        StopAllCoroutines();
        StartCoroutine(ScaleTargetMachine(vehicleGO,cursor));
    }

    /// <summary>
    /// Same as GoToVehicle for any object, pulsing the move cursor between 4.5 and 9 through
    /// ScaleTargetWithinTank.
    /// </summary>
    public void GoToObject(GameObject objGO)
    {
        GameObject cursor = GameObject.FindGameObjectWithTag("MoveCursor");
        Vector3 tempPos = objGO.transform.position;
        tempPos.y = 0.01f;
        cursor.transform.position = tempPos;
		getNextPlayer().GetComponent<AstarAI>().DetermineTargetFormation(objGO.transform.position);
        StopAllCoroutines();
        StartCoroutine(ScaleTargetWithinTank(9f,9f,4.5f,objGO,cursor));
    }

    /// <summary>
    /// Waits until the end of the current frame before hiding the player's health bar. The
    /// coroutine runs on this manager, so it still finishes after GetInVehicle deactivates the
    /// player.
    /// </summary>
    IEnumerator DeactivateHealthBar(GameObject obj)
    {
        yield return new WaitForEndOfFrame();
        obj.GetComponent<Player>().SetHealthBarActive(false);
    }

    /// <summary>
    /// Stores the vehicle and makes the camera follow it. Controllable players are moved into it
    /// and deactivated; dead or frozen ones stay active but record vehiclePosition. Needs at least
    /// one controllable player afterwards, because closestObject is dereferenced.
    /// </summary>
    public void GetInVehicle(GameObject vehicleGO)
    {
        currentTank = vehicleGO;
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().target = vehicleGO;
        for (int x = 0; x < playerArray.Count; x++)
        {
            GameObject player = playerArray[x];
            if (player != null)
            {
                player.GetComponent<AstarAI>().InUse(true);
                player.GetComponent<Player>().SetInVehicle(true);
                player.GetComponent<AstarAI>().target.position = vehicleGO.transform.position;
                StartCoroutine(DeactivateHealthBar(player));
				if(!player.GetComponent<AstarAI>().GetDeathStatus() && !player.GetComponent<AstarAI>().GetFrozen())
				{
					player.transform.position = vehicleGO.transform.position;
					player.SetActive(false);
				}
				else
				{
					player.GetComponent<Player>().vehiclePosition = vehicleGO.transform.position;
				}
            }
        }
        GameObject closestObject = getNextPlayer();
        vehicleGO.GetComponent<VehicleControl>().SetInVehicle(true);
        vehicleGO.GetComponent<VehiclePathing>().InUse(true);
        // The vehicle's pathing gets the active player's AstarAI target Transform itself, so both
        // share one object. It is then placed 2 units ahead of the vehicle.
        vehicleGO.GetComponent <VehiclePathing>().target = closestObject.GetComponent<AstarAI>().target;
        vehicleGO.GetComponent<VehiclePathing>().target.position = vehicleGO.transform.position + vehicleGO.transform.forward*2;

        // Ability and side-arm widgets fade to alpha 0 over 1 second, and their parents' colliders
        // are turned off so the hidden buttons stop taking input.
        UIWidget[] objFade = hudCam.transform.FindChild("AbilityPanel").GetComponentsInChildren<UIWidget>();
        foreach (UIWidget obj in objFade)
        {
            Color alpha = obj.color;
            TweenColor.Begin(obj.gameObject, 1.0f, new Color(alpha.r, alpha.g, alpha.b, 0.0f));
            if (obj.transform.parent.collider != null)
            {
                obj.transform.parent.collider.enabled = false;
            }
        }

        objFade = hudCam.transform.FindChild("SideArmPanel").GetComponentsInChildren<UIWidget>();
        foreach (UIWidget obj in objFade)
        {
            Color alpha = obj.color;
            TweenColor.Begin(obj.gameObject, 1.0f, new Color(alpha.r, alpha.g, alpha.b, 0.0f));
            if (obj.transform.parent.collider != null)
            {
                obj.transform.parent.collider.enabled = false;
            }
        }
        // While set, AddTarget sends targets to the vehicle and not to the players.
        useVehicleControls = true;
    }
    
    //this happens when dude can't path to vehicle
    public void StayInVehicle(GameObject vehicleGO)
    {
        // Moves every controllable player to the vehicle's position.
        for(int x = 0;x < playerArray.Count;x++)
        {
            if(playerArray[x] != null && !playerArray[x].GetComponent<AstarAI>().GetDeathStatus() && !playerArray[x].GetComponent<AstarAI>().GetFrozen())
            {
                playerArray[x].transform.position = vehicleGO.transform.position;
            }
        }
    }

    /// <summary>
    /// nothingToDo is never changed, so tempPosition is recomputed for each player: behind that
    /// player by the z extent of the vehicle's trigger collider. Example: vehicle facing +z, extent
    /// 4, player at the origin gives (0,0,−4); companion 1 with right (1,0,0) goes to (3,0,−4).
    /// Index 0 has no case and stays put.
    /// </summary>
    public void GetOutVehicle(GameObject vehicleGO)
    {
        GameObject goner;
        Vector3 tempPosition = Vector3.zero;
        vehicleGO.GetComponent<VehicleControl>().SetInVehicle(false);
        vehicleGO.GetComponent<VehicleControl>().doOnce = false;
        vehicleGO.GetComponent<VehiclePathing>().InUse(false);
        int nothingToDo = 0;
        for (int x = 0; x < playerArray.Count;x++ )
        {
            goner = playerArray[x];
            if(goner != null)
            {
                if (!goner.GetComponent<AstarAI>().GetDeathStatus() && !goner.GetComponent<AstarAI>().GetFrozen())
                {
                    if (nothingToDo == 0)
                    {
                        tempPosition = goner.transform.position + -vehicleGO.transform.forward * vehicleGO.GetComponent<VehicleControl>().m_TriggerObject.collider.bounds.extents.z;
                    }
                    switch (x)
                    {
                        case 1:
                            {
                                goner.transform.position = tempPosition + goner.transform.right * 3;
                                goner.GetComponent<AstarAI>().target.position = tempPosition + goner.transform.right * 3;
                                break;
                            }
                        case 2:
                            {
                                goner.transform.position = tempPosition - goner.transform.right * 3;
                                goner.GetComponent<AstarAI>().target.position = tempPosition - goner.transform.right * 3;
                                break;
                            }
                        case 3:
                            {
                                goner.transform.position = tempPosition + (goner.transform.right - goner.transform.forward) * 3;
                                goner.GetComponent<AstarAI>().target.position = tempPosition + (goner.transform.right - goner.transform.forward) * 3;
                                break;
                            }
                    }
                    goner.GetComponent<AstarAI>().InUse(false);
                    goner.GetComponent<Player>().SetInVehicle(false);
                    goner.SetActive(true);
                }
                else
                {
                    goner.GetComponent<AstarAI>().InUse(false);
                    goner.GetComponent<Player>().SetInVehicle(false);
                    goner.SetActive(true);
                }
            }
        }
        // The camera target is set once through the "MainCamera" tag and again through
        // Camera.main. Both resolve to the first camera with that tag.
        GameObject mainPlayer = getNextPlayer();
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().target = mainPlayer;

        // Fades the ability and side-arm widgets back to full alpha over 1 second and turns their
        // parents' colliders on again.
        UIWidget[] objFade = hudCam.transform.FindChild("AbilityPanel").GetComponentsInChildren<UIWidget>();
        foreach (UIWidget obj in objFade)
        {
            Color alpha = obj.color;
            TweenColor.Begin(obj.gameObject, 1.0f, new Color(alpha.r, alpha.g, alpha.b, 1.0f));
            if (obj.transform.parent.collider != null)
            {
                obj.transform.parent.collider.enabled = true;
            }
        }

        objFade = hudCam.transform.FindChild("SideArmPanel").GetComponentsInChildren<UIWidget>();
        foreach (UIWidget obj in objFade)
        {
            Color alpha = obj.color;
            TweenColor.Begin(obj.gameObject, 1.0f, new Color(alpha.r, alpha.g, alpha.b, 1.0f));
            if (obj.transform.parent.collider != null)
            {
                obj.transform.parent.collider.enabled = true;
            }
        }
        Camera.main.GetComponent<CameraFollow>().target = getNextPlayer();
        useVehicleControls = false;
    }

    /// <summary>
    /// Deactivates the vehicle and places controllable players around the active player with the
    /// same offsets as GetOutVehicle. Dead or frozen players are not reactivated here. The HUD
    /// panels and camera target are left as they are.
    /// </summary>
    public void VehicleAtEnd(GameObject vehicleGO)
    {
        GameObject goner;
        Vector3 tempPosition = Vector3.zero;
        vehicleGO.GetComponent<VehicleControl>().SetInVehicle(false);
        vehicleGO.GetComponent<VehiclePathing>().InUse(false);
        vehicleGO.SetActive(false);
        int nothingToDo = 0;
        for (int x = 0; x < playerArray.Count; x++)
        {
            goner = playerArray[x];
            if (goner != null && !goner.GetComponent<AstarAI>().GetDeathStatus() && !goner.GetComponent<AstarAI>().GetFrozen())
            {
                if (nothingToDo == 0)
                {
                    tempPosition = getNextPlayer().transform.position;
                }
                switch (x)
                {
                    case 1:
                        {
                            goner.transform.position = tempPosition + goner.transform.right * 3;
                            break;
                        }
                    case 2:
                        {
                            goner.transform.position = tempPosition - goner.transform.right * 3;
                            break;
                        }
                    case 3:
                        {
                            goner.transform.position = tempPosition + (goner.transform.right - goner.transform.forward) * 3;
                            break;
                        }
                }
                goner.GetComponent<AstarAI>().InUse(false);
                goner.GetComponent<Player>().SetInVehicle(false);
                goner.SetActive(true);
            }
        }
        useVehicleControls = false;
    }
    /// <summary>
    /// Releases every non-null player and reactivates it where it stands. The active player then
    /// re-forms at its own position and the camera follows it; this needs a controllable player to
    /// exist.
    /// </summary>
    public void VehicleDestroyed(GameObject vehicleGO)
    {
        vehicleGO.GetComponent<VehicleControl>().SetInVehicle(false);
        vehicleGO.GetComponent<VehiclePathing>().InUse(false);
        for (int x = 0; x < playerArray.Count; x++)
        {
            GameObject player = playerArray[x];
            if(player != null)
            {
                player.GetComponent<AstarAI>().InUse(false);
                player.GetComponent<Player>().SetInVehicle(false);
                player.SetActive(true);
            }
        }
        GameObject closestObject = getNextPlayer();
        closestObject.GetComponent<AstarAI>().DetermineTargetFormation(closestObject.transform.position);
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().target = getNextPlayer();

        // Brings the HUD panels back to full alpha and turns their input colliders on again.
        UIWidget[] objFade = hudCam.transform.FindChild("AbilityPanel").GetComponentsInChildren<UIWidget>();
        foreach (UIWidget obj in objFade)
        {
            Color alpha = obj.color;
            TweenColor.Begin(obj.gameObject, 1.0f, new Color(alpha.r, alpha.g, alpha.b, 1.0f));
            if (obj.transform.parent.collider != null)
            {
                obj.transform.parent.collider.enabled = true;
            }
        }
        objFade = hudCam.transform.FindChild("SideArmPanel").GetComponentsInChildren<UIWidget>();
        foreach (UIWidget obj in objFade)
        {
            Color alpha = obj.color;
            TweenColor.Begin(obj.gameObject, 1.0f, new Color(alpha.r, alpha.g, alpha.b, 1.0f));
            if (obj.transform.parent.collider != null)
            {
                obj.transform.parent.collider.enabled = true;
            }
        }
        useVehicleControls = false;
    }

    //companion stuff

    public void KnockbackPlayers()
    {
        // Every non-null player is flagged as blown up through its AstarAI, dead ones included.
        for (int x = 0; x < playerArray.Count; x++)
        {
            if( playerArray[x] != null)
            {
                playerArray[x].GetComponent<AstarAI>().SetBlownUp(true);
            }
        }
    }
    
    public void SpeedBoost()
    {
    }

    /// <summary>
    /// Checks by reference with a linear scan, which gives the same result as targetArray.Contains.
    /// </summary>
    bool DoesExist(GameObject thisthing)
    {
        for (int x = 0; x < targetArray.Count; x++)
        {
            if (targetArray[x] == thisthing)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ignored while paused or when no controllable player exists. Distance is measured from the
    /// active player. The aim-assist branch walks players into range; otherwise targets within
    /// combatRange are shot in place. Example: range 20, distance 30, plain enemy: aim assist on
    /// walks, off shoots. At distance 150 with aim assist off, nothing happens.
    /// </summary>
    public void AddTarget(GameObject targetGO)
    {
        if(m_bPaused)
        {
            return;
        }
        GameObject player = getNextPlayer();
        if (player == null)
        {
            return;
        }
        bool increaseRoaming = false;

        float distance = Vector3.Distance(player.transform.position, targetGO.transform.position);
        var isDestructible = targetGO.GetComponent<DestructibleObject>();
        var isCar = targetGO.GetComponent<VehicleEnemy>();
        var isTesla = targetGO.GetComponent<TeslaCoil>();
        var isIceWall = targetGO.GetComponent<IceWall>();

		// Aim assist is on only when the stored value is exactly 1; a missing key reads as 0.
		bool aimAssist = PlayerPrefs.GetInt("AimAssist", 0) == 1;

        if (aimAssist && distance > player.GetComponent<Player>().weapon.range && isDestructible == null && isCar == null)
        {
            //move until target is in range
            if(targetArray.Count > 4)
            {
                // Once more than 4 entries are held, the whole list is cleared before adding, so
                // the new target becomes index 0 and gets player 0.
                targetArray.Clear();
            }
            // A target picked again keeps its place, so the players' assignments stay the same.
            if (!DoesExist(targetGO))
            {
                targetArray.Add(targetGO);
            }
            
            if (!useVehicleControls)
            {
                Debug.Log("Moving to the target!");
                AssignTargetsMove(targetGO.transform.position, player.GetComponent<Player>().weapon.range, distance);
            }
            else
            {
                AssignVehicleTargetsMove();
            }
            
            // set up our timer so any target info only lasts a short while
            startTimer = true;
            //cursor placement
            if (_plane == null)
            {
                _plane = GameObject.FindGameObjectWithTag("AttackCursor");
            }

            // Tesla coils and ice walls get the cursor at scale 9 with a pulse that follows the
            // target.
            if (isTesla != null || isIceWall != null)
            {
                Debug.Log("Target");
                _plane.transform.position = targetGO.transform.position;
                _plane.transform.position += new Vector3(0, .5f, 0);
                _plane.transform.localScale = new Vector3(9, 9, 9);
                StopAllCoroutines();
                StartCoroutine(ScaleTarget(targetGO));
                increaseRoaming = true;
            }
            else if (isDestructible == null && isCar == null)
            {
                // A plain enemy gets the cursor only while alive. A dead one gets no cursor and
                // does not set increaseRoaming.
                EnemyPathing tempGO = targetGO.GetComponent<EnemyPathing>();
                MonkeyPathing monkeyPath = targetGO.GetComponent<MonkeyPathing>();

                if (tempGO != null)
                {
                    if (!tempGO.GetDeathStatus())
                    {
                        _plane.transform.position = targetGO.transform.position;
                        _plane.transform.position += new Vector3(0, .5f, 0);
                        _plane.transform.localScale = new Vector3(9, 9, 9);
                        StopAllCoroutines();
                        StartCoroutine(ScaleTarget(targetGO));
                        increaseRoaming = true;
                    }
                }
                else if (monkeyPath != null && !monkeyPath.GetDeathStatus())
                {
                    _plane.transform.position = targetGO.transform.position;
                    _plane.transform.position += new Vector3(0, .5f, 0);
                    _plane.transform.localScale = new Vector3(9, 9, 9);
                    StopAllCoroutines();
                    StartCoroutine(ScaleTarget(targetGO));
                    increaseRoaming = true;
                }
            }
            else if (isDestructible != null || isCar != null)
            {
                // Destructibles and enemy vehicles get the 20–24 pulse at a fixed spot; the cursor
                // does not follow them.
                Vector3 temp = targetGO.transform.position;
                temp.y += .5f;
                _plane.transform.position = temp;
                StopAllCoroutines();
                StartCoroutine(ScaleTargetWithin(20.0f, 24.0f, 5.0f, targetGO));
                increaseRoaming = true;
                //if bounded to a destructible, then move to destructible and shoot at it
            }

        }
        else if (distance < combatRange)
        {
            // Same list limit and duplicate rule as the aim-assist branch.
            if(targetArray.Count > 4)
            {
                targetArray.Clear();
            }
            if (!DoesExist(targetGO))
            {
                targetArray.Add(targetGO);
            }
            
            if (!useVehicleControls)
            {
                // Targets within range are shot without moving the players.
                AssignTargets();
            }
            else
            {
                AssignVehicleTargets();
            }
            
            // set up our timer so any target info only lasts a short while
            startTimer = true;
            //cursor placement
            if (_plane == null)
            {
                _plane = GameObject.FindGameObjectWithTag("AttackCursor");
            }

            if (isTesla != null || isIceWall != null)
            {
                _plane.transform.position = targetGO.transform.position;
                _plane.transform.position += new Vector3(0, .5f, 0);
                _plane.transform.localScale = new Vector3(9, 9, 9);
                StopAllCoroutines();
                StartCoroutine(ScaleTarget(targetGO));
                increaseRoaming = true;
            }
            // Cursor choice for enemies in this branch works as in the aim-assist branch.
            if (isDestructible == null && isCar == null)
            {
                EnemyPathing tempGO = targetGO.GetComponent<EnemyPathing>();
                MonkeyPathing monkeyPath = targetGO.GetComponent<MonkeyPathing>();
                if (tempGO != null)
                {
                    if (!tempGO.GetDeathStatus())
                    {
                        _plane.transform.position = targetGO.transform.position;
                        _plane.transform.position += new Vector3(0, .5f, 0);
                        _plane.transform.localScale = new Vector3(9, 9, 9);
                        StopAllCoroutines();
                        StartCoroutine(ScaleTarget(targetGO));
                        increaseRoaming = true;
                    }
                }
                else if (monkeyPath != null && !monkeyPath.GetDeathStatus())
                {
                    _plane.transform.position = targetGO.transform.position;
                    _plane.transform.position += new Vector3(0, .5f, 0);
                    _plane.transform.localScale = new Vector3(9, 9, 9);
                    StopAllCoroutines();
                    StartCoroutine(ScaleTarget(targetGO));
                    increaseRoaming = true;
                }

                //attack until target is neutralized
            }
            else if (isDestructible != null || isCar != null)
            {
                Vector3 temp = targetGO.transform.position;
                temp.y += .5f;
                _plane.transform.position = temp;
                StopAllCoroutines();
                StartCoroutine(ScaleTargetWithin(20.0f, 24.0f, 5.0f, targetGO));
                increaseRoaming = true;
                //if bounded to a destructible, then move to destructible and shoot at it
            }
        }

        // Every target that got a cursor also alerts enemies within 50 units of the active player
        // through AggroArea.
        if (increaseRoaming)
        {
            AggroArea(player.transform.position, 50.0f);
        }
    }

    /// <summary>
    /// Pulses _plane for 2 seconds at the position the target had at the start. It begins at fMax
    /// shrinking at rate fMax, then bounces between fMin and fMax at rate fModifier. At Unity's
    /// default fixedDeltaTime of 0.02, 24 shrinks 0.48 per frame, reaches 20 in 9 frames, then
    /// grows 0.1 per frame.
    /// </summary>
    IEnumerator ScaleTargetWithin(float fMin, float fMax, float fModifier, GameObject target)
    {
        Vector3 pos = target.transform.position;
        float fTime = Time.time;
        float fScale = fMax;
        float fMod = -fMax;
        
        while (Time.time - fTime < 2f)
        {
            // The step uses fixedDeltaTime once per rendered frame, so the pulse speed depends on
            // the frame rate.
            fScale += fMod * Time.fixedDeltaTime;
            
            if (fScale > fMax)
            {
                fScale = fMax;
                fMod = -fModifier;
            }
            
            if (fScale < fMin)
            {
                fScale = fMin;
                fMod = fModifier;
            }
            
            // A destroyed target ends the pulse early; the cursor is parked either way.
            if (target == null)
            {
                break;
            }

            _plane.transform.localScale = new Vector3(fScale, fScale, fScale);
            _plane.transform.position = pos + new Vector3(0, .5f, 0);

            yield return null;
        }

        // Parking at (999,999,999) moves the cursor out of view.
        _plane.transform.position = new Vector3(999, 999, 999);
    }

    /// <summary>
    /// Same pulse as ScaleTargetWithin, but it moves the supplied cursor and not _plane.
    /// </summary>
    IEnumerator ScaleTargetWithinTank(float fMin, float fMax, float fModifier, GameObject target, GameObject cursor)
    {
        Vector3 pos = target.transform.position;
        float fTime = Time.time;
        float fScale = fMax;
        float fMod = -fMax;

        while (Time.time - fTime < 2f)
        {
            fScale += fMod * Time.fixedDeltaTime;

            if (fScale > fMax)
            {
                fScale = fMax;
                fMod = -fModifier;
            }

            if (fScale < fMin)
            {
                fScale = fMin;
                fMod = fModifier;
            }

            if (target == null)
            {
                break;
            }

            cursor.transform.localScale = new Vector3(fScale, fScale, fScale);
            cursor.transform.position = pos + new Vector3(0, .5f, 0);

            yield return null;
        }

        cursor.transform.position = new Vector3(999, 999, 999);
    }

    /// <summary>
    /// Starts at 0.5, below the floor of 2, so the first frame sets it to 2 and reverses. It then
    /// swings between 2 and 2.5 at a rate of 1.5.
    /// </summary>
    IEnumerator ScaleLargeTarget(GameObject target)
    {
        Vector3 pos = target.transform.position;
        float fTime = Time.time;
        float fScale = .5f;
        float fMod = -.5f;

        while (Time.time - fTime < 2f)
        {
            fScale += fMod * Time.fixedDeltaTime;

            if (fScale > 2.5f)
            {
                fScale = 2.5f;
                fMod = -1.5f;
            }

            if (fScale < 2f)
            {
                fScale = 2f;
                fMod = 1.5f;
            }

            if (target == null)
            {
                break;
            }

            
            // Forcing y to 0.01 and then adding 0.5 keeps the cursor at height 0.51 whatever the
            // target's height.
            pos.y = .01f;

            _plane.transform.localScale = new Vector3(fScale, fScale, fScale);
            _plane.transform.position = pos + new Vector3(0, .5f, 0);

            yield return null;
        }

        _plane.transform.position = new Vector3(999, 999, 999);

    }

    /// <summary>
    /// Pulses the supplied cursor from 9 down to 4.5 and back at rate 9. At a fixedDeltaTime of
    /// 0.02 that is 0.18 per frame, 25 frames per sweep.
    /// </summary>
    IEnumerator ScaleTargetMachine(GameObject target, GameObject cursor)
    {
        Vector3 pos = target.transform.position;
        float fTime = Time.time;
        float fScale = 9f;
        float fMod = -9.0f;

        while (Time.time - fTime < 2f)
        {
            fScale += fMod * Time.fixedDeltaTime;

            if (fScale > 9.0f)
            {
                fScale = 9.0f;
                fMod = -9.0f;
            }

            if (fScale < 4.5f)
            {
                fScale = 4.5f;
                fMod = 9.0f;
            }
            if (target == null)
            {
                break;
            }
            cursor.transform.localScale = new Vector3(fScale, fScale, fScale);
            cursor.transform.position = pos + new Vector3(0, .5f, 0);

            yield return null;
        }

        cursor.transform.position = new Vector3(999, 999, 999);
    }


    /// <summary>
    /// Unlike the other pulses, this one follows the target every frame. If the target has an
    /// EnemyInput in its children, the cursor sits at that child's position without the 0.5 lift.
    /// </summary>
    IEnumerator ScaleTarget(GameObject target)
    {
        float fTime = Time.time;
        float fScale = 9f;
        float fMod = -9.0f;

        while (Time.time - fTime < 2f)
        {
            fScale += fMod * Time.fixedDeltaTime;

            if (fScale > 9.0f)
            {
                fScale = 9.0f;
                fMod = -9.0f;
            }

            if (fScale < 4.5f)
            {
                fScale = 4.5f;
                fMod = 9.0f;
            }
            if (target == null)
            {
                break;
            }
            if (target.GetComponentInChildren<EnemyInput>() != null)
            {
                _plane.transform.position = target.GetComponentInChildren<EnemyInput>().gameObject.transform.position;
            }
            else
            {
                _plane.transform.position = target.transform.position + new Vector3(0, .5f, 0);
            }
            _plane.transform.localScale = new Vector3(fScale, fScale, fScale);

            yield return null;
        }

        _plane.transform.position = new Vector3(999, 999, 999);
    }

	/// <summary>
	/// Does not stop a running cursor coroutine. Any pulse still inside its 2 seconds moves the
	/// cursor back on its next frame.
	/// </summary>
	public void MoveCursorOffScreen()
	{
		if(_plane == null)
        {
            _plane = GameObject.FindGameObjectWithTag("AttackCursor");
        }
		
		_plane.transform.position = new Vector3(999, 999, 999);
	}
}
