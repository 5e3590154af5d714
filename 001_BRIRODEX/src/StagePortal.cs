/*
 * Spawns a configured list of enemy waves out of a portal, then closes the portal once they are
 * all gone. Awake builds a table of prefab names and 30 random enter points. While isActive is
 * true and startSpawning is set, Update spawns one wave at a time. It reads that wave's count,
 * health, dark matter and gold settings from lists indexed by waveIndex, then tweens the new
 * enemies to a shared enter point. Each frame it also drops destroyed members from currentWave and
 * hands enemies that have arrived over to their pathing. When no waves are left and currentWave is
 * empty, it plays the closing animation and destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StagePortal : MonoBehaviour
{
    public enum EnemyType
    {
        Alien_Base = 1,
        Alien_Rocket = 2,
        Alien_Grenade = 3,
        RobotMonkey_Laser = 4,
        RobotMonkey_Grenade = 5,
        Giant = 6
    };

    public enum EnemyEra
    {
        Colonial = 1,
        Egyptian = 2,
        Viking = 3
    };

    public bool Infinite;
    public bool useTimer;
    public EnemyEra Era;
    /// <summary>
    /// CountPerWave, DMCountRate, GoldCountRate and HealthDamage are read at the same waveIndex as
    /// EnemyWaveList, so each needs at least as many entries.
    /// </summary>
    public List<EnemyType> EnemyWaveList;
    public List<int> CountPerWave;
    /// <summary>
    /// In DMCountRate and GoldCountRate, x is the drop rate and y the value, both truncated to int
    /// when applied; HealthDamage.x is passed on as the enemy's health.
    /// </summary>
    public List<Vector2> DMCountRate;
    public List<Vector2> GoldCountRate;
    public List<Vector2> HealthDamage;
    public GameObject m_Portal;
    public Animation m_PortalSpawn;
    public Animation m_PortalEnd;
    /// <summary>
    /// StageTrigger sets this when a player, companion or layer-20 object enters its trigger;
    /// Update still does nothing unless isActive is also true.
    /// </summary>
    public bool startSpawning;
    public bool isActive;

    public GameObject HitFXPrefab_1;
    public GameObject HitFXPrefab_2;
    public GameObject HitAxeFX;

    /// <summary>
    /// Keyed by era * 10 + enemy type; for example, Viking (3) with Alien_Grenade (3) gives key 33.
    /// </summary>
    Dictionary<int, string> ResourceList;
    GameObject ResourcesToLoad;

    List<GameObject> currentWave;
    int waveIndex;

    List<Vector3> enterPoints;
    Vector3 rootEnterPoint;
    Vector3 spawnDirection;

    float spawnTimer;

    CombatManager cManager;
    GameObject player;

    Enemy enemyComp;
    EnemyMonkey monkeyComp;

    /// <summary>
    /// Enter point picked for the wave being spawned; every enemy in that wave shares it.
    /// </summary>
    int enterPointIndex;

    void Awake()
    {
        cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();

        ResourceList = new Dictionary<int, string>();

        // Colonial Era Enemies
        ResourceList.Add(11, "Ninja Enemy");
        ResourceList.Add(12, "Ninja Enemy Rocketeer");
        ResourceList.Add(13, "Ninja Enemy Grenader");

        // Egypt Era Enemies
        ResourceList.Add(21, "Alien Egypt Enemy");
        ResourceList.Add(22, "Alien Egypt Rocketeer");
        ResourceList.Add(23, "Alien Egypt Grenadier");

        // Viking Era Enemies
        ResourceList.Add(31, "Alien Viking Enemy");
        ResourceList.Add(32, "Alien Viking Rocketeer");
        ResourceList.Add(33, "Alien Viking Grenadier");

        // Colonial RoboMonkeys
        ResourceList.Add(14, "RoboMonkey");
        // Giant (6) has no entry for any era, so looking it up makes the dictionary indexer throw
        // KeyNotFoundException.
        ResourceList.Add(15, "RoboMonkey");

        // Egypt RoboMonkeys
        ResourceList.Add(24, "RoboMonkey");
        ResourceList.Add(25, "RoboMonkey");

        // Viking RoboMonkeys
        ResourceList.Add(34, "RoboMonkey");
        ResourceList.Add(35, "RoboMonkey");
        
        currentWave = new List<GameObject>();

        // generate several enter points for portal to spawn enemy from
        enterPoints = new List<Vector3>();
        rootEnterPoint = transform.FindChild("EnterPoint").transform.position;
        // Each point keeps the root point's height and is offset by -10 to 10 on world x and -1 to
        // 5 on world z.
        for (int i = 0; i < 30; i++)
        {
            float randomOffsetX = UnityEngine.Random.Range(-10f, 10f);
            float randomOffsetZ = UnityEngine.Random.Range(-1f, 5f);

            enterPoints.Add(rootEnterPoint + new Vector3(randomOffsetX, 0, randomOffsetZ));
        }

        spawnDirection = Vector3.Normalize(rootEnterPoint - transform.position);
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Destroys any wave members still alive along with the portal, then releases the stored
    /// references.
    /// </summary>
    void OnDestroy()
    {
        // clean data store
        for (int i = 0; i < currentWave.Count; i++)
            Destroy(currentWave[i]);

        currentWave.Clear();
        currentWave.TrimExcess();
        currentWave = null;

        ResourceList.Clear();
        ResourceList = null;
        
        enemyComp = null;
        monkeyComp = null;

        player = null;
        cManager = null;
    }

    /// <summary>
    /// Shows the portal object and restarts the spawn clip from its beginning, waits one frame at a
    /// time until the clip finishes, then hides the object again.
    /// </summary>
    IEnumerator PlayPortalAnimation()
    {
        // play spawn_portal animation
        m_Portal.SetActive(true);
        m_PortalSpawn.Stop();
        m_PortalSpawn.Play();

        while (m_PortalSpawn.isPlaying)
            yield return null;

        m_Portal.SetActive(false);
    }

    /// <summary>
    /// Swaps the looping depart clip for the end clip, waits for it to finish, then destroys the
    /// portal, which in turn runs OnDestroy.
    /// </summary>
    IEnumerator PlayEndPortal()
    {
        // play end_portal animation
        m_PortalEnd.Stop("ANM_PortalDepartAl_Loop");
        m_PortalEnd.Play("ANM_PortalDepartAl_End"); // Play portal closing animation

        while (m_PortalEnd.isPlaying)
            yield return null;

        // Destroy Portal
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        if (isActive)
        {
            // All waves are spawned and every member is gone, so the closing animation starts once
            // and isActive is cleared to keep this branch from repeating. With an empty
            // EnemyWaveList, this happens on the first active frame.
            if (waveIndex >= EnemyWaveList.Count && currentWave.Count <= 0)
            {
                StopAllCoroutines();
                StartCoroutine(PlayEndPortal());
                isActive = false;
                return;
            }

            if (player == null)
                player = cManager.getNextPlayer();

            // Spawn enemies within the portal
            if (startSpawning && waveIndex < EnemyWaveList.Count)
            {
                // Without useTimer, spawnTimer stays at 0, so a new wave starts only when the
                // previous one is fully gone. With useTimer, the next wave also comes after 4
                // seconds even if enemies remain.
                if (useTimer)
                    spawnTimer += Time.deltaTime;

                if (spawnTimer >= 4 || currentWave.Count <= 0)
                {
                    // The int overload of Random.Range excludes its upper bound, so with 30 points
                    // the index falls between 0 and 28.
                    enterPointIndex = UnityEngine.Random.Range(0, enterPoints.Count - 1);

                    // specify the spawn position
                    Vector3 newPos = new Vector3(transform.position.x, transform.position.y - 3, transform.position.z + 1);

                    // Load the prefab for this era and enemy type.
                    ResourcesToLoad = Resources.Load("Characters/" + ResourceList[(int)Era * 10 + (int)EnemyWaveList[waveIndex]]) as GameObject;

                    // Every enemy in the wave is created at the same spot, 3 units below the
                    // portal and 1 unit along world z, before being tweened out.
                    for (int i = 0; i < CountPerWave[waveIndex]; i++)
                    {
                        // instantiate the enemy
                        GameObject newMutant = Instantiate(ResourcesToLoad, newPos, Quaternion.identity) as GameObject;
                        enemyComp = newMutant.GetComponent<Enemy>();
                        monkeyComp = newMutant.GetComponent<EnemyMonkey>();

                        // At most one branch applies; an object with neither component is still
                        // tracked and tweened but receives no stats.
                        if (enemyComp != null)
                        {
                            enemyComp.SetPortalEnemyHealth(HealthDamage[waveIndex].x);

                            EnemyPathing navi = newMutant.GetComponent<EnemyPathing>();
                            // Pathing stays off while the tween carries the enemy to its enter
                            // point; the arrival check further down turns it back on.
                            navi.canMove = false;

                            enemyComp.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
                            enemyComp.priv_multiHeartFx.name = "LoveHitEffect";
                            enemyComp.priv_multiHeartFx.SetActive(false);

                            enemyComp.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
                            enemyComp.priv_singleHeartFx.name = "LoveHitEffect";
                            enemyComp.priv_singleHeartFx.SetActive(false);

                            enemyComp.priv_axeFX = (GameObject)Instantiate(HitAxeFX);
                            enemyComp.priv_axeFX.name = "AxeEffect";
                            enemyComp.priv_axeFX.SetActive(false);

                            enemyComp.darkMatterDropRate = (int)DMCountRate[waveIndex].x;
                            enemyComp.darkMatterValue = (int)DMCountRate[waveIndex].y;

                            enemyComp.goldDropRate = (int)GoldCountRate[waveIndex].x;
                            enemyComp.goldValue = (int)GoldCountRate[waveIndex].y;

                            navi.SetIsJumping(true, 0, 0);
                            // Stored so the arrival check can find which enter point this enemy is
                            // heading for.
                            enemyComp.JumpPointIndex = enterPointIndex;
                        }
                        else if (monkeyComp != null)
                        {
                            // Both monkey types load the same RoboMonkey prefab, so only the
                            // grenade variant needs its type set here.
                            if (EnemyWaveList[waveIndex] == EnemyType.RobotMonkey_Grenade)
                                monkeyComp.monkeyType = EnemyMonkey.MonkeyType.Grenadier;

                            monkeyComp.SetPortalEnemyHealth(HealthDamage[waveIndex].x);

                            MonkeyPathing navi = newMutant.GetComponent<MonkeyPathing>();
                            navi.canMove = false;

                            monkeyComp.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
                            monkeyComp.priv_multiHeartFx.name = "LoveHitEffect";
                            monkeyComp.priv_multiHeartFx.SetActive(false);

                            monkeyComp.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
                            monkeyComp.priv_singleHeartFx.name = "LoveHitEffect";
                            monkeyComp.priv_singleHeartFx.SetActive(false);

                            monkeyComp.priv_axeFX = (GameObject)Instantiate(HitAxeFX);
                            monkeyComp.priv_axeFX.name = "AxeEffect";
                            monkeyComp.priv_axeFX.SetActive(false);

                            monkeyComp.darkMatterDropRate = (int)DMCountRate[waveIndex].x;
                            monkeyComp.darkMatterValue = (int)DMCountRate[waveIndex].y;

                            monkeyComp.goldDropRate = (int)GoldCountRate[waveIndex].x;
                            monkeyComp.goldValue = (int)GoldCountRate[waveIndex].y;

                            navi.SetIsJumping(true);
                            monkeyComp.JumpPointIndex = enterPointIndex;
                        }

                        currentWave.Add(newMutant);

                        // move to enter point
                        iTween.MoveTo(newMutant, iTween.Hash("position", enterPoints[enterPointIndex], "speed", 8.0f, "delay", 0.0f, "easetype", iTween.EaseType.easeInOutSine));

                        // activate portal spawn Animation
                        StopAllCoroutines();
                        // Stopping first leaves a single portal animation coroutine running, and
                        // each spawned enemy restarts the clip.
                        StartCoroutine(PlayPortalAnimation());

                        cManager.lvlEnemyContainer.Add(newMutant);
                    }

                    // rest the timer
                    spawnTimer = 0;
                    // After the whole wave is created, the timer goes back to 0 and the next
                    // wave's settings come into use.
                    waveIndex++;
                }
            }

            // Check if all enemies in this portal are dead
            for (int i = 0; i < currentWave.Count; i++)
            {
                // Unity's == treats destroyed objects as null, so killed enemies are removed from
                // currentWave here.
                if (currentWave[i] == null)
                {
                    currentWave.RemoveAt(i);
                }
                else
                {
                    // jump enemies towards enter point (if not already)
                    enemyComp = currentWave[i].GetComponent<Enemy>();
                    monkeyComp = currentWave[i].GetComponent<EnemyMonkey>();

                    if (enemyComp != null)
                    {
                        // Within 0.5 units of its enter point, the enemy stops jumping, regains
                        // movement and gets a random target up to 20 units sideways and 0 to 10
                        // units along world z.
                        if (Vector3.Distance(currentWave[i].transform.position, enterPoints[enemyComp.JumpPointIndex]) <= 0.5f)
                        {
                            currentWave[i].GetComponent<EnemyPathing>().SetIsJumping(false, 0.0f, 0.0f);
                            currentWave[i].GetComponent<EnemyPathing>().canMove = true;
                            currentWave[i].GetComponent<EnemyPathing>().target.position = currentWave[i].transform.position +
                                new Vector3(UnityEngine.Random.Range(-20f, 20f), 0, UnityEngine.Random.Range(0f, 10f));
                        }
                    }
                    else if (monkeyComp != null)
                    {
                        // Monkeys get the same hand-over, but with a narrower sideways spread of
                        // 10 units.
                        if (Vector3.Distance(currentWave[i].transform.position, enterPoints[monkeyComp.JumpPointIndex]) <= 0.5f)
                        {
                            currentWave[i].GetComponent<MonkeyPathing>().SetIsJumping(false);
                            currentWave[i].GetComponent<MonkeyPathing>().canMove = true;
                            currentWave[i].GetComponent<MonkeyPathing>().target.position = currentWave[i].transform.position +
                                new Vector3(UnityEngine.Random.Range(-10f, 10f), 0, UnityEngine.Random.Range(0f, 10f));
                        }
                    }
                }
            }
        }
    }


}
