using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Enemy soldier and the base of the grenadier, commander and giant: health and its bar, damage
/// taken and the death with its drops through the CombatManager, aggro, firing and stopping
/// distances, line of sight and the status timers the subclasses run in their own Update. A plain
/// Enemy chases the closest ninja and shoots its Weapon at it.
/// </summary>
public class Enemy : Actor
{
	public enum Distance
	{
		Normal,
		High,
		VeryHigh,
		Unlimited
	};

	public PortalWave.EnemyType _EnemyType;

	protected Transform m_FrontFacing;
	protected float m_fStopAggro = 2500;
	protected float m_FireDistance = 850;
	protected float m_AggroDistance = 1000;
	protected float m_StopDistance = 550;
	public GameObject m_HealthPivot;
	protected CombatManager m_Combat;
	protected RVOController rvo;
	public GameObject poof;
	protected CameraFollow cam;
	protected float next_shoot;
	public bool m_Attackable = true;

	public GameObject _player;
	public AudioSource gunAudio;
	public Transform weaponMesh;
	protected Weapon weapon;
	protected bool can_shoot;
	protected float m_Health;
	public float m_MaxHealth = 100;
	public float damage = 10;
	protected bool m_isAttacking;
	protected EnemyPathing _epath;
	protected bool inAttackMode;
	protected Player playerRef;
	protected Vector3 savedPosition;
	protected bool bHit;
	protected bool isPaused;
	public bool inPatrolPosition = true;
	protected float pauseTimer = 3f;

	public GameObject patrolPath;
	protected List<GameObject> patrolPathList;
	protected bool inPatrol;
	public GameObject patrolPartner;
	protected Transform currentTarget;
	protected int nodeCounter;
	protected bool switchRoute;
	protected float blownUpTimer;
	protected float diedTimer;
	public bool inTower;
	public int darkMatterDropRate;
	public int darkMatterValue;
	public int goldDropRate;
	public int goldValue;
	public Distance FiringDistance = Distance.Normal;
	public Distance AggroDistance = Distance.Normal;
	public Distance StoppingDistance = Distance.Normal;
	protected Distance OrigAggroDist;
	public bool isCharging;
	public bool isBoss;
	public bool portal;

	//SHRINK
	protected float shrinkTimer;
	protected bool shrunk;
	protected GameObject model;

	//DIE BLINK
	protected bool blink;
	protected float blinkTimer;
	protected bool doOnce;

	//SLOW MO
	protected bool slowed;
	protected float slowTimer;
	protected float shootTime;

	//LOVE STUN
	protected float loveTimer;

	//GRAVITATE
	protected float m_fStoppingTimer;
	protected bool isStopped;
	protected bool blackHole;
	protected Vector3 blackHolePos;
	protected bool searchOnce;

	//effects
	public GameObject slowEffect;
	protected GameObject priv_SlowEffect;
	public GameObject minimizerEffect;
	protected GameObject priv_MinEffect;
	public GameObject stunFX;
	public GameObject priv_multiHeartFx;
	public GameObject priv_singleHeartFx;
	public GameObject priv_axeFX;
	protected float axeTimer;
	protected bool axed;

	//COIL FX
	public GameObject coilFX;
	protected GameObject priv_coilFX;
	protected bool shocked;
	protected float shockTimer;

	protected float m_fMinFireRate = 1.5f;
	protected float m_fMaxFireRate = 3.0f;

	protected GameObject shadow;
	protected Vector3 shadowOrigPos;
	public GameObject modelRoot;
	protected Vector3 healthPivOrigPos;
	public SkinnedMeshRenderer modelMesh;
	public GameObject attachmentDrop;

	protected float runOverTimer;
	protected float stunTimer;
	protected GameObject moveableModel;

	public int JumpPointIndex = 0;
	public int nPoints = 0;
	public int nDrop = 0;

	/// <summary>
	/// Set once the plain soldier has built its health bar, effects and distances on its first
	/// Update. The subclasses do that in their own Start and never run this Update.
	/// </summary>
	private bool m_bSetup;

	/// <summary>
	/// Setup shared by every enemy; the subclasses call it first from their own Start.
	/// </summary>
	protected void Start()
	{
		base.Start();
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
			m_Combat = combat.GetComponent<CombatManager>();
		rvo = GetComponent<RVOController>();
		_epath = GetComponent<EnemyPathing>();
		weapon = GetComponentInChildren<Weapon>();
		m_Health = m_MaxHealth;
		m_fStoppingTimer = 2.5f;
		OrigAggroDist = AggroDistance;
	}

	/// <summary>
	/// Health bar, effect copies, distances and patrol of the plain soldier.
	/// </summary>
	private void SetupSoldier()
	{
		m_bSetup = true;
		m_FrontFacing = transform;
		foreach(Transform t in GetComponentsInChildren<Transform>())
		{
			if(t.name == "c_head_ct")
				m_FrontFacing = t;
		}

		if(!inTower && m_Attackable)
		{
			priv_SlowEffect = MakeEffect(slowEffect, "TimeBombEffect");
			priv_MinEffect = MakeEffect(minimizerEffect, "MinimizerEffect");
			priv_coilFX = MakeEffect(coilFX, "CoilHitFX");
			if(stunFX != null)
				stunFX.SetActive(false);
		}

		if(m_HealthBar == null && m_Attackable && m_HealthPivot != null)
		{
			GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
			m_HealthBar = (GameObject)Instantiate(Resources.Load("HUD/EnemyHUD"));
			m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
			m_HealthBar.GetComponent<UIFollowTarget>().target = m_HealthPivot.transform;
			m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
			m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = hud.GetComponent<Camera>();
			m_HealthBar.transform.parent = hud.transform;
			m_HealthBar.name = transform.name + " Health Bar";
			m_HealthBar.SetActive(false);
		}
		m_fHealthFadeOut = 0.0f;

		if(Camera.main != null)
			cam = Camera.main.gameObject.GetComponent<CameraFollow>();
		Transform walk = transform.FindChild("AR_Walk");
		if(walk != null)
		{
			model = walk.gameObject;
			modelMesh = model.GetComponentInChildren<SkinnedMeshRenderer>();
		}

		if(m_Attackable && input != null)
			input.onTouchStart += OnTouchStart;

		switch(FiringDistance)
		{
			case Distance.Normal:	m_FireDistance = 850;	break;
			case Distance.High:		m_FireDistance = 1000;	break;
			case Distance.VeryHigh:	m_FireDistance = 2450;	break;
		}
		SetAggroDistance();
		switch(StoppingDistance)
		{
			case Distance.Normal:	m_StopDistance = 550;	break;
			case Distance.High:		m_StopDistance = 600;	break;
			case Distance.VeryHigh:	m_StopDistance = 700;	break;
			case Distance.Unlimited:
				// A pinned soldier neither moves nor searches, like the grenadier.
				m_StopDistance = 100000;
				_epath.canMove = false;
				_epath.canSearch = false;
				if(rvo != null)
				{
					rvo.height = transform.position.y + 7.38f;
					rvo.locked = true;
				}
				break;
		}

		// The weapon keeps the prefab's burst size; damage and the 14-unit range come from here.
		if(weapon != null)
			weapon.SetForEnemy(inTower, damage, weapon.fireRate);

		patrolPathList = new List<GameObject>();
		if(patrolPath != null)
		{
			foreach(Transform point in patrolPath.transform)
				patrolPathList.Add(point.gameObject);
			currentTarget = transform;
			inPatrol = true;
		}

		Transform shadowT = transform.FindChild("Shadow");
		if(shadowT != null)
		{
			shadow = shadowT.gameObject;
			shadowOrigPos = shadow.transform.position;
		}

		next_shoot = Time.time + Random.Range(0.5f, 2f);
		shootTime = next_shoot;
	}

	private GameObject MakeEffect(GameObject prefab, string fxName)
	{
		if(prefab == null)
			return null;
		GameObject fx = (GameObject)Instantiate(prefab);
		fx.name = fxName;
		fx.SetActive(false);
		return fx;
	}

	public virtual void ChargeIn()
	{
		if(m_Attackable)
		{
			isCharging = true;
			// While charging the squared stop range is 50, about 7 units.
			m_StopDistance = 50;
		}
	}

	public virtual void ChargeOut()
	{
		if(m_Attackable)
		{
			if(StoppingDistance == Distance.Normal)
				m_StopDistance = 550;
			isCharging = false;
		}
	}

	public void SetPause(bool _isPaused)
	{
		isPaused = _isPaused;
		if(_epath != null)
		{
			_epath.SetPause(_isPaused);
			_epath.canMove = !_isPaused;
		}
		if(_isPaused && weapon != null)
			weapon.CeaseFire();
	}

	public bool IsAttacking()
	{
		return inAttackMode;
	}

	public float CheckHealth()
	{
		return m_Health;
	}

	public void SetHealth(float amount)
	{
		m_Health = amount;
	}

	public void SetPortalEnemyHealth(float maxHealth)
	{
		m_MaxHealth = maxHealth;
		m_Health = m_MaxHealth;
	}

	public void SetDamage(float _damage)
	{
		damage = _damage;
		if(weapon != null)
			weapon.damage = _damage;
	}

	/// <summary>
	/// Turns AggroDistance into the squared distance Update compares against: 1000 is a radius of
	/// about 31.6 units, 1850 about 43, 2450 about 49.5.
	/// </summary>
	public void SetAggroDistance()
	{
		switch(AggroDistance)
		{
			case Distance.Normal:		m_AggroDistance = 1000;		break;
			case Distance.High:			m_AggroDistance = 1850;		break;
			case Distance.VeryHigh:		m_AggroDistance = 2450;		break;
			case Distance.Unlimited:	m_AggroDistance = 1000000;	break;
		}
	}

	/// <summary>
	/// Wakes every enemy whose touch collider lies within radius of location.
	/// </summary>
	public void AggroArea(Vector3 location, float radius)
	{
		Collider[] cols = Physics.OverlapSphere(location, radius);
		foreach(Collider col in cols)
		{
			EnemyInput ei = col.GetComponent<EnemyInput>();
			if(ei != null && ei.rootObject != null)
				ei.rootObject.SendMessage("AggroClosest", SendMessageOptions.DontRequireReceiver);
		}
	}

	protected void AggroClosest()
	{
		if(!inPatrol)
			bHit = true;
	}

	/// <summary>
	/// A tank ran the enemy over: half of max health, then it lies flat until the subclass's
	/// run-over timer lets it up.
	/// </summary>
	public void RunOver()
	{
		TakeDamage((int)m_MaxHealth / 2);
		runOverTimer = 0;
		_epath.SetRunOver(true);
	}

	/// <summary>
	/// Shrunk enemies take double damage. A hit shows the bar, makes the enemy hostile and wakes
	/// the enemies within 10 units.
	/// </summary>
	protected virtual void TakeDamage(int damage)
	{
		if(!m_Attackable || _epath == null || _epath.GetDeathStatus())
			return;
		m_fHealthFadeOut = 3.0f;
		m_Health -= shrunk ? damage * 2 : damage;
		UpdateHealthBar();
		CheckDeath();
		bHit = true;
		AggroArea(transform.position, 10f);
	}

	/// <summary>
	/// Blast damage: same as a hit, and the enemy is blown up.
	/// </summary>
	protected virtual void TakeGrenadeDamage(float damage)
	{
		if(!m_Attackable || _epath == null || _epath.GetDeathStatus())
			return;
		m_fHealthFadeOut = 3.0f;
		m_Health -= shrunk ? damage * 2 : damage;
		UpdateHealthBar();
		_epath.SetBlownUp(true);
		CheckDeath();
		bHit = true;
	}

	/// <summary>
	/// Tesla coil and static discharge. Damage lands on the first shock only; later calls restart
	/// the timer the subclass counts down.
	/// </summary>
	public void SetShocked()
	{
		if(!shocked)
			TakeDamage(150);
		shocked = true;
		shockTimer = 0.0f;
		if(priv_coilFX != null)
		{
			priv_coilFX.transform.position = transform.position + new Vector3(0f, 2f, 0f);
			priv_coilFX.SetActive(true);
		}
	}

	/// <summary>
	/// Gas projectile: stuns for 6 seconds and deals its damage without waking the neighbours.
	/// </summary>
	public void GasStun(int damage)
	{
		if(isBoss || inTower || _epath.GetDeathStatus())
			return;
		if(stunFX != null)
			stunFX.SetActive(true);
		_epath.SetStunned(true);
		stunTimer = 0.0f;
		if(rvo != null)
			rvo.maxSpeed = 0;
		m_fHealthFadeOut = 3.0f;
		m_Health -= shrunk ? damage * 2 : damage;
		UpdateHealthBar();
		CheckDeath();
	}

	private void UpdateHealthBar()
	{
		if(m_HealthBar != null)
		{
			UISlider bar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
			bar.sliderValue = m_Health / m_MaxHealth;
			bar.ForceUpdate();
		}
	}

	private void CheckDeath()
	{
		if(m_Health <= 0 && !_epath.GetDeathStatus())
		{
			m_Health = 0;
			_epath.SetHasDied(true);
			m_fHealthFadeOut = 0.0f;
			inAttackMode = false;
			m_isAttacking = false;
			if(weapon != null)
				weapon.CeaseFire();
			// The first mission's tutorial moves on with each kill while it asks for them.
			GameObject tutorialObj = GameObject.FindGameObjectWithTag("Tutorial");
			TutorialManager tutorial = tutorialObj != null ? tutorialObj.GetComponent<TutorialManager>() : null;
			if(tutorial != null && tutorial.hasStarted && tutorial.GetCurrentStep().m_Action == TutorialStep.TutorialAction.KillEnemy)
				tutorial.NextPage();
		}
	}

	/// <summary>
	/// Returns true when the angle between the plane normal and the direction to the point is 60
	/// degrees or more (the point is not in front of the enemy).
	/// </summary>
	protected bool HalfSpaceTest(Vector3 testPoint, Vector3 pointonPlane, Vector3 vecNormal)
	{
		Vector3 dirToObject = (testPoint - pointonPlane).normalized;
		return Vector3.Distance(dirToObject, vecNormal) >= 1.0f;
	}

	/// <summary>
	/// The ray ignores layer 17 and only a layer 9 collider blocks sight.
	/// </summary>
	protected bool CheckLineOfSight(float distance)
	{
		RaycastHit hit;
		if(Physics.Raycast(transform.position, (_player.transform.position - transform.position).normalized, out hit, distance, ~(1 << 17)))
		{
			if(hit.collider.gameObject.layer == 9)
				return false;
		}
		return true;
	}

	protected void OnTouchStart(Gesture gesture)
	{
		if(m_Combat != null && !_epath.GetDeathStatus())
			m_Combat.AddTarget(gameObject);
	}

	protected IEnumerator DestroySelfImmediately()
	{
		yield return new WaitForEndOfFrame();
		StopAllCoroutines();
		m_Combat.RemoveEnemy(gameObject);
		Destroy(m_HealthBar);
		Destroy(gameObject);
	}

	protected IEnumerator DestroySelf()
	{
		yield return new WaitForSeconds(1.2f);
		StopAllCoroutines();
		m_Combat.RemoveEnemy(gameObject);
		Destroy(m_HealthBar);
		Destroy(gameObject);
	}

	/// <summary>
	/// The first 2.5 seconds after spawning count as stopped, so the enemy does not path to the
	/// player at once.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if(isPaused)
			return;
		if(m_fStoppingTimer > 0)
		{
			m_fStoppingTimer -= Time.fixedDeltaTime;
			isStopped = true;
		}
		else
		{
			isStopped = false;
		}
	}

	/// <summary>
	/// Takes two calls to fire, like the tanks: the first arms can_shoot, the next one shoots the
	/// weapon at the player and wakes the enemies within 50 units.
	/// </summary>
	protected virtual void DoShoot()
	{
		if(!can_shoot)
		{
			can_shoot = true;
			return;
		}
		can_shoot = false;
		m_Combat.AddEnemyAttacker(gameObject);
		_epath.SetFiringStatus(true);
		if(weapon != null)
		{
			weapon.target = _player.transform;
			weapon.isEnemy = true;
			weapon.Fire();
		}
		if(gunAudio != null)
			gunAudio.Play();
		m_Combat.AggroArea(transform.position, 50.0f);
	}

	/// <summary>
	/// The plain soldier: one state a frame in the order paused, run over, blown up, dead,
	/// stunned, then patrol and combat.
	/// </summary>
	protected void Update()
	{
		if(!m_bSetup)
			SetupSoldier();
		if(isPaused)
		{
			_epath.canMove = false;
			_epath.SetPause(true);
			return;
		}

		if(shadow != null && modelRoot != null)
			shadow.transform.position = new Vector3(modelRoot.transform.position.x, shadowOrigPos.y, modelRoot.transform.position.z);

		if(playerRef == null && m_Combat.getNextPlayer() != null)
			playerRef = m_Combat.getNextPlayer().GetComponent<Player>();

		if(m_HealthBar != null)
		{
			if(m_fHealthFadeOut > 0)
			{
				if(!m_HealthBar.activeSelf)
				{
					m_HealthBar.SetActive(true);
					UpdateHealthBar();
				}
				m_fHealthFadeOut -= Time.deltaTime;
			}
			else
			{
				m_HealthBar.SetActive(false);
			}
		}

		if(shocked)
		{
			shockTimer += Time.deltaTime;
			if(shockTimer >= 1.0f)
			{
				shocked = false;
				if(priv_coilFX != null)
					priv_coilFX.SetActive(false);
				shockTimer = 0;
			}
		}

		if(_epath.GetRunOver() && !_epath.GetDeathStatus())
		{
			runOverTimer += Time.deltaTime;
			if(runOverTimer >= 2.5f)
			{
				_epath.SetRunOver(false);
				if(rvo != null)
					rvo.enabled = true;
				EnemyInput ei = GetComponentInChildren<EnemyInput>();
				if(ei != null && ei.collider != null)
					ei.collider.enabled = true;
			}
			return;
		}

		if(_epath.GetBlownStatus())
		{
			blownUpTimer += Time.deltaTime;
			if(blownUpTimer >= 2.5f || _epath.GetDeathStatus())
			{
				_epath.SetBlownUp(false);
				blownUpTimer = 0;
			}
			return;
		}

		if(_epath.GetDeathStatus())
		{
			if(_epath.lastAnim == "Death" || _epath.lastAnim == "BlownDeath")
				UpdateDeath();
			return;
		}

		if(_epath.GetStunned())
		{
			stunTimer += Time.deltaTime;
			if(stunTimer >= 6.0f)
			{
				if(stunFX != null)
					stunFX.SetActive(false);
				_epath.SetStunned(false);
				stunTimer = 0;
				if(rvo != null)
					rvo.maxSpeed = 7.0f;
			}
			return;
		}

		if(inPatrol && !m_isAttacking)
			UpdatePatrol();

		if(!m_isAttacking || _player == null || _player.GetComponent<AstarAI>().GetDeathStatus())
			_player = m_Combat.GetClosestPlayer(transform.position);
		if(_player == null)
		{
			if(weapon != null)
				weapon.CeaseFire();
			_epath.SetFiringStatus(false);
			return;
		}

		Vector3 playerVec = _player.transform.position - transform.position;
		float sqDistance = playerVec.sqrMagnitude;
		float distance = playerVec.magnitude;

		// An unalerted enemy whose back is to the player only turns.
		if(!m_isAttacking && !bHit && m_Attackable && HalfSpaceTest(_player.transform.position, transform.position, m_FrontFacing.forward))
		{
			_epath.RotateTowardsPlayer(Vector3.zero);
			return;
		}

		bool hidden = playerRef != null && playerRef.GetStealthStatus();
		if(!m_isAttacking && (sqDistance < m_AggroDistance || bHit) && !hidden)
		{
			_epath.RotateTowardsPlayer(playerVec);
			m_fHealthFadeOut = 3.0f;
			if(CheckLineOfSight(distance))
			{
				m_isAttacking = true;
				inPatrol = false;
				_epath.SetPatrolStatus(false);
			}
		}

		if(!m_isAttacking)
			return;

		inAttackMode = true;
		m_fHealthFadeOut = 3.0f;
		_epath.RotateTowardsPlayer(playerVec);
		if(sqDistance < m_FireDistance && CheckLineOfSight(distance) && !hidden)
		{
			if(playerRef != null)
				playerRef.SetStealthStatus(false);
			_epath.SetAttackingStatus(true);
			_epath.SetPause(sqDistance < m_StopDistance);
			if(sqDistance >= m_StopDistance && !isStopped)
				_epath.target.position = _player.transform.position;

			if(Time.time >= next_shoot)
			{
				next_shoot = Time.time + Random.Range(m_fMinFireRate, m_fMaxFireRate);
				shootTime = next_shoot;
				if(slowed)
					next_shoot += 4;
				DoShoot();
			}
			else if(can_shoot)
			{
				DoShoot();
			}
		}
		else if(sqDistance > m_fStopAggro && AggroDistance != Distance.Unlimited)
		{
			// Past the stop-aggro range the enemy gives up and waits where it is.
			bHit = false;
			m_isAttacking = false;
			inAttackMode = false;
			if(weapon != null)
				weapon.CeaseFire();
			_epath.SetAttackingStatus(false);
			_epath.SetFiringStatus(false);
			_epath.target.position = transform.position;
			_epath.SetPause(true);
		}
		else
		{
			// In aggro range but out of sight or fire range: chase.
			_epath.SetFiringStatus(false);
			_epath.SetPause(false);
			if(!isStopped)
				_epath.target.position = _player.transform.position;
		}
	}

	/// <summary>
	/// Drops the loot once 1.25 seconds into the death animation, blinks every 0.2 seconds and
	/// removes the enemy at 2.5 seconds.
	/// </summary>
	private void UpdateDeath()
	{
		diedTimer += Time.deltaTime;
		EnemyInput ei = GetComponentInChildren<EnemyInput>();
		if(ei != null && ei.collider != null)
			ei.collider.enabled = false;
		if(rvo != null)
			rvo.enabled = false;

		if(diedTimer >= 1.25f)
		{
			if(!doOnce)
			{
				if(!inTower)
				{
					Vector3 pos = _epath.GetFeetPosition() + new Vector3(0, 0.45f, 0);
					float rewardMultiplier = 1.0f;
					string levelName = Application.loadedLevelName;
					if(levelName.Contains("Level") && levelName.Split('-')[0] == "Level 1")
						rewardMultiplier = 1.5f;
					m_Combat.SpawnAntiMatter(pos, darkMatterDropRate, (int)(darkMatterValue * rewardMultiplier), false);
					m_Combat.SpawnGold(pos, goldDropRate, (int)(goldValue * rewardMultiplier), false);
				}
				doOnce = true;
			}

			blinkTimer += Time.deltaTime;
			if(blinkTimer >= 0.2f)
			{
				if(modelMesh != null)
					modelMesh.gameObject.SetActive(blink);
				blink = !blink;
				blinkTimer = 0;
			}
		}

		if(diedTimer >= 2.5f && diedTimer - Time.deltaTime < 2.5f)
			StartCoroutine(DestroySelf());
	}

	/// <summary>
	/// Walks the patrol nodes in order, waiting 3 seconds at each; at the last node the route
	/// starts over at the first.
	/// </summary>
	private void UpdatePatrol()
	{
		_epath.canMove = true;
		_epath.canSearch = true;
		_epath.SetPatrolStatus(true);
		if(patrolPathList.Count == 0)
			return;
		Vector3 flatTarget = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
		if(Vector3.Distance(transform.position, flatTarget) > 2f)
		{
			inPatrolPosition = false;
			return;
		}
		inPatrolPosition = true;
		if(patrolPartner != null && !patrolPartner.GetComponent<Enemy>().inPatrolPosition)
			return;
		pauseTimer += Time.deltaTime;
		if(pauseTimer >= 3)
		{
			currentTarget = patrolPathList[nodeCounter].transform;
			nodeCounter = (nodeCounter + 1) % patrolPathList.Count;
			_epath.target.position = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
			pauseTimer = 0;
		}
	}
}
