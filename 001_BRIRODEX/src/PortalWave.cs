/*
 * Spawns timed waves of enemies out of one of several portals, loading prefabs from Resources and
 * pushing each enemy toward the portal's enter point with iTween. SpawnWave picks a random portal
 * and its travel direction, then a coroutine calls SpawnAlienCharacter over and over; that method
 * sends tanks to SpawnTank and every other type to SpawnCharacter. Each spawned character starts
 * out jumping with movement blocked and is recorded in spawnedEnemies, and Update polls that list
 * to let the character move once it nears its landing point. Start must run before any spawn,
 * because it fills the Combat Manager reference and the portal count that later calls read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PortalWave : MonoBehaviour
{
	public enum EnemyType
	{
		Alien = 0,
		AlienGrenadier,
		AlienRocket,
		AlienBoss,
		AlienTank,
		RoboMonkey,
		RoboMonkeyGrenade,
		GiantRoboMonkey,
		FrostKing,
		FrostGiant,
	};

	public enum EnemyCamo
	{
		Colonial = 0,
		Egypt,
		Viking,
	};

	/// <summary>
	/// Stats for one wave entry. The constructor takes integers and stores them as floats, and the
	/// spawn methods cast points and currency reward back to int.
	/// </summary>
	public class EnemyInfo
	{
		public EnemyInfo ( EnemyType type, EnemyCamo camo, int health, int damage, int range, int fireRate, int points, int currencyReward ) 
		{ 
			_type = type; _camo = camo; _health = health; _damage = damage; _range = range; 
			_fireRate = fireRate; _points = points; _currencyReward = currencyReward; 
		}
		public EnemyType _type; 
		public EnemyCamo _camo; 
		public float _health; 
		public float _damage; 
		public float _range; 
		public float _fireRate; 
		public float _points;
		public float _currencyReward;
	}

	/// <summary>
	/// Candidate spawn portals. Each one needs a PortalBattle component, which supplies the enter
	/// point, the portal visual and its spawn effect.
	/// </summary>
	public GameObject[] m_Portals;
	
    public float spawnedEnemyHealth = 200.0f;
    public float spawnedEnemyDamage = 20.0f;

	/// <summary>
	/// SpawnWave sets enterPoint and spawnDirection once per wave. Every character spawn overwrites
	/// newPos, and Update reads it.
	/// </summary>
	Vector3 enterPoint;
	Vector3 spawnDirection;
	Vector3 newPos;
	CombatManager cManager;

	/// <summary>
	/// Prefab cache keyed by Resources path, so each prefab goes through Resources.Load once and is
	/// reused by later spawns.
	/// </summary>
	Dictionary<string, GameObject> Enemyresources = new Dictionary<string, GameObject>();
	
	int _numPortals;
	/// <summary>
	/// Index of the portal used by the current wave, shared by SpawnCharacter, SpawnTank and
	/// PlayPortalAnimation. Calling SpawnWave again while a wave is running moves the later spawns
	/// of that wave to the new portal too.
	/// </summary>
	int _nIndex;

	List<GameObject> spawnedEnemies;

    public GameObject HitFXPrefab_1;
    public GameObject HitFXPrefab_2;
    public GameObject HitAxeFX;

	// Use this for initialization
	void Start () 
	{
        spawnedEnemies = new List<GameObject>();
		// Needs a scene object named Combat Manager with a CombatManager. The same object must
		// also carry the BattleModeManager that the wave coroutine reads.
		cManager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		_numPortals = m_Portals.Length;
	}

	public void StopWaves()
	{
		// Stops every coroutine on this component: the wave loop and any portal animation in
		// progress. Enemies already spawned stay, and Update keeps releasing them.
		StopAllCoroutines();
	}
	
	/// <summary>
	/// Releases an enemy's movement once it is within 3 units of newPos; newPos is the landing
	/// point of the most recent spawn only, so earlier enemies are measured against it too.
	/// </summary>
	void Update()
	{
		for ( int i = 0; i < spawnedEnemies.Count;++i)
		{
			if ( spawnedEnemies[i] == null )
			{
				spawnedEnemies.RemoveAt(i);
			}
			else
			{
				
				if ( Vector3.Distance( spawnedEnemies[i].transform.position, newPos) < 3.0f )
				{
					// The components are tried in this order. GiantPathing has no jumping state to
					// clear, so only its movement flag is set.
					if ( spawnedEnemies[i].GetComponent<EnemyPathing>() != null )
					{
						spawnedEnemies[i].GetComponent<EnemyPathing>().SetIsJumping(false, 0.0f, 0.0f);
						spawnedEnemies[i].GetComponent<EnemyPathing>().canMove = true;
					}
					else if ( spawnedEnemies[i].GetComponent<MonkeyPathing>() != null )
					{
						spawnedEnemies[i].GetComponent<MonkeyPathing>().SetIsJumping(false);
						spawnedEnemies[i].GetComponent<MonkeyPathing>().canMove = true;
					}
					else if ( spawnedEnemies[i].GetComponent<GiantPathing>() != null )
					{
						spawnedEnemies[i].GetComponent<GiantPathing>().canMove = true;
					}
				}
			}
		}
	}

	/// <summary>
	/// Shows the portal, restarts its spawn effect from the start, waits frame by frame until the
	/// effect stops, then hides the portal again. It reads _nIndex on every frame.
	/// </summary>
	IEnumerator PlayPortalAnimation()
	{
		m_Portals[_nIndex].GetComponent<PortalBattle>().m_Portal.SetActive(true);
		m_Portals[_nIndex].GetComponent<PortalBattle>().m_PortalSpawn.Stop();
		m_Portals[_nIndex].GetComponent<PortalBattle>().m_PortalSpawn.Play();
		while ( m_Portals[_nIndex].GetComponent<PortalBattle>().m_PortalSpawn.isPlaying )
		{
			yield return null;
		}
		m_Portals[_nIndex].GetComponent<PortalBattle>().m_Portal.SetActive(false);
	}

	public void SpawnWave(List<PortalWave.EnemyInfo> _EnemyWave)
	{
		// With int arguments Random.Range leaves out the upper bound, so with 3 portals the index
		// is 0, 1 or 2.
		_nIndex = Random.Range(0, _numPortals);
		
		enterPoint = m_Portals[_nIndex].GetComponent<PortalBattle>().m_EnterPoint.position;

		// Unit vector from the portal toward its enter point. SpawnCharacter scales its x and z
		// parts to scatter landing points.
		spawnDirection = Vector3.Normalize(enterPoint - m_Portals[_nIndex].transform.position);

		StartCoroutine( SpawnWaveCoroutine(_EnemyWave, 60.0f) );
	}

	/// <summary>
	/// Walks the wave list in order and wraps back to the first entry, until the summed delays from
	/// SpawnAlienCharacter reach duration. With delays of 3.5 to 5 seconds and a duration of 60,
	/// that is 12 spawns at the fewest (twelve 5 s delays) and 18 at the most (seventeen 3.5 s
	/// delays add up to 59.5). The list must not be empty. While the battle is paused the loop
	/// waits each frame without spawning or advancing the timer.
	/// </summary>
	IEnumerator SpawnWaveCoroutine(List<PortalWave.EnemyInfo> _EnemyWave, float duration)
	{
		BattleModeManager battleMode = cManager.GetComponent<BattleModeManager>();
		float temp = 0.0f;
		float fTempTimer = 0.0f;
		int i = 0;
		while ( fTempTimer < duration)
		{
			if ( battleMode.m_bPaused )
			{
				yield return null;
			}
			else
			{
				temp = SpawnAlienCharacter(_EnemyWave[i]);
				fTempTimer += temp;
				yield return new WaitForSeconds(temp);
				++ i;
				if ( i == _EnemyWave.Count)
				{
					i = 0;
				}
			}
		}
	}

	void SpawnCharacter(EnemyInfo _enemy)
	{
		// The Colonial, Egypt and Viking camos only name the three basic alien types. For the
		// other types the checks below set the name whatever the camo is, and RoboMonkey and
		// RoboMonkeyGrenade share one prefab.
		string enemyName = "";

		if (_enemy._camo == EnemyCamo.Colonial)
        {
            switch (_enemy._type)
            {
                case EnemyType.Alien:
			    {
                    enemyName = "Ninja Enemy";
				    }
				    break;
                case EnemyType.AlienGrenadier:
				    {
                    enemyName = "Ninja Enemy Grenader";
				    }
				    break;
                case EnemyType.AlienRocket:
				    {
                    enemyName = "Ninja Enemy Rocketeer";
				    }
				    break;
            }
        }
        else if (_enemy._camo == EnemyCamo.Egypt)
        {
            switch (_enemy._type)
            {
                case EnemyType.Alien:
			    {
                    enemyName = "Alien Egypt Enemy";
				    }
				    break;
                case EnemyType.AlienGrenadier:
				    {
                    enemyName = "Alien Egypt Grenadier";
				    }
				    break;
                case EnemyType.AlienRocket:
				    {
                    enemyName = "Alien Egypt Rocketeer";
				    }
				    break;
            }
        }
        else if (_enemy._camo == EnemyCamo.Viking)
        {
            switch (_enemy._type)
            {
                case EnemyType.Alien:
			    {
                    enemyName = "Alien Viking Enemy";
				    }
				    break;
                case EnemyType.AlienGrenadier:
				    {
                    enemyName = "Alien Viking Grenadier";
				    }
				    break;
                case EnemyType.AlienRocket:
				    {
                    enemyName = "Alien Viking Rocketeer";
				    }
				    break;
            }
        }

        if (_enemy._type == EnemyType.AlienBoss)
        {
            enemyName = "Ninja Enemy Commander";
        }
		else if( _enemy._type == EnemyType.RoboMonkey )
		{
			enemyName = "RoboMonkey";
		}
        else if (_enemy._type == EnemyType.RoboMonkeyGrenade)
        {
            enemyName = "RoboMonkey";
        }
		else if( _enemy._type == EnemyType.GiantRoboMonkey )
		{
			enemyName = "RoboMonkey6x";
		}
		else if ( _enemy._type == EnemyType.FrostGiant )
		{
			enemyName = "Enemy Frost Giant";
		}
		else if ( _enemy._type == EnemyType.FrostKing )
		{
			enemyName = "Frost Giant King";
		}

	
		GameObject prefab = null;
		
		// The prefab is loaded on first use and cached under its full path. Later spawns of the
		// same name skip Resources.Load.
		if(!Enemyresources.ContainsKey("Characters/"+enemyName))
		{
			
			Enemyresources.Add("Characters/"+enemyName, Resources.Load("Characters/"+enemyName) as GameObject);
		}
		
		Debug.Log ("Characters/"+enemyName);
		prefab = Enemyresources["Characters/"+enemyName];
		
	
		// Characters appear 3 units below the portal's origin and 1 unit along +z, and then iTween
		// carries them to newPos.
		Vector3 SpawnPos = new Vector3(m_Portals[_nIndex].transform.position.x, m_Portals[_nIndex].transform.position.y - 3.0f, m_Portals[_nIndex].transform.position.z + 1.0f);
		GameObject enemy = Instantiate ( prefab, SpawnPos, Quaternion.identity ) as GameObject;

		// Every type except the three RoboMonkey types takes this branch and is set up through
		// Enemy and EnemyPathing.
		if ( _enemy._type != EnemyType.GiantRoboMonkey && _enemy._type != EnemyType.RoboMonkey && _enemy._type != EnemyType.RoboMonkeyGrenade)
		{
			Enemy enemyComponent = enemy.GetComponent<Enemy>();
			enemyComponent._EnemyType = _enemy._type;
			enemyComponent.nPoints = (int)_enemy._points;
		    enemyComponent.nDrop = (int)_enemy._currencyReward;

            // Each enemy gets its own hidden copies of the three hit effect prefabs.
            enemyComponent.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
            enemyComponent.priv_multiHeartFx.name = "LoveHitEffect";
            enemyComponent.priv_multiHeartFx.SetActive(false);

            enemyComponent.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
            enemyComponent.priv_singleHeartFx.name = "LoveHitEffect";
            enemyComponent.priv_singleHeartFx.SetActive(false);

            enemyComponent.priv_axeFX = (GameObject)Instantiate(HitAxeFX);
            enemyComponent.priv_axeFX.name = "AxeEffect";
            enemyComponent.priv_axeFX.SetActive(false);

            // The gold and dark matter drop settings are zeroed. nPoints and nDrop come from the
            // wave entry instead.
            enemyComponent.darkMatterDropRate = 0;
            enemyComponent.goldDropRate = 0;
            enemyComponent.goldValue = 0;
            enemyComponent.darkMatterValue = 0;
			
			enemyComponent.SetPortalEnemyHealth(_enemy._health);
			enemyComponent.SetDamage(_enemy._damage);
			// Aggro is centered on the spawn position with radius 20. The distance is then set to
			// Unlimited and applied.
			enemyComponent.AggroArea(enemyComponent.transform.position, 20.0f);
			enemyComponent.AggroDistance = Enemy.Distance.Unlimited;
			enemyComponent.SetAggroDistance();
			
			EnemyPathing pathComponent = enemy.GetComponent<EnemyPathing>();
			// Starts the enemy in the jumping state with movement blocked; Update clears it once
			// the enemy is within 3 units of newPos.
			pathComponent.SetIsJumping(true, 0.0f, 0.0f);
		}
		else if (_enemy._type == EnemyType.FrostKing || _enemy._type == EnemyType.FrostGiant)
		{
			EnemyGiant enemyComponent = enemy.GetComponent<EnemyGiant>();
			enemyComponent.nPoints = (int)_enemy._points;
			enemyComponent.nDrop = (int)_enemy._currencyReward;
			
			enemyComponent.darkMatterDropRate = 0;
			enemyComponent.goldDropRate = 0;
			enemyComponent.goldValue = 0;
			enemyComponent.darkMatterValue = 0;
			enemyComponent.SetPortalEnemyHealth(_enemy._health);
			enemyComponent.AggroArea(enemyComponent.transform.position, 20.0f);
		}
		else
		{
			// Reached by the RoboMonkey types, which use EnemyMonkey and MonkeyPathing.
			EnemyMonkey enemyComponent = enemy.GetComponent<EnemyMonkey>();
			enemyComponent.nPoints = (int)_enemy._points;
		    enemyComponent.nDrop = (int)_enemy._currencyReward;

            enemyComponent.priv_multiHeartFx = (GameObject)Instantiate(HitFXPrefab_1);
            enemyComponent.priv_multiHeartFx.name = "LoveHitEffect";
            enemyComponent.priv_multiHeartFx.SetActive(false);

            enemyComponent.priv_singleHeartFx = (GameObject)Instantiate(HitFXPrefab_2);
            enemyComponent.priv_singleHeartFx.name = "LoveHitEffect";
            enemyComponent.priv_singleHeartFx.SetActive(false);

            enemyComponent.priv_axeFX = (GameObject)Instantiate(HitAxeFX);
            enemyComponent.priv_axeFX.name = "AxeEffect";
            enemyComponent.priv_axeFX.SetActive(false);

            enemyComponent.darkMatterDropRate = 0;
            enemyComponent.goldDropRate = 0;
            enemyComponent.goldValue = 0;
            enemyComponent.darkMatterValue = 0;
			enemyComponent.SetPortalEnemyHealth(_enemy._health);
			enemyComponent.AggroArea(enemyComponent.transform.position, 20.0f);
			
			MonkeyPathing pathComponent = enemy.GetComponent<MonkeyPathing>();
			pathComponent.SetIsJumping(true);
		}

		// The landing point scatters up to 6 units along spawnDirection, with x and z scaled
		// separately. For example, enterPoint (10, 0, 20), spawnDirection (0.6, 0, 0.8), tempX 5
		// and tempZ -2 give newPos (13, 0, 18.4).
		float tempX = Random.Range( -6.0f, 6.0f);
		float tempZ = Random.Range( -6.0f, 6.0f);

		newPos = new Vector3(enterPoint.x + spawnDirection.x * tempX, enterPoint.y, enterPoint.z + spawnDirection.z * tempZ);

		iTween.MoveTo( enemy, iTween.Hash ( "position", newPos, 
			"speed", 8.0f, 
			"delay", 0.0f, 
			"easetype", iTween.EaseType.easeInExpo ) );

		spawnedEnemies.Add(enemy);

		//Adds the spawned enemy to a list of currently spawned enemies so it can be removed by resetting the level.
		cManager.lvlEnemyContainer.Add(enemy);

		StopCoroutine("PlayPortalAnimation");
		StartCoroutine(PlayPortalAnimation());
	}

	/// <summary>
	/// Places the vehicle 3 units along -x, 2 below and 2 along +z from the portal, turned 134
	/// degrees about y. It then drives the vehicle to the enter point at the vehicle's own height.
	/// Update never tracks the vehicle, and it does not change newPos.
	/// </summary>
	void SpawnTank(EnemyInfo _enemy)
	{
		if(!Enemyresources.ContainsKey("Characters/Vehicle"))
		{
			
			Enemyresources.Add("Characters/Vehicle", Resources.Load("Characters/Vehicle") as GameObject);
		}

		Vector3 SpawnPos = new Vector3(m_Portals[_nIndex].transform.position.x - 3.0f, m_Portals[_nIndex].transform.position.y -2.0f, m_Portals[_nIndex].transform.position.z + 2.0f);
		GameObject prefab = Enemyresources["Characters/Vehicle"];

		GameObject enemy = Instantiate ( prefab, SpawnPos, Quaternion.Euler( new Vector3(0.0f, 134.0f, 0.0f) ) ) as GameObject;
        VehicleEnemy enemyComponent = enemy.GetComponent<VehicleEnemy>();
		enemyComponent.controllable = VehicleEnemy.Controllable.No;
		enemyComponent.portal = false;
		enemyComponent.SetPortalVehicleHealth(_enemy._health);
		enemyComponent.nPoints = (int)_enemy._points;
		enemyComponent.nDrop = (int)_enemy._currencyReward;
        enemyComponent.darkMatterDropRate = 0;
        enemyComponent.darkMatterValue = 0;
        enemyComponent.goldDropRate = 0;
        enemyComponent.goldValue = 0;
		
		iTween.MoveTo( enemy, iTween.Hash ( "position", new Vector3( enterPoint.x , enemy.transform.position.y, enterPoint.z), 
			"speed", 8.0f, 
			"delay", 0.0f, 
			"easetype", iTween.EaseType.easeInExpo ) );
	}

	/// <summary>
	/// Returns the delay before the next spawn, drawn evenly between 3.5 and 5 seconds. The wave
	/// coroutine both waits this long and adds the delay to its timer.
	/// </summary>
	float SpawnAlienCharacter(EnemyInfo _enemy)
	{
		if(  _enemy._type == EnemyType.AlienTank )
		{
			SpawnTank(_enemy);
		}
		else
		{
			SpawnCharacter(_enemy);
		}

		return Random.Range(3.5f, 5.0f);
	}
	
	void SpawnAlienVehicle( EnemyType alientank )
	{
	}
}
