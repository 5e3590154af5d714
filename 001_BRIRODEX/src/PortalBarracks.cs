/*
 * Portal spawner that keeps up to five enemies alive at once. Start scatters 30 landing points
 * around the first child and loads the prefab named by enemyToSpawn from Resources/Characters.
 * PortalTrigger sets startSpawning when a player, a companion or a layer-20 object enters its
 * trigger. From then on, Update spawns one enemy below the portal every 10 seconds while under the
 * cap, copies health and drop settings onto it, registers it with the combat manager and tweens it
 * to a random landing point, where it regains pathing. OnDestroy removes any enemies still alive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PortalBarracks : MonoBehaviour {
	public bool isActive=true;
	private float spawnTimer;
	private GameObject enemy;
	public string enemyToSpawn = "Ninja Enemy";
	private List<GameObject> spawnedEnemies;
	private Vector3 enterPoint;
	public GameObject m_Portal;
	public GameObject m_MainPortal;
	public Animation m_PortalSpawn;
	private Vector3 newPos;
	private CombatManager cManager;
	private GameObject player;
	public bool startSpawning;
	public int DarkMatterDropRate;
	public int DarkMatterValue;
	public int GoldDropRate;
	public int GoldValue;
	public float spawnedEnemyHealth;
	
	private List<Vector3> enterPoints;
	private Vector3 spawnDirection;
	public GameObject HitFXPrefab_1;
	public GameObject HitFXPrefab_2;
	public GameObject HitAxeFX;
	
	/// <summary>
	/// Destroys each spawned enemy that still exists so the wave does not outlive the portal; the
	/// null check skips ones already destroyed elsewhere.
	/// </summary>
	void OnDestroy()
	{
		for(int i = 0; i < spawnedEnemies.Count; i++)
		{
			if(spawnedEnemies[i] != null)
			{
				Destroy(spawnedEnemies[i]);
			}
		}
		spawnedEnemies.Clear();
		spawnedEnemies.TrimExcess();
		
		enterPoints.Clear();
		enterPoints.TrimExcess();
	}
	
	// Use this for initialization
	void Start () {
		spawnedEnemies = new List<GameObject>();
		// Spawned enemies land around the first child, so that child must exist before Start runs.
		enterPoint = this.transform.GetChild(0).gameObject.transform.position;
		enemy = Resources.Load("Characters/" + enemyToSpawn) as GameObject;
		cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		enterPoints = new List<Vector3>();
		
		// Makes thirty landing points spread 20 units wide on x, with a z offset from -1 to 5. For
		// example, randX 3 and randZ -0.5 give enterPoint + (3, 0, -0.5).
		for(int i = 0; i < 30; i++)
		{
			float randX = Random.Range(-10f, 10f);
			float randZ = Random.Range(-1f, 5f);
			enterPoints.Add(enterPoint + new Vector3(randX, 0, randZ));
		}
		
		spawnDirection = Vector3.Normalize(enterPoint - this.transform.position);
		m_Portal.SetActive(false);
	}
	
	IEnumerator PlayPortalAnimation()
	{
		m_Portal.SetActive(true);
		
		m_PortalSpawn.Stop();
		m_PortalSpawn.Play();
		
		while(m_PortalSpawn.isPlaying)
		{
			yield return null;
		}
		
		m_Portal.SetActive(false);
	}
	
	/// <summary>
	/// Pushes the timer past the 10-second threshold, so the next Update that passes the spawn
	/// checks spawns at once.
	/// </summary>
	public void AutoSpawn() { spawnTimer = 100; }
	
	// Update is called once per frame
	void Update () {
		if(isActive)
		{
			if (player == null) {
				player = cManager.getNextPlayer();
			}
			// Spawning waits for startSpawning and caps live enemies at 5. The timer only advances
			// while below the cap.
			if(startSpawning && spawnedEnemies.Count < 5)
			{
			spawnTimer += Time.deltaTime;
			if(spawnTimer >= 10)
				{
					// Integer Random.Range excludes its upper bound, so with 30 points the index
					// falls in 0 to 28.
					int randNum = Random.Range(0, enterPoints.Count - 1);
					Vector3 spawnPos = new Vector3(this.transform.position.x, this.transform.position.y - 3, this.transform.position.z + 1);
					GameObject newObject = Instantiate(enemy, spawnPos, Quaternion.identity) as GameObject;
					newPos = enterPoints[randNum];
					spawnDirection = Vector3.Normalize(newPos - this.transform.position);
					// Zeroing y keeps the enemy facing level even when the landing point sits at a
					// different height from the portal.
					spawnDirection.y *= 0;
					newObject.transform.forward = spawnDirection;
					Enemy EnemyScript = newObject.GetComponent<Enemy>();
					EnemyScript.SetPortalEnemyHealth(spawnedEnemyHealth);
					EnemyPathing EPathing = newObject.GetComponent<EnemyPathing>();
					// Pathing stays off while iTween carries the enemy; the landing loop below
					// turns it back on.
					EPathing.canMove = false;
					
					EnemyScript.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
					EnemyScript.priv_multiHeartFx.name = "LoveHitEffect";
					EnemyScript.priv_multiHeartFx.SetActive(false);

					EnemyScript.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
					EnemyScript.priv_singleHeartFx.name = "LoveHitEffect";
					EnemyScript.priv_singleHeartFx.SetActive(false);

					EnemyScript.priv_axeFX = (GameObject)Instantiate(HitAxeFX);
					EnemyScript.priv_axeFX.name = "AxeEffect";
					EnemyScript.priv_axeFX.SetActive(false);
					
					EnemyScript.darkMatterDropRate = DarkMatterDropRate;
					EnemyScript.darkMatterValue = DarkMatterValue;
					EnemyScript.goldDropRate = GoldDropRate;
					EnemyScript.goldValue = GoldValue;

					EPathing.SetIsJumping(true, Vector3.Distance(enterPoints[randNum],transform.position),8);
					iTween.MoveTo(newObject, iTween.Hash(
						"position", enterPoints[randNum],
						"speed", 8,
						"delay", 0,
						"easetype", iTween.EaseType.easeInSine));

					spawnedEnemies.Add(newObject);
					cManager.lvlEnemyContainer.Add(newObject);
					// Restarting the coroutine replays the portal animation from the start for
					// each spawn.
					StopAllCoroutines();
					StartCoroutine(PlayPortalAnimation());

					spawnTimer = 0;
				}
			}
			// newPos holds only the latest spawn's landing point, so each tracked enemy is
			// compared against that one point. Within 0.5 units the enemy stops jumping, regains
			// movement and gets a random pathing target 5 units either side and 0 to 5 ahead.
			for(int i = 0; i < spawnedEnemies.Count; i++)
			{
				if(spawnedEnemies[i] == null)
				{
					spawnedEnemies.RemoveAt(i);
					continue;
				}
				else if(Vector3.Distance(spawnedEnemies[i].transform.position, newPos) <= 0.5f)
				{
					spawnedEnemies[i].GetComponent<EnemyPathing>().SetIsJumping(false, 0, 0);
					spawnedEnemies[i].GetComponent<EnemyPathing>().canMove = true;
					spawnedEnemies[i].GetComponent<EnemyPathing>().target.position = spawnedEnemies[i].transform.position + new Vector3(Random.Range(-5f,5f),0,Random.Range(0f,5f) );
				}
			}
		}
	}
}
