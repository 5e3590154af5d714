/*
 * Controls one monkey enemy: its movement targets, its status effects, its attacks, its health bar
 * and its death and reward drops. Start turns the inspector Distance presets into squared-distance
 * thresholds, creates the effect, grenade and health bar objects, and reads the patrol nodes. Each
 * frame, Update walks a fixed order of states, and pause, run-over, blown-up, death, love stun,
 * debuff and stun each end the frame early before patrol, grenade avoidance and targeting are
 * reached. Public ability methods set flags, timers or MonkeyPathing states that Update later
 * counts down and clears. MonkeyPathing does the actual moving and animating through its target
 * position and setters. FixedUpdate only handles the black-hole pull.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;
using MissionConstructs;

public class EnemyMonkey : Actor {
	/// <summary>
	/// Preset sizes that Start and ChargeOut map to concrete thresholds; presets not handled by a
	/// switch leave the field defaults in place.
	/// </summary>
	public enum Distance
    {
        None,
        VeryLow,
        Low,
        Normal,
        High,
        VeryHigh,
        Unlimited
    };

	/// <summary>
	/// Sent to the mission controller as an int when the enemy dies (Recruit 0, Trained 1, BlackOps
	/// 2).
	/// </summary>
	public enum EnemyClass {
		Recruit,
		Trained,
		BlackOps
	};

	/// <summary>
	/// Picks the attack: Grenadier throws m_Grenade, LaserEyes fires priv_laserEye through DoShoot.
	/// </summary>
	public enum MonkeyType {
		Grenadier,
		LaserEyes
	}
	
	/// <summary>
	/// Jaw bone found in Start whose forward axis is the facing used by HalfSpaceTest; it must
	/// exist once an unaware enemy sees a player.
	/// </summary>
	protected Transform m_FrontFacing;
	/// <summary>
	/// Compared against squared player distance, so 2500 means about 50 units; beyond it, an enemy
	/// outside fire range drops aggro unless AggroDistance is Unlimited.
	/// </summary>
	protected float m_fStopAggro = 2500;
	/// <summary>
	/// Field defaults that stay in effect when the matching Distance preset has no case in Start;
	/// all are compared with sqrMagnitude, so 850 means about 29 units.
	/// </summary>
	protected float m_FireDistance = 850;
	protected float m_AggroDistance = 500;
	protected float m_StopDistance = 350;
	public Transform m_AttackPoint;
	public GameObject m_HealthPivot;
	protected CombatManager m_Combat;
	protected RVOController rvo;
	protected float shake_amt;
	public GameObject poof;
	protected CameraFollow cam;
	protected Vector3 pos;
	/// <summary>
	/// Time.time at which the next timed attack may start; slow effects push it back and shootTime
	/// keeps the unslowed value.
	/// </summary>
	protected float next_shoot;
	public bool m_Attackable = true;
	
	public GameObject[] shoot_balls;
	public GameObject shoot_ball;
	public GameObject _player;
	public AudioSource gunAudio;
	public Transform weaponMesh;
	public Transform weaponHand;
	public GameObject hitEffect;
	protected Weapon weapon;
	protected Transform gunJoint;
	protected Transform gunHand;
	/// <summary>
	/// Set by the first DoShoot call and cleared by the second, so a laser attack needs two calls
	/// to fire.
	/// </summary>
	protected bool can_shoot;
	protected Vector3 last_player_pos;
	protected float m_Health;
	public float m_MaxHealth;
	public int xpValue;
	protected bool m_isAttacking;
	protected MonkeyPathing _epath;
	protected GameObject _material;
	protected GameObject _plane;
	protected bool inAttackMode;
	protected Player playerRef;
	protected Vector3 savedPosition;
	/// <summary>
	/// Marks the enemy as provoked; it forces aggro regardless of distance and skips the facing
	/// check until aggro is dropped.
	/// </summary>
	protected bool bHit;
	protected bool isPaused;
	public bool inPatrolPosition = true;
	/// <summary>
	/// Starts at 3 so that the first patrol node is picked on the first frame the enemy counts as
	/// in position.
	/// </summary>
	protected float pauseTimer = 3f;
	private bool isThrowing = true;
	private bool attacking = true;

	public GameObject patrolPath;
	protected List<GameObject> patrolPathList;
	protected bool inPatrol;
	public GameObject patrolPartner;
	protected Transform currentTarget;
	protected int nodeCounter;
	protected bool switchRoute;
	/// <summary>
	/// Counts time in the blown-up state; it ends after 4 s, or 6 s for a boss.
	/// </summary>
	protected float blownUpTimer;
	/// <summary>
	/// Drives the death sequence: rewards and blinking from 1.25 s, destruction requested from 2.5
	/// s.
	/// </summary>
	protected float diedTimer;
	protected bool inTower;
	public int darkMatterDropRate;
	public int darkMatterValue;
	public int goldDropRate;
	public int goldValue;
	public float damage;
	public float laserDamage;
	public Distance FiringDistance = Distance.Normal;
	public Distance AggroDistance = Distance.Normal;
	public Distance StoppingDistance = Distance.Normal;
	public Distance FireRate = Distance.Normal;
	public bool isCharging;

	//SHRINK
	protected float shrinkTimer;
	protected bool shrunk;
	protected GameObject model;
	
	//DIE BLINK
	protected bool blink;
	protected float blinkTimer;
	/// <summary>
	/// Ensures rewards drop only once during the death sequence.
	/// </summary>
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
	protected bool backingOut;
	
	/// <summary>
	/// Set by BlackHole; FixedUpdate then pulls the enemy toward blackHolePos, and Update turns off
	/// RVO avoidance.
	/// </summary>
	protected bool blackHole;
	/// <summary>
	/// False while the enemy is still being pulled sideways; true once it is within 0.3 of the
	/// point under the hole and starts sinking.
	/// </summary>
	protected bool holeInOne;
	protected Vector3 blackHolePos;
	
	protected float stoppedTime;
	protected Vector3 stoppedPos;
	
	protected bool searchOnce;

	private float m_ContinueTimer = 0;
	private float m_fTime;

	//effects variables
	public GameObject slowEffect;
	protected GameObject priv_SlowEffect;
	public GameObject minimizerEffect;
	protected GameObject priv_MinEffect;
	public GameObject laserEyeEffect;
	protected GameObject priv_laserEye;
	public GameObject stunFX; //Special DJ Attack (Grenade)
	public GameObject priv_multiHeartFx;
	public GameObject priv_singleHeartFx;
	public GameObject priv_axeFX;
	protected float axeTimer;
	
	//COIL FX
	public GameObject coilFX;
	protected GameObject priv_coilFX;
	protected bool shocked;
	protected float shockTimer;
	protected bool axed;
	
	protected float m_fMinFireRate;
	protected float m_fMaxFireRate;

	//Original position of the enemy.
	protected Vector3 m_SavedPosition;

	protected GameObject shadow;
	protected Vector3 shadowOrigPos;
	public GameObject modelRoot;
	
	protected Vector3 healthPivOrigPos;
	
	public SkinnedMeshRenderer modelMesh;
	public GameObject attachmentDrop;
	
	private float runOverTimer;
	
	public GameObject m_GrenadePrefab;
	private Grenade m_Grenade;
	/// <summary>
	/// Checked by the grenade-avoidance branch; while true, Update ends right there.
	/// </summary>
	private bool isAvoiding = false;
	private bool bTutorial;
	public GameObject m_GrenadeAttach;

	//LASER EYES
	private float laserTimer;
	/// <summary>
	/// True from the shot set up in DoShoot until the 1.2 s laser sequence in Update finishes.
	/// </summary>
	private bool laserActive = false;
	/// <summary>
	/// True after fleeing a grenade; it suppresses the facing check and is cleared once the path
	/// target is more than 15 units away.
	/// </summary>
	private bool moving;
	public bool isBoss;

	//shock variables
	protected float stunTimer;
	protected GameObject moveableModel;

	public int JumpPointIndex = 0;

	//idle movement variables
	private float moveTimer = 0.0f;
	public int nPoints = 0;
	public int nDrop = 0;

	private NNInfo node;

	//sounds
	public AudioSource m_MonkeySound;
	public AudioSource m_GrenadeSound;

	private float m_fLastMonkeySound = 0;
	private float m_fLastGrenadeSound = 0;
	public EnemyClass enemyType = EnemyClass.Recruit;
	public MonkeyType monkeyType;
	
	/// <summary>
	/// Empties the patrol list created in Start; Start must have run, or patrolPathList is still
	/// null here.
	/// </summary>
	void OnDestroy()
	{
		patrolPathList.Clear();
		patrolPathList.TrimExcess();
	}

	/// <summary>
	/// Pauses the pathing component together with this script, and stops or allows its movement.
	/// </summary>
	public virtual void SetPause(bool _isPaused)
	{
		isPaused = _isPaused;
		_epath.SetPause(_isPaused);
		if(_isPaused)
			_epath.canMove = false;
		else
			_epath.canMove = true;
	}

	/// <summary>
	/// Lets the enemy close in to a squared distance of 50, about 7 units, before it stops.
	/// </summary>
	public virtual void ChargeIn()
	{
		if(m_Attackable)
		{
			isCharging = true;
			m_StopDistance = 50;
		}
	}

	/// <summary>
	/// Only Normal and Unlimited stopping presets are reset; Unlimited roots the enemy in place
	/// with movement and RVO off, as Start does.
	/// </summary>
	public virtual void ChargeOut()
	{
		if(m_Attackable)
		{
			switch(StoppingDistance)
			{
			case Distance.Normal:
					m_StopDistance = 10;
				break;
			case Distance.Unlimited:
				_epath.canMove = false;
				_epath.canSearch = false;
				GetComponent<RVOController>().height = transform.position.y + 7.38f;
				GetComponent<RVOController>().locked = true;
				GetComponent<RVOController>().enabled = false;
				break;
			}
			isCharging = false;
		}
	}
	
	/// <summary>
	/// Calls order matters: m_AttackPoint, m_HealthPivot, m_GrenadePrefab and the "RB_Idle",
	/// "Shadow" and "jionts_gp/root_jt" children are read unchecked, and MonkeyPathing must be
	/// present before the Distance switches, which touch _epath.
	/// </summary>
	private void Start() {
		base.Start();
		m_fStoppingTimer = Random.Range(5f, 6f);

		//Identify the front facing bone/transform
		Transform[] aBoneTransforms = GetComponentsInChildren<Transform>();

		// Scans every child transform; if several share the jaw name, the last one wins.
		foreach(Transform rTransform in aBoneTransforms)
		{
			if(rTransform.name == "c_jaw_jt")
			{
				m_FrontFacing = rTransform;
			}				
		}

		// Ability effects are only created for attackable enemies outside a tower; the ability
		// methods guarded the same way rely on this.
		if(!inTower && m_Attackable) {
			priv_SlowEffect = (GameObject) Instantiate(slowEffect);
			priv_SlowEffect.name = "TimeBombEffect";
			priv_SlowEffect.SetActive(false);
			priv_MinEffect = (GameObject) Instantiate(minimizerEffect);
			priv_MinEffect.name = "MinimizerEffect";
			priv_MinEffect.SetActive(false);
			priv_coilFX = (GameObject)Instantiate(coilFX);
			priv_coilFX.name = "CoilHitFX";
			priv_coilFX.SetActive(false);
			stunFX.SetActive(false);
		}
		priv_laserEye = (GameObject) Instantiate(laserEyeEffect); // laser Eyes from monkeys
		priv_laserEye.name = "LaserEyeEffect";
		priv_laserEye.transform.position = m_AttackPoint.transform.position;
		
		//health bar
		if(m_HealthBar == null && m_Attackable) {
			GameObject _hudcamera = GameObject.FindGameObjectWithTag("HUDCamera");
			if(!isBoss) {
				m_HealthBar = (GameObject)Instantiate((GameObject) Resources.Load("HUD/EnemyHUD"));
			} else {
				m_HealthBar = (GameObject)Instantiate((GameObject) Resources.Load("HUD/CommanderHUD"));
			}
			
			m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
			
			healthPivOrigPos = m_HealthPivot.transform.position;
			
			m_HealthBar.GetComponent<UIFollowTarget>().target = m_HealthPivot.transform;
			m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
			m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = _hudcamera.GetComponent<Camera>();
			m_HealthBar.transform.parent = _hudcamera.transform;
			m_HealthBar.name = transform.name + " Health Bar";
		} 
		
		m_Health = m_MaxHealth;
		m_Combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		m_Grenade = ((GameObject)Instantiate(m_GrenadePrefab)).GetComponent<Grenade>();
		if(monkeyType == MonkeyType.Grenadier)
		{
			m_Grenade.transform.position = m_GrenadeAttach.transform.position;
			m_Grenade.transform.parent = m_GrenadeAttach.transform;
		}
		
		// A fade time of zero makes the block below hide the bar at once; it only reappears once
		// damage or aggro sets the fade time above zero.
		m_fHealthFadeOut = 0.0f;
		
		if(m_HealthBar != null) {
			if(m_fHealthFadeOut > 0.0f) {
				if(!m_HealthBar.gameObject.activeSelf) {
					m_HealthBar.gameObject.SetActive(true);
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
				}
				m_fHealthFadeOut -= Time.deltaTime;
			} else if(m_HealthBar != null) {
				m_HealthBar.gameObject.SetActive(false);
			}
		}

		// Staggers the first attack by 0.5 to 2 s so that enemies spawned together do not fire in
		// step.
		next_shoot = Time.time + (Random.Range(0.5f, 2f));
		shootTime = next_shoot;

		rvo = GetComponent<RVOController>();

		poof = GameObject.Find("Poof");
		cam = Camera.main.gameObject.GetComponent<CameraFollow>();
		
		model = transform.FindChild("RB_Idle").gameObject;
		modelMesh = model.GetComponentInChildren<SkinnedMeshRenderer>();

		if (m_Attackable) {
			input.onTouchStart += OnTouchStart;
		}

		_epath = gameObject.GetComponent<MonkeyPathing>();

		//get fire distance
		switch(FiringDistance)
		{
		// Squared-distance thresholds: 1050, 1500 and 2250 equal roughly 32, 39 and 47 units.
		case Distance.Normal:
			m_FireDistance = 1050;
			break;
		case Distance.High:
			m_FireDistance = 1500;
			break;
		case Distance.VeryHigh:
			m_FireDistance = 2250;
			break;
		}
		
		
		//get aggro distance
		switch(AggroDistance)
		{
		// Squared thresholds: 450 is about 21 units, 1000 about 32 and 2250 about 47.
		case Distance.Normal:
			m_AggroDistance = 450;
			break;
		case Distance.High:
			m_AggroDistance = 1000;
			break;
		case Distance.VeryHigh:
			m_AggroDistance = 2250;
			break;
		}

		//get stop distance
		switch(StoppingDistance)
		{
		// Grenadiers stop at a squared distance of 250, about 16 units; laser monkeys close in to
		// 50, about 7 units.
		case Distance.Normal:
			if(monkeyType == MonkeyType.Grenadier) {
				m_StopDistance = 250;
			} else {
				m_StopDistance = 50;
			}
			break;
		case Distance.High:
			m_StopDistance = 1000;
			break;
		// 100000 squared is about 316 units, so the enemy is always inside its stop range;
		// movement and RVO are turned off and the pathing height is fixed.
		case Distance.Unlimited:
			m_StopDistance = 100000;
			_epath.canMove = false;
			_epath.canSearch = false;
			GetComponent<RVOController>().height = transform.position.y + 7.38f;
			GetComponent<RVOController>().locked = true;
			GetComponent<RVOController>().enabled = false;
			break;
		}
		
		// Runs the grenade setup after this frame ends, so a damage value given through
		// SetGrenadeDamage before then is the one passed.
		StartCoroutine(SetupGrenade());

		//Patrol setup
		patrolPathList = new List<GameObject>();
		// Each direct child of patrolPath becomes a node in order. The current target starts as
		// the enemy itself, so the first in-position check passes at once.
		if(patrolPath != null) {
			foreach(Transform t in patrolPath.transform) {
				patrolPathList.Add(t.gameObject);
			}
			currentTarget = transform;
			inPatrol = true;
		}
		shadow = transform.FindChild("Shadow").gameObject;
		shadowOrigPos = shadow.transform.position;
		
		modelRoot = model.transform.FindChild("jionts_gp").transform.FindChild("root_jt").gameObject;
	}
	
	public float GetMaxHealth()
	{
		return m_MaxHealth;
	}

	/// <summary>
	/// Updates the grenade's own int damage as well as the float kept here; the value is truncated,
	/// so 12.9 becomes 12.
	/// </summary>
	public void SetGrenadeDamage(float _damage)
	{
		if(m_Grenade != null)
		{
			damage = _damage;
			m_Grenade.damage = (int)_damage;
		}
	}
	
	IEnumerator SetupGrenade()
	{
		yield return new WaitForEndOfFrame();

		m_Grenade.SetasEnemy(this.gameObject, damage);
	}
	
	/// <summary>
	/// Activates the grenade at this enemy's own position instead of at a player.
	/// </summary>
	public void DropGrenade()
	{
		m_Grenade.EnemyActivate(this.gameObject, m_GrenadeAttach);
	}
	
	/// <summary>
	/// Tells the pathing component to play the throw and sends the grenade toward the current
	/// player; nothing happens without a player.
	/// </summary>
	public void ThrowGrenade()
	{
		if(_player != null)
		{
			if(m_GrenadeSound != null)
			{
				m_GrenadeSound.Play();
			}
			_epath.SetThrow(true);
			m_Grenade.EnemyActivate(_player, m_GrenadeAttach);
		}
	}
	
	/// <summary>
	/// Reached by SendMessage from area aggro; patrolling enemies ignore it.
	/// </summary>
	protected void AggroClosest()
	{
		if(!inPatrol)
		{
			bHit = true;
		}
	}
	
	/// <summary>
	/// Only takes effect while the axe effect is not already active; Update clears axed after 4 s,
	/// so repeat hits inside that window do nothing.
	/// </summary>
	public void Axed(int damage) {
		
		if(m_Attackable && !inTower && !axed && priv_axeFX != null) {
			TakeGrenadeDamage(damage);
			
			priv_axeFX.transform.position = transform.position;
			priv_axeFX.SetActive(true);
			axed = true;
		}
	}
	
	public void AxedDirection(Vector3 forDir) {
		if(priv_axeFX != null) {
			priv_axeFX.transform.forward = forDir;
		}
	}

	/// <summary>
	/// The 150 damage is dealt only while shocked is false, but the coil effect is moved 2 units
	/// above the enemy and restarted on every call.
	/// </summary>
	public void SetShocked() {
		
		if(!shocked) {
			TakeDamage(150);
		}

		shocked = true;
		priv_coilFX.transform.position = transform.position + new Vector3(0f, 2f, 0f);
		priv_coilFX.SetActive(true);
		shockTimer = 0.0f;
	}

	/// <summary>
	/// The cast comes before the division, so integer division applies: 125.7 max health gives 125
	/// / 2 = 62 damage. Update ends the run-over state after 2.5 s.
	/// </summary>
	public void RunOver() {
		TakeDamage(((int) m_MaxHealth / 2));
		runOverTimer = 0.0f;
		_epath.SetRunOver(true);
	}

	/// <summary>
	/// Only flags the debuff on the pathing component; while it is active, Update returns right
	/// after the patrol step.
	/// </summary>
	public void Gravitate(int damage) {
		
		if(m_Attackable && !inTower && !isBoss) {
			_epath.SetDebuff(true);
			savedPosition = transform.position;
		}
	}
	
	public void LoveStun(int damage) {

		if(m_Attackable && !inTower) {
			_epath.SetInLove(true);
		}
	}
	
	/// <summary>
	/// Roots the enemy with maxSpeed 0 for 6 s, and Update restores 7. Unlike TakeDamage, this
	/// damages without provoking the enemy or its neighbours.
	/// </summary>
	public void GasStun(int damage) {
		
		if(!isBoss && !inTower) {
			stunFX.SetActive(true);
			_epath.SetStunned(true);
			stunTimer = 0.0f;
			rvo.maxSpeed = 0;

			m_fHealthFadeOut = 3.0f;
			if(shrunk) {
				m_Health -= damage * 2;
			} else {
				m_Health -= damage;
			}
			if(m_HealthBar != null) {
				m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
				m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
			}
			StartCoroutine(Flash());
			CheckDeath();
		}
	}
	
	/// <summary>
	/// Tweens the model to half size over 2 s; while shrunk, every damage path doubles the damage,
	/// until Update restores the size after 10 s.
	/// </summary>
	public void Minimize(int damage) {
		
		if(!inTower && m_Attackable && !isBoss && m_Attackable && model != null) {
			iTween.ScaleTo(model, iTween.Hash("scale", new Vector3(0.5f, 0.5f, 0.5f), "time", 2f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
			shrunk = true;
			TakeDamage(damage);
			
			priv_MinEffect.SetActive(true);
			priv_MinEffect.transform.position = transform.position;
			priv_MinEffect.transform.parent = transform;
		}
	}
	
	/// <summary>
	/// Delays the next attack by 4 s and slows the pathing for 10 s; when that ends, Update resets
	/// next_shoot to the unslowed shootTime.
	/// </summary>
	public void TimeBombed(int damage) {
		
		if(!inTower && m_Attackable && !isBoss) {
			priv_SlowEffect.SetActive(true);
			priv_SlowEffect.transform.position = transform.position;
			priv_SlowEffect.transform.parent = transform;
			slowed = true;
			_epath.SetSlowed(true);
			next_shoot = next_shoot + 4.0f;
			TakeDamage(damage);
		}
	}

	public bool IsAttacking()
	{
		return inAttackMode;
	}
	
	public void SetPortalEnemyHealth(float maxHealth) {
		m_MaxHealth = maxHealth;
		m_Health = m_MaxHealth;
	}
	
	public void SetHealth(float amount) {
		m_Health = amount;
	}
	
	/// <summary>
	/// Central damage path: it shows the bar for 3 s, doubles damage when shrunk (40 becomes 80),
	/// refreshes the slider, flashes, checks for death, then provokes this enemy and anything
	/// within 10 units.
	/// </summary>
	protected void TakeDamage(int damage) {

		m_fHealthFadeOut = 3.0f;
		if(shrunk) {
			m_Health -= damage * 2;
		} else {
			m_Health -= damage;
		}
		if(m_HealthBar != null) {
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
		}
		StartCoroutine(Flash());
		CheckDeath();
		bHit = true;
		AggroArea(transform.position, 10f);
	}
	
	/// <summary>
	/// Keeps the target at the enemy's own height, so that FixedUpdate pulls it sideways first.
	/// </summary>
	protected void BlackHole(Vector3 abilityTarget) {
		
		if(!isBoss) {
			blackHole = true;
			blackHolePos = abilityTarget;
			blackHolePos.y = transform.position.y;
		}
	}

	/// <summary>
	/// This will call an Aggro method on all Enemies within radius of the location passed in.
	/// </summary>
	/// <param name="location">The location at which to start the radius search from.</param>
	/// <param name="radius">How big the radius is.</param>
	public void AggroArea(Vector3 location, float radius) {
		Collider[] cols = Physics.OverlapSphere(location, radius);
		foreach(Collider col in cols) {
			//if the collider is an enemy, aggro
			Enemy _enemy = col.GetComponent<Enemy>(); //grab the enemy c# base
			if(_enemy != null) { //make sure it isn't null
				_enemy.gameObject.SendMessage("AggroClosest"); //enemies don't inherit, so call "SendMessage"
			}
			
			EnemyGrenader _g = col.GetComponent<EnemyGrenader>();
			if(_g != null) {
				_g.gameObject.SendMessage("AggroClosest"); //enemies don't inherit, so call "SendMessage"
			}
		}
	}
	
	/// <summary>
	/// Greys the material for half a second, then sets it to black rather than back to a stored
	/// colour.
	/// </summary>
	protected IEnumerator Flash() {
		if(_material != null) {
			_material.renderer.material.color = Color.gray;
		}
		yield return new WaitForSeconds(0.5f);
		if(_material != null) {
			_material.renderer.material.color = Color.black;
		}
	}
	
	/// <summary>
	/// Reads m_HealthBar without a null check, so it relies on Start having created the bar, which
	/// it does for attackable enemies.
	/// </summary>
	protected void TakeLightningDamage(float damage) {
		if(m_Attackable) {
			if(shrunk) {
				m_Health -= damage * 2;
			}
			else {
				m_Health -= damage;
			}
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
			StartCoroutine(Flash());
			_epath.SetBlownUp(true);
			CheckDeath();
			bHit = true;
		}
	}
	
	protected void TakeGrenadeDamage(float damage) {
		if(m_Attackable) {
			// Raises the boss model's parent by 10 units; the blown-up timeout in Update lowers it
			// by 11.
			if(isBoss) {
				modelMesh.gameObject.transform.parent.position += new Vector3(0, 10f, 0);
			}
			if(shrunk) {
				m_Health -= damage * 2;
			}
			else {
				m_Health -= damage;
			}
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
			StartCoroutine(Flash());
			_epath.SetBlownUp(true);
			CheckDeath();
			bHit = true;
		}
	}

	
	public float CheckHealth() {
		return m_Health;
	}
	
	/// <summary>
	/// The death-status guard means the mission controller gets ReportDeath only once, even when
	/// several hits land after health reaches zero.
	/// </summary>
	public void CheckDeath() {
		if(m_Health <= 0 && !_epath.GetDeathStatus()) {
			_epath.SetHasDied(true);
			if(isBoss) {
				modelMesh.gameObject.transform.parent.position += new Vector3(0, 11f, 0);
			}
			if(m_HealthBar != null) {
				m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
			}
			m_fHealthFadeOut = 0.0f;
			GameObject missionController = GameObject.Find("MissionController");
			if(missionController != null)
				missionController.SendMessage("ReportDeath", (int)enemyType, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void SetInTower(bool state) {
		inTower = state;
	}
	
	/// <summary>
	/// Waits for the end of the frame so that the current frame's work finishes before the object
	/// goes; it removes the enemy from the combat manager first.
	/// </summary>
	protected IEnumerator DestroySelfImmediately() {
		yield return new WaitForEndOfFrame();
		StopAllCoroutines();
		m_Combat.RemoveEnemy(gameObject);
		Destroy(m_HealthBar);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Used by the death sequence in Update, which asks for it on each frame from 2.5 s, so the
	/// object goes about 1.2 s after that.
	/// </summary>
	protected IEnumerator DestroySelf() {
		yield return new WaitForSeconds(1.2f);
		StopAllCoroutines();
		//just in case, remove the enemy from the placement list
		m_Combat.RemoveEnemy(gameObject);
		Destroy(m_HealthBar);
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Resets the size and rvo enabled on touch up events.
	/// </summary>
	protected void OnTouchUp(Gesture gesture){
		rvo.enabled = true;
		shake_amt=0;
		transform.localScale = new Vector3(1,1,1);
	}

	/// <summary>
	/// Same cadence as a grenadier's throw, 7 to 10 s plus 4 if slowed, but it drops the grenade at
	/// its own feet instead of at a player.
	/// </summary>
	protected void DesperateShooting()
	{
		if(Time.time >= next_shoot && !isPaused)
		{
			next_shoot = Time.time + Random.Range(7f, 10f);
			shootTime = next_shoot;

			if(slowed) {
				next_shoot = next_shoot + 4.0f;
			}
			DropGrenade();
		}
		else if(can_shoot && !isPaused) {
				if(_epath.GetPause()) {
					_epath.SetFiringStatus(true);
				} else {
					_epath.SetFiringStatus(false);
				}
			DropGrenade();
		}
	}
	
	/// <summary>
	/// Rewards drop at blackHolePos, so this fits the black-hole death path, where FixedUpdate sets
	/// that position.
	/// </summary>
	protected void DieAndAwardRewards() {
		
		Vector3 dropPos = blackHolePos;
		
		m_Combat.SpawnAntiMatter(dropPos, darkMatterDropRate, darkMatterValue, false);
		m_Combat.SpawnGold(dropPos, goldDropRate, goldValue, false);
		
		if(weapon != null) {
			Animation _animation = weapon.GetComponentInChildren<Animation>();
			if(_animation != null) {
				Destroy(_animation.gameObject);
			}
		}
		StartCoroutine(DestroySelfImmediately());
	}
	
	/// <summary>
	/// Per fixed step: move 0.2 units toward the hole at 7.63 below its height, then sink 0.2 units
	/// a step once within 0.3. About 20 sinking steps give the 4-unit clearance, after which the
	/// hole is told to disappear and the enemy dies.
	/// </summary>
	protected virtual void FixedUpdate() {
		if(blackHole) {
			_epath.SetBlackHole(true);

			Vector3 dir = (transform.position - blackHolePos).normalized;
			Vector3 dirTooptm = (blackHolePos - transform.position).normalized;

			Vector3 blackOptm = blackHolePos;
			blackOptm.y -= 7.63f;

			if(!holeInOne) {
				transform.position += dirTooptm * 0.2f;
				transform.position = new Vector3(transform.position.x, blackHolePos.y - 7.63f, transform.position.z);
			
				if(Vector3.Distance(transform.position, blackOptm) < 0.3f) {
					holeInOne = true;
				}
			} else {
				transform.Translate(new Vector3(0f, -1f, 0f) * 0.2f);

				if(Vector3.Distance(transform.position, blackOptm) > 4f) {
					//kill the enemy once it reaches some clearance from its target destination in the air
					GameObject.Find("BlackHole").SendMessage("Disappear", SendMessageOptions.DontRequireReceiver);
					
					m_Health = 0;
					DieAndAwardRewards();
				}
			}
		}
	}
	
	protected virtual void Update() {
		// Pause overrides every other state and keeps the pathing component paused each frame.
		if(isPaused) {
			_epath.canMove = false;
			_epath.SetPause(true);
			return;
		}

		if(moveableModel == null) {
			moveableModel = GetComponentInChildren<TagScript>().gameObject;
		}

		// Only the shadow's height is kept from its current position; below, the shadow and health
		// pivot copy the root bone's x and z so they follow the animated body.
		if(shadow) {
			shadowOrigPos = shadow.transform.position;
			healthPivOrigPos = m_HealthPivot.transform.position;
		}
		
		if(modelRoot != null && shadow != null) {
			shadow.transform.position = new Vector3(modelRoot.transform.position.x, shadowOrigPos.y, modelRoot.transform.position.z);
			m_HealthPivot.transform.position = new Vector3(modelRoot.transform.position.x, healthPivOrigPos.y, modelRoot.transform.position.z);
		}

		if(blackHole) {
			GetComponent<RVOController>().enabled = false;
		}
		else {
			
			if(playerRef == null) {
				if(m_Combat.getNextPlayer() != null)
					playerRef = m_Combat.getNextPlayer().GetComponent<Player>();
			}

			// Shows the bar while the fade time is positive, counting it down with frame time; 3.0
			// keeps it up for about 3 s.
			if(m_HealthBar != null) {
				if(m_fHealthFadeOut > 0.0f) {
					if(!m_HealthBar.gameObject.activeSelf) {
						m_HealthBar.gameObject.SetActive(true);
						m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
						m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
					}
					m_fHealthFadeOut -= Time.deltaTime;
				} else if(m_HealthBar != null) {
					m_HealthBar.gameObject.SetActive(false);
				}
			}
			
			// While run over and alive, nothing else in Update runs; after 2.5 s, RVO and the
			// collider are turned back on.
			if(_epath.GetRunOver() && !_epath.GetDeathStatus()) {
				runOverTimer += Time.deltaTime;
				
				if(runOverTimer >= 2.5f) {
					_epath.SetRunOver(false);
					GetComponent<RVOController>().enabled = true;
					collider.enabled = true;
				}
				return;
			}
			
			if(shrunk && model != null) {
				shrinkTimer += Time.deltaTime;
				
				if(shrinkTimer >= 10.0f) {
					iTween.ScaleTo(model, iTween.Hash("scale", new Vector3(1.0f, 1.0f, 1.0f), "time", 2f, "delay", 0.0f, "easetype", iTween.EaseType.linear));
					shrinkTimer = 0.0f;
					shrunk = false;

					priv_MinEffect.transform.position = Vector3.zero;
					priv_MinEffect.transform.rotation = Quaternion.identity;
					priv_MinEffect.transform.parent = null;
					priv_MinEffect.SetActive(false);
				}
			}
			
			if(axed && priv_axeFX != null) {
				axeTimer += Time.deltaTime;
				
				if(axeTimer >= 4f) {
					priv_axeFX.transform.position = Vector3.zero;
					priv_axeFX.SetActive(false);
					axed = false;
					axeTimer = 0f;
				}
			}

			RaycastHit hit = default(RaycastHit);
			// While blown up, a downward ray on layer 8 keeps non-boss models 0.5 above the
			// ground. At the timeout, or on death, the model settles at 0.75, using the hit from
			// this frame's ray.
			if(_epath.GetBlownStatus()) {
				blownUpTimer += Time.deltaTime;

                if (!isBoss && UnityEngine.Physics.Raycast(modelRoot.transform.position, new Vector3(0f, -1f, 0f), out hit, 1000f, 1 << 8))
                {
                    moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, hit.point.y + .5f, moveableModel.transform.position.z);
                }

				float n = 4f;
				if(isBoss) {
					n = 6f;
				}
				
				if(blownUpTimer >= n || _epath.GetDeathStatus()) {
					_epath.SetBlownUp(false);
					blownUpTimer = 0.0f;
					
					if(isBoss) {
						modelMesh.gameObject.transform.parent.position += new Vector3(0, -11f, 0);
					} else {
						moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, hit.point.y + 0.75f, moveableModel.transform.position.z);
					}

				}
				return;
			}
			
			if(_epath.GetDeathStatus() && !_epath.GetBlownStatus()) {
				
				// The death sequence only advances once pathing has started one of these death
				// animations, so the timers begin with the animation.
				if(_epath.lastAnim == "Death" || _epath.lastAnim == "BlownDeath" || _epath.lastAnim == "DescendDeath") {
					diedTimer += Time.deltaTime;
					GetComponentInChildren<EnemyInput>().gameObject.collider.enabled = false;
					GetComponent<RVOController>().enabled = false;
					
					RaycastHit _hit;
                    if (!isBoss && UnityEngine.Physics.Raycast(modelRoot.transform.position, new Vector3(0f, -1f, 0f), out _hit, 1000f, 1 << 8))
                    {
                        moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, _hit.point.y + .75f, moveableModel.transform.position.z);
                    }
					
					if(diedTimer >= 1.25f) {
						if(!doOnce) {
							//DIE AND DROP
							//if you fell off the ledge or some other, non-ability way, give rewards
							if(!inTower) {
								Vector3 dropPos = _epath.GetFeetPosition() + new Vector3(0f, 0.45f, 0f);
								if(attachmentDrop != null) {
									attachmentDrop.transform.position = new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z);
									attachmentDrop.SetActive(true);
								}
								m_Combat.SpawnAntiMatter(dropPos, darkMatterDropRate, darkMatterValue, false);
								m_Combat.SpawnGold(dropPos, goldDropRate, goldValue, false);
							}
							doOnce = true;
						}

						// Toggles the mesh every 0.2 s to blink it until destruction.
						blinkTimer += Time.deltaTime;
						if(blinkTimer >= 0.2f) {
							this.modelMesh.gameObject.SetActive(blink);
							blink = !blink;
							blinkTimer = 0f;
						}
					}
					
					if(diedTimer >= 2.5f) {
						StartCoroutine(DestroySelf());
					}
				}
				return;
			}
			
			// Love stun timeline: many hearts from 0.6 s to 2 s, one heart from 3 s to 10 s, and
			// the stun ends at 10 s. Between 2 s and 3 s nothing changes.
			if(_epath.GetInLove() && priv_multiHeartFx != null && priv_singleHeartFx != null) {
				loveTimer += Time.deltaTime;
				
				if(loveTimer >= 0.6f && loveTimer < 2f) {
					priv_multiHeartFx.SetActive(true);
					priv_multiHeartFx.transform.position = transform.position;
					priv_multiHeartFx.transform.parent = transform;
				} else if(loveTimer >= 3f && loveTimer < 10f) {
					priv_multiHeartFx.transform.position = Vector3.zero;
					priv_multiHeartFx.transform.parent = null;
					priv_multiHeartFx.SetActive(false);
					
					priv_singleHeartFx.SetActive(true);
					priv_singleHeartFx.transform.position = transform.position + new Vector3(0f, 0.1f, 0f);
					priv_singleHeartFx.transform.parent = transform;
				} else if(loveTimer >= 10f) {
					priv_singleHeartFx.transform.position = Vector3.zero;
					priv_singleHeartFx.transform.parent = null;
					priv_singleHeartFx.SetActive(false);
					
					_epath.SetInLove(false);
					loveTimer = 0f;
				}
				return;
			}
			
			if(loveTimer != 0f) {
				loveTimer = 0f;
			}

			priv_laserEye.transform.position = m_AttackPoint.transform.position;
			
			// Laser timeline: the beam shows from 0.5 s to 1.0 s and sends laserDamage to the
			// target every frame in that window. At 1.2 s the enemy moves off to a random nearby
			// point and the laser resets.
			if(laserActive) {
				laserTimer += Time.deltaTime;
				
				priv_laserEye.transform.LookAt(priv_laserEye.GetComponent<EyeLaser>().target.transform);
				
				if(laserTimer <= 1.0f && laserTimer >= 0.5f) {
					if(!priv_laserEye.activeSelf) {
						gunAudio.Play();
					}
					priv_laserEye.SetActive(true);
					priv_laserEye.GetComponent<EyeLaser>().target.SendMessage("TakeDamage", laserDamage, SendMessageOptions.DontRequireReceiver);
				}
				
				if(laserTimer >= 1.2f) {
					_epath.rvocont.maxSpeed = 15;
					if(isBoss) {
						_epath.rvocont.maxSpeed = 7;
					}

					_epath.canMove = true;
					_epath.canSearch = true;
					_epath.SetPause(false);
					
					// The int overload of Random.Range excludes the maximum, so offsets run from
					// -10 to 9, scaled to -30 to 27 for non-bosses.
					float _x = Random.Range(-10, 10);
					float _z = Random.Range(-10, 10);
					
					Vector3 pathTarget;
					if(isBoss) {
						pathTarget = new Vector3(_x, 0, _z) + transform.position;
					} else {
						pathTarget = new Vector3(_x*3, 0, _z*3) + transform.position;
					}
					
					RaycastHit _hit;
					if(Physics.Raycast(transform.position, Vector3.Normalize(pathTarget - transform.position), out _hit, Vector3.Distance(pathTarget, transform.position))) {
						// If something on these layers blocks the way, the target is mirrored
						// through the current position: with the enemy at the origin and the
						// target at (20,0,0), it becomes (-20,0,0).
						if (_hit.collider.gameObject.layer == 9 || _hit.collider.gameObject.layer == 17 || _hit.collider.gameObject.layer == 24 || _hit.collider.gameObject.layer == 16)
						{
							pathTarget = transform.position - (pathTarget - transform.position);
						}
					}

					// Snaps the chosen point to the nearest pathfinding graph node; with no node
					// found, the enemy stays where it is.
					node = AstarPath.active.GetNearest(pathTarget);

					if(node.node != null)
					{
						_epath.target.position = node.clampedPosition;
					}
					else
					{
						_epath.target.position = transform.position;
					}

					_epath.SearchPath();
					_epath.SetLaserAttack(false);
					_epath.anim.Play("Idle");
					priv_laserEye.GetComponent<EyeLaser>().Disable();
					laserTimer = 0.0f;
					laserActive = false;
					node.RemoveReferences();
				}
			}
			
			
			//SLOW MO
			if(slowed) {
				slowTimer += (Time.deltaTime);
				
				if(slowTimer >= 10f) {
					priv_SlowEffect.transform.position = Vector3.zero;
					priv_SlowEffect.transform.rotation = Quaternion.identity;
					priv_SlowEffect.transform.parent = null;
					priv_SlowEffect.SetActive(false);
					Camera.main.audio.pitch = 1.0f;
					slowed = false;
					next_shoot = shootTime;
					slowTimer = 0.0f;
				}
			}

			// Patrol needs at least one node, since index 0 is read once the route flips. When a
			// partner is set, the enemy waits until that partner is also in position before moving
			// on.
			if(inPatrol && !m_isAttacking && !isPaused) {
				_epath.canMove = true;
				_epath.canSearch = true;

				if(_epath.rvocont != null)
				{
					_epath.rvocont.locked = false;
				}

				if(Vector3.Distance(transform.position, new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z)) <= 2.0f) {
					inPatrolPosition = true;
					if(patrolPartner != null) {
						if(patrolPartner.GetComponent<Enemy>().inPatrolPosition) {
							pauseTimer += Time.fixedDeltaTime;
							if(pauseTimer >= 3.0f) {
								// The index moves forward while it is below the last node. At the
								// end the route flips and the index steps back, so the route is
								// walked back to the first node.
								if(nodeCounter >= patrolPathList.Count - 1) {
									switchRoute = true;
								} else if(nodeCounter <= 0) {
									switchRoute = false;
								}
								
								if(!switchRoute) {
									currentTarget = patrolPathList[nodeCounter].transform;
									nodeCounter++;
								} else {
									currentTarget = patrolPathList[nodeCounter].transform;
									nodeCounter = Mathf.Max(nodeCounter - 1, 0);
								}
								
								_epath.target.position = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
								pauseTimer = 0.0f;
							}
						}
					} else {
						pauseTimer += Time.fixedDeltaTime;
						if(pauseTimer >= 3.0f) {
							// With three nodes, the counter makes the targets run 0, 1, 2, 1, 0,
							// 1, 2, and so on.
							if(nodeCounter >= patrolPathList.Count - 1) {
								switchRoute = true;
							} else if(nodeCounter <= 0) {
								switchRoute = false;
							}
							
							if(!switchRoute) {
								currentTarget = patrolPathList[nodeCounter].transform;
								nodeCounter++;
							} else {
								currentTarget = patrolPathList[nodeCounter].transform;
								nodeCounter = Mathf.Max(nodeCounter - 1, 0);
							}
							
							_epath.target.position = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
							pauseTimer = 0.0f;
						}
					}
				} else {
					inPatrolPosition = false;
				}
				_epath.RotateTowardsPlayer(Vector3.zero);
				_epath.SetPatrolStatus(true);
			} else {
				_epath.SetPatrolStatus(false);
				inPatrolPosition = true;
			}
			
			
			//DEBUFF
			if(_epath.GetDebuffStatus()) {
				return;
			}
			
			
			//STUNNED
			if(_epath.GetStunned()) {
				stunTimer += Time.deltaTime;
				if(stunTimer >= 6f) {
					stunFX.SetActive(false);
					_epath.SetStunned(false);
					stunTimer = 0.0f;
					rvo.maxSpeed = 7.0f;
				}
				return;
			}
			
			// While the enemy's own grenade is live and marked as about to explode, an enemy
			// within 15 units horizontally runs 15 units straight away from it, mirrored if
			// blocked, and skips attacking that frame.
			if(m_Grenade.isGrenadeActive())
			{
				m_fHealthFadeOut = 3.0f;
				if(!isAvoiding)
				{
					Vector3 grenadePos = m_Grenade.transform.position;
					grenadePos.y = this.transform.position.y;
					Vector3 enemyPos = transform.position;
					Vector3 enemyGrenade = enemyPos - grenadePos;
					float distance = enemyGrenade.magnitude;
					if(distance < 15f && m_Grenade.GetExplosionTime())
					{
						_epath.rvocont.maxSpeed = 15;
						if(isBoss) {
							_epath.rvocont.maxSpeed = 7;
						}

						m_isAttacking = false;
						_epath.canMove = true;
						_epath.canSearch = true;
						_epath.SetPause(false);

						Vector3 avoidPosition = (enemyGrenade.normalized * 15f) + transform.position;

						RaycastHit _hit;
						if(Physics.Raycast(transform.position, Vector3.Normalize(avoidPosition - transform.position), out _hit, Vector3.Distance(avoidPosition, transform.position))) {
							if (_hit.collider.gameObject.layer == 9 || _hit.collider.gameObject.layer == 17 || _hit.collider.gameObject.layer == 24 || _hit.collider.gameObject.layer == 16)
							{
								avoidPosition = transform.position - (avoidPosition - transform.position);
							}
						}


						_epath.target.position = avoidPosition;

						_epath.SearchPath();

						moving = true;
						attacking = false;
						return;
					}
				}
				else
				{
					return;
				}
			} else if(m_isAttacking) {
				// Grenadiers in attack mode chase the closest player at speed 10, or 5 for a boss.
				_player = m_Combat.GetClosestPlayer(transform.position); 
				
				if(_player != null && monkeyType == MonkeyType.Grenadier)
				{
					_epath.rvocont.maxSpeed = 10;
					if(isBoss) {
						_epath.rvocont.maxSpeed = 5;
					}
					_epath.target.position = _player.transform.position;
				}
				isAvoiding = false;
			} else {
				isAvoiding = false;
			}
			
			// The target is chosen again unless the enemy is attacking a living player, so an
			// attacking enemy stays on its target.
			if(!m_isAttacking || _player == null || _player.GetComponent<AstarAI>().GetDeathStatus()) {
				_player = m_Combat.GetClosestPlayer(transform.position); 
			}
			//simple checks - does it have a player set already
			if(_player != null) {
				Vector3 distV = _player.transform.position - transform.position; 
				float distToPlayer = distV.sqrMagnitude;
				float realdist = distV.magnitude;
				bool radar = false;
				
				//if it can attack or stealth is not enabled
				if((!m_isAttacking && !bHit) && m_Attackable && !moving && HalfSpaceTest(_player.transform.position, transform.position, m_FrontFacing.forward))
				{
					_epath.RotateTowardsPlayer(Vector3.zero);
					return;
				}
				// All thresholds here are squared: with aggro 450, a player 20 units away (400)
				// triggers aggro and one 22 units away (484) does not. Being hit triggers it at
				// any distance.
				if( (!m_isAttacking && distToPlayer < m_AggroDistance) || (!m_isAttacking && bHit)) {
					//in range and not attacking...if the player isnt in stealth mode	
					if(!playerRef.GetStealthStatus()) {						
						if(moving)
						{
							_epath.RotateTowardsPlayer(distV);
							if(Vector3.Distance(transform.position, _epath.target.position) > 15f)
							{
								moving = false;
							}
							attacking = true;
						}
						_epath.RotateTowardsPlayer(distV);
						m_fHealthFadeOut = 3.0f;
						
						//begin attackmode and set range checks
						if(CheckLineOfSight(realdist)) {
							m_isAttacking = true;

							if(m_MonkeySound != null)
							{
								float lapse = Time.time - m_fLastMonkeySound;

								// Limits the aggro sound to once every 10 s, with zero meaning it
								// has never played.
								if(m_fLastMonkeySound == 0 || (lapse) > 10)
								{
									m_fLastMonkeySound = Time.time;
									m_MonkeySound.Play();
								}
							}
						}
					}
				}
				
				if(m_isAttacking){
					inAttackMode = true;
					
					radar = CheckLineOfSight(realdist);

					_epath.RotateTowardsPlayer(distV);
					
					// Attack only happens inside fire range with a clear line of sight; otherwise
					// the enemy keeps facing the player.
					if(distToPlayer < m_FireDistance) {
						m_fHealthFadeOut = 3.0f;
						if(radar) {
							if(!playerRef.GetStealthStatus()) {
								playerRef.SetStealthStatus(false);
								// Too close: the enemy sets a target 10 units directly away from
								// the player. Setting the stop distance to 0 makes the next frame
								// take the else branch, which restores it to 50.
								if(distToPlayer < m_StopDistance) {
									_epath.SetPause(true);
									Vector3 backOff;
									Vector3 dir = (transform.position - _player.transform.position).normalized * 10;
									backOff = transform.position + dir;
									RaycastHit _hit;
									if(Physics.Raycast(transform.position, Vector3.Normalize(backOff - transform.position), out _hit, Vector3.Distance(backOff, transform.position))) {
										if (_hit.collider.gameObject.layer == 9 || _hit.collider.gameObject.layer == 17 || _hit.collider.gameObject.layer == 24 || _hit.collider.gameObject.layer == 16)
										{
											backOff = transform.position - (backOff - transform.position);
										}
									}
									_epath.target.position = backOff;
									_epath.SetPause(false);
									_epath.SearchPath();
									m_StopDistance = 0f;
								}
								else
								{
									_epath.SetPause(false);
									m_StopDistance = 50;
								}
								
								_epath.SetAttackingStatus(true);
								if(attacking) {
									if(Time.time >= next_shoot && !isPaused)
									{
										// Grenadiers throw every 7 to 10 s, 4 s later if slowed;
										// laser monkeys fire every 1 to 2 s, 10 s later if slowed.
										// After a timed call, the can_shoot branch runs on a later
										// frame, since DoShoot needs two calls to fire.
										if(monkeyType == MonkeyType.Grenadier)
										{
											next_shoot = Time.time + (Random.Range(7f, 10f));
											shootTime = next_shoot;
											
											if(slowed) {
												next_shoot = next_shoot + 4.0f;
											}

											ThrowGrenade();
										}
										else
										{
											next_shoot = Time.time + (Random.Range(1f, 2f));
											shootTime = next_shoot;
											
											if(slowed) {
												next_shoot = next_shoot + 10.0f;
											}
											
											DoShoot();
										}
									}
									else if(can_shoot && !isPaused) {
										if(monkeyType == MonkeyType.Grenadier)
										{
											if(_epath.GetPause()) {
												_epath.SetFiringStatus(true);
											} else {
												_epath.SetFiringStatus(false);
											}

											ThrowGrenade();
										}
										else
										{
											if(_epath.GetPause()) {
												_epath.SetFiringStatus(true);
											} else {
												_epath.SetFiringStatus(false);
											}

											DoShoot();
										}
									}
								}
							}
						} else {
							_epath.RotateTowardsPlayer(distV);
						}
					} else if(!AggroDistance.Equals(Distance.Unlimited) && distToPlayer > m_fStopAggro) {
						//if you get a certain distance away, he'll backout of wherever he is and reset. Don't want for AI.
						bHit = false;
						m_isAttacking = false;
						_epath.SetAttackingStatus(false);
						_epath.SetFiringStatus(false);
						_epath.SetLaserAttack(false);
						_epath.SetPause(true);
					}
				}
			}
		}
	}
	
	protected virtual float GetRandomRange() {
		return Random.Range(m_fMinFireRate, m_fMaxFireRate);
	}
	
	/// <summary>
	/// The distance between two unit vectors reaches 1 when the angle between them is 60 degrees or
	/// more, so this is true when the point lies outside a 120 degree cone ahead. A point at the
	/// same spot normalises to zero and also gives true.
	/// </summary>
	protected bool HalfSpaceTest(Vector3 testPoint, Vector3 pointonPlane, Vector3 vecNormal)
	{
		Vector3 dirToObject = (testPoint - pointonPlane).normalized;
		float dotResult = Vector3.Distance(dirToObject, vecNormal);
		if(dotResult >= 1.0f)
		{
			return true;
		}
		
		return false;
	}	
	
	/// <summary>
	/// Blocked only when the first thing hit, ignoring layer 17, is on layer 9 and closer than the
	/// player; any other hit, or no hit, counts as clear sight.
	/// </summary>
	protected bool CheckLineOfSight(float distance) {
		
		RaycastHit _hit;
        if (UnityEngine.Physics.Raycast(transform.position, (_player.transform.position - transform.position).normalized, out _hit, distance, ~(1 << 17)))
		{
			if (_hit.collider.gameObject.layer == 9)
				return false;
		}

		return true;
	}
	
	protected void OnTouchStart(Gesture gesture){
		TouchStarted();
	}
	
	/// <summary>
	/// Registers this enemy as a combat target when touched, unless it is already dying.
	/// </summary>
	public void TouchStarted(){
		if(!_epath.GetDeathStatus()) {
			GameObject.Find("Combat Manager").GetComponent<CombatManager>().AddTarget(gameObject);
		}
	}
	
	protected void DoShakeIn() {
		if(rvo.enabled)
			return;
	}
	
	/// <summary>
	/// The first call records the player's position 2 units higher and arms the shot. The second
	/// marks this enemy as an attacker, starts the laser on the current player for Update to run,
	/// and alerts everything within 50 units.
	/// </summary>
	protected virtual void DoShoot() {
		if(!can_shoot)
		{
			can_shoot = true;
			last_player_pos =  _player.transform.position;
			last_player_pos.y += 2;
			return;
		}
		
		m_Combat.AddEnemyAttacker(this.gameObject);
		
		can_shoot = false;
		_epath.SetLaserAttack(true);

		priv_laserEye.GetComponent<EyeLaser>().target = _player;
		laserActive = true;
		
		m_Combat.AggroArea(transform.position, 50f);
	}
}
