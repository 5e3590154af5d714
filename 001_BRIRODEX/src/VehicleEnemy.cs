using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This is a virtual class used for differing enemy types (be they static like turrets or
/// moving, like an octopus).
/// </summary>
public class VehicleEnemy : Actor
{
    public enum Controllable
    {
        No = 0,
        Yes = 1
    }
    
    protected CombatManager m_Combat;
    protected RVOController rvo;
    protected float shake_amt;
    public GameObject poof;
    protected CameraFollow cam;
    protected Vector3 pos;
    protected float next_shoot;
    
    protected Weapon weapon;
    
    public GameObject _player;	
    public GameObject hitEffect;
    protected bool can_shoot;
    protected Vector3 last_player_pos;
    protected float m_Health;
    public float m_MaxHealth;
    public int xpValue;
    public float damageValue;
    protected float m_fStopAggro = 3800f;  
    protected float m_FireDistance = 5500f;
    protected float m_AggroDistance = 1500f;
    
    protected float m_StopDistance = 1000.0f;
    public bool m_Attackable = true;	
    protected bool m_isAttacking;

    protected EnemyPathing _epath;
    protected GameObject _material;
    protected GameObject _plane;
    protected bool inAttackMode;
    protected bool clicked;
    protected bool isDebuff;
    
    protected Vector3 savedPosition;
    protected bool bHit;
    
    private bool isPaused;
    private bool m_Dead;
	private Player playerRef;
	
    public Controllable controllable = Controllable.Yes;
	public int darkMatterDropRate;
    public int darkMatterValue;
    public int goldDropRate;
    public int goldValue;
    public GameObject explosion;
    private GameObject fusionexpl;
    private GameObject turret;
    public bool portal;
    public GameObject m_ControlTank;
	public AudioSource m_TankExplosion;
	public int nPoints;
	public int nDrop;

	public GameObject priv_axeFX;	// Holds the axed effect
	private bool axed;				// if frozen already
	private float axeTimer;			// time before turning back to being able to be axed
	public string TankEra;			// saves that era of the tank

    /// <summary>
    /// Sets up variables used to keep track of an enemy.
    /// </summary>
    private void Start()
    {
        base.Start();

        if (m_HealthBar == null && m_Attackable)
        {
            GameObject Hud = GameObject.FindGameObjectWithTag("HUDCamera");
            m_HealthBar = (GameObject)GameObject.Instantiate(Resources.Load("HUD/EnemyHUD"));
            m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
            m_HealthBar.GetComponent<UIFollowTarget>().target = transform.Find("HealthPivot");
            m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
            m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = Hud.GetComponent<Camera>();
            m_HealthBar.transform.parent = Hud.transform;
            m_HealthBar.name = transform.name + " Health Bar";
        }

        m_Health = m_MaxHealth;
        
        weapon = GetComponentInChildren<Weapon>();
        m_fHealthFadeOut = 0;
        
        // A random 0.5 to 2 second delay before the first shot, renewed after each shot. This
        // keeps groups of enemies from firing in unison.
        next_shoot = Time.time + UnityEngine.Random.Range(0.5f,2.0f);
        rvo = GetComponent<RVOController>();
        poof = GameObject.Find("Poof");
        cam = Camera.main.gameObject.GetComponent<CameraFollow>();
        
        if(m_Attackable)
        {
            // Only attackable enemies listen for touches; non-attackable ones also never create a
            // health bar.
            input.onTouchStart += OnTouchStart;
        }

        _material = transform.FindChild("Tank").gameObject;
        m_Combat       = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
        // The explosion is instantiated up front and kept inactive, so Explode only has to move
        // and enable it.
        fusionexpl = (GameObject)GameObject.Instantiate(explosion);
		fusionexpl.name = "TankExpl";
		fusionexpl.SetActive(false);
		turret = transform.GetComponentInChildren<TagScript>().gameObject;
		
		// The takeover tank is created at the origin and disabled half a second later in
		// SetupControllableTank. This leaves its own Start time to run before it is hidden until
		// death.
		m_ControlTank = (GameObject)GameObject.Instantiate(Resources.Load("Vehicle_Controllable"), new Vector3(0.0f, 0.0f, 0.0f), transform.rotation);
		m_ControlTank.GetComponent<VehicleControl>().TankEra = TankEra;
		StartCoroutine(SetupControllableTank());
    }

	private IEnumerator SetupControllableTank() {
		yield return new WaitForSeconds(0.5f);
		m_ControlTank.SetActive(false);
	}
    
    //returns if the unit has entered attack mode
    public bool IsAttacking()
    {
        return inAttackMode;
    }
    
    public float GetMaxHealth()
    {
        return m_MaxHealth;
    }

    public void setClick(bool state)
    {
        clicked = state;
    }
    
    /// <summary>
    /// Used when the unit receives some sort of damage from an external source.
    /// </summary>
    protected void TakeDamage(int damage)
    {
        // Portal vehicles ignore all damage; their health is set through SetPortalVehicleHealth.
        // Health is not clamped and may go below zero.
        if (portal == false) {

			m_fHealthFadeOut = 3f;
			m_Health -= damage;
            m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health / m_MaxHealth;

			CheckDeath();
			
			// Being hit makes an idle enemy target the closest player, even out of aggro range.
			if(!m_isAttacking)
			{
				_player = m_Combat.GetClosestPlayer(transform.position);
				m_isAttacking = true;
				
				m_fHealthFadeOut = 3f;
			}
        }
    }

    /// <summary>
    /// Controls the game's pause state.
    /// </summary>
   	/// <param name="_isPaused">
    /// A <see cref="bool"/>
    /// </param>
    public void SetPause(bool _isPaused)
    {
        isPaused = _isPaused;
        GetComponent<VehiclePatrol>().pause(_isPaused);
    }
	
	/// <summary>
    /// Allows us to set the point of ownership for a vehicle encountered at a point of ownership below the actual portal.
	/// This way a player can own a given total of parts for a vehicle before the game challenges them, as intended.
    /// </summary>
    public void SetPortalVehicleHealth(float health)
    {
        m_MaxHealth = health;
        m_Health = m_MaxHealth;
    }
	
	protected IEnumerator Flash() 
	{
		_material.renderer.material.color = Color.white;
		yield return new WaitForSeconds(0.2f);
		_material.renderer.material.color = Color.gray;
	}

    /// <summary>
    /// Creates the explosion particle system when destroyed.
    /// </summary>
    public void Explode()
    {	
		fusionexpl.SetActive(true);
		fusionexpl.transform.position = new Vector3(transform.position.x, transform.position.y - 2, transform.position.z);
		// The explosion is unparented so it survives Destroy(gameObject) in DestroySelf.
		fusionexpl.transform.parent = null;
		fusionexpl.transform.rotation = Quaternion.identity;
		HideOnAnimFinish hide = fusionexpl.AddComponent<HideOnAnimFinish>();
		hide.m_Animation = fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>() as Animation;
		fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Play();
		hide.EnableAnimFinish();
    }
    
    protected void TakeLightningDamage(float damage)
    {
        if(portal == false) {
			m_fHealthFadeOut = 3f;
			m_Health -= damage;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health / m_MaxHealth;
	
			CheckDeath();
			
			if(!m_isAttacking) {
				_player = m_Combat.GetClosestPlayer(transform.position);
				m_isAttacking = true;
				m_fHealthFadeOut = 3f;
			}
		}
    }
    
    protected void TakeGrenadeDamage(float damage)
    {
        if(portal == false) {
			m_fHealthFadeOut = 3f;
			m_Health -= damage;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health / m_MaxHealth;

			CheckDeath();
			
			if(!m_isAttacking) {
				_player = m_Combat.GetClosestPlayer(transform.position);
				m_isAttacking = true;
				m_fHealthFadeOut = 3f;
			}
		}
    }
    
    protected void CheckDeath()
    {
        if(m_Health <= 0 && !m_Dead)
        {   
			m_Dead = true;
			// The sound source is detached before playing, so the clip keeps playing after the
			// tank is destroyed.
			m_TankExplosion.transform.parent = null;
			m_TankExplosion.Play();
            Explode();
            
            // The drop amount is scaled before truncation to int. For example, in a scene whose
            // name begins with "Level 1-", a goldValue of 7 gives 7 × 1.5 = 10.5, which becomes
            // 10. The two branches differ only in the flag, which is true when the tank dies below
            // y = 0.
            if (transform.position.y < 0.0) {
                float rate = 1.0f;
                string name = Application.loadedLevelName;
                if(name.Contains("Level"))
                {
                    var nameParts = name.Split('-');
                    Debug.Log(nameParts[0]);
                    if(nameParts[0] == "Level 1")
                    {
                        rate = 1.5f;
                    }
                }
                m_Combat.SpawnAntiMatter(transform.position, darkMatterDropRate, (int)((float)darkMatterValue * rate), true);
				m_Combat.SpawnGold(transform.position, goldDropRate, (int)((float)goldValue * rate), true);
            }
            else {
                float rate = 1.0f;
                string name = Application.loadedLevelName;
                if(name.Contains("Level"))
                {
                    var nameParts = name.Split('-');
                    Debug.Log(nameParts[0]);
                    if(nameParts[0] == "Level 1")
                    {
                        rate = 1.5f;
                    }
                }
                m_Combat.SpawnAntiMatter(transform.position, darkMatterDropRate, (int)((float)darkMatterValue * rate), false);
				m_Combat.SpawnGold(transform.position, goldDropRate, (int)((float)goldValue * rate), false);
            }
            
            // Destruction is deferred to a coroutine so the drops and explosion above finish this
            // frame first.
            StartCoroutine(DestroySelf());
        }
    }
    
    private void AggroClosest()
    {
    }
    
    protected IEnumerator DestroySelf()
    {
        // Waiting to the end of the frame lets the other scripts run this frame before the enemy
        // is removed. StopAllCoroutines also ends the 0.2-second SetupControllableTank coroutine
        // if it is still pending.
        yield return new WaitForEndOfFrame();
        StopAllCoroutines();
        m_Combat.RemoveEnemy(gameObject);
		
        // No takeover tank appears in battle mode; m_ControlTank then stays inactive and is never
        // destroyed here. Otherwise it is placed exactly where this tank died. Its original
        // position is set there too, so VehiclePathing will not turn it until it moves.
        if(m_Combat.GetComponent<BattleModeManager>() == null) {
	        if (controllable == Controllable.Yes) {
	        	m_ControlTank.transform.position = transform.position;
	        	m_ControlTank.transform.rotation = transform.rotation;
	        	m_ControlTank.gameObject.SetActive(true);
				m_ControlTank.GetComponent<VehiclePathing>().SetOrigPos(transform.position);
	        } else {
	        	m_ControlTank.transform.position = transform.position;
	        	m_ControlTank.transform.rotation = transform.rotation;
	        	m_ControlTank.gameObject.SetActive(true);
				m_ControlTank.GetComponent<VehiclePathing>().SetOrigPos(transform.position);
                m_ControlTank.GetComponent<VehicleControl>().SetControllable(false);
				m_ControlTank.transform.parent = null;
	        }
        }
        
        // The health bar is parented to the HUD camera, not to this tank, so it has to be
        // destroyed separately.
        Destroy(m_HealthBar);
        Destroy(gameObject);
        
    }

    protected void OnTouchUp(Gesture gesture)
    {
        shake_amt = 0.0f;
    }

	/// <summary>
    /// Applies axe damage and shows the frozen effect, if not already frozen.
    /// </summary>
	/// <param name="damage">
    /// A <see cref="System.Int32"/>
    /// </param>
    public void Axed(int damage)
    {
        // Axe damage goes through the grenade damage path. It lands only when the freeze effect
        // exists and the enemy is not already frozen, so repeated axes within 4 seconds do
        // nothing.
        if(!axed && priv_axeFX != null)
        {
			TakeGrenadeDamage(damage);
            priv_axeFX.transform.position = transform.position;
			priv_axeFX.SetActive(true);
            axed = true;
        }
    }

	/// <summary>
    /// Choose which way the tank faces when frozen
    /// </summary>
	/// <param name="forDir">
    /// A <see cref="Vector3"/>
    /// </param>
	public void AxedDirection(Vector3 forDir) {
        if(priv_axeFX != null) {
			priv_axeFX.transform.forward = forDir;
		}
    }

    /// <summary>
    /// Checks if the enemy has aggroed a player and calclates the distances between them to see if the enemy can
    /// fire upon that player. The enemy also rotates towards the target if it has aggroed it.
    /// </summary>
	protected virtual void Update()
    {
		// The first frame caches a Player for stealth checks. This is separate from _player, which
		// is the current target.
		if(playerRef == null) {
			playerRef = m_Combat.getNextPlayer().GetComponent<Player>();
		}

        // The health bar stays visible while the fade timer is above zero. Setting it to 3 keeps
        // the bar up for about three seconds after the last hit or sighting. The slider is
        // refreshed when the bar is re-shown, because it may have been hidden while health
        // changed.
        if(m_fHealthFadeOut > 0 && m_HealthBar != null)
        {
            if(!m_HealthBar.gameObject.activeSelf)
            {
                m_HealthBar.gameObject.SetActive(true);
                m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health / m_MaxHealth;
                m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
            }
            m_fHealthFadeOut -= Time.deltaTime;
        }
        else if(m_HealthBar != null)
        {
            m_HealthBar.gameObject.SetActive(false);
        }
		if (portal == false) {
			// Each freeze lasts 4 seconds. After that the effect is hidden and parked at the
			// origin, and Axed can apply again.
			if (axed && priv_axeFX != null) {
				axeTimer += Time.deltaTime;
				if (axeTimer >= 4f) {
					priv_axeFX.transform.position = Vector3.zero;
					priv_axeFX.SetActive(false);
					axed = false;
					axeTimer = 0.0f;
				}
			}
       		// The target is re-picked when idle, when it has been lost, or when it has died, so an
       		// attacking enemy switches to the next closest player.
       		if(!m_isAttacking || _player == null || _player.GetComponent<AstarAI>().GetDeathStatus())
       		{
       			_player = m_Combat.GetClosestPlayer(transform.position);
       		}
       		if(_player != null)
       		{
           		Vector3 forward_vec = _player.transform.position - transform.position;
           		float distSqr = forward_vec.sqrMagnitude;
           		float dist = forward_vec.magnitude;
           		bool line;
				
				// While idle, a player 60 degrees or more off the turret's forward is not noticed
				// at all. This returns before the aggro and attack checks for this frame.
				if(!m_isAttacking && m_Attackable && HalfSpaceTest(_player.transform.position, transform.position, turret.transform.forward))
				{
					RotateTowardsEnemy(Vector3.zero);
					return;
				}
				else if ((!m_isAttacking && distSqr < m_AggroDistance) || (!m_isAttacking && bHit))
				{
					if(!playerRef.GetStealthStatus())
					{
           				RotateTowardsEnemy(forward_vec);
						m_fHealthFadeOut = 3f;
	           			if(CheckLineOfSight(dist))
	           			{
	               			m_isAttacking = true;
	               			m_fHealthFadeOut = 3f;
	           			}
					}
					else 
					{
						RotateTowardsEnemy(Vector3.zero);
					}
				}
				else
				{
					if(!clicked)
					{
						GetComponent<VehiclePatrol>().pause(false);
					}
					m_fHealthFadeOut = 0f;
				}
				if(m_isAttacking)
           		{
					inAttackMode = true;
           			line = CheckLineOfSight(dist);
	           		RotateTowardsEnemy(forward_vec);
           
		            // Distances are compared squared, so the radii are roughly: aggro sqrt(1500) ≈
		            // 38.7, stop moving sqrt(1000) ≈ 31.6, fire sqrt(5500) ≈ 74.2 and drop aggro
		            // sqrt(3800) ≈ 61.6. Keep the fire radius above the drop-aggro radius, or an
		            // attacker out of range would never leave attack mode. A clicked enemy fires
		            // at any range.
		            if (distSqr < m_FireDistance || clicked)
		            {
		                m_fHealthFadeOut = 3f;
		                if (line)
		                {
		                    if (playerRef.GetStealthStatus() == false)
		                    {
		                        playerRef.SetStealthStatus(false);
		                        if (distSqr < m_StopDistance)
		                        {
		                            GetComponent<VehiclePatrol>().pause(true);
		                        }
		                        else
		                        {
		                            GetComponent<VehiclePatrol>().pause(false);
		                        }
		                        if ((Time.time >= next_shoot && !isPaused))
		                        {
		                            next_shoot = Time.time + UnityEngine.Random.Range(0.5f, 2.0f);
		                            DoShoot();
		                        }
		                        else if (can_shoot && !isPaused)
		                        {
		                            DoShoot();
		                        }
		                    }
		                }
		                else
		                {
		                    RotateTowardsEnemy(forward_vec);
		                }
		            }
		            else if (distSqr > m_fStopAggro)
		            {
		                GetComponent<VehiclePatrol>().pause(false);
		                bHit = false;
		                
		                m_isAttacking = false;
		                isPaused = false;
		            }
       		    }
        	}
		}
    }
	
	/// <summary>
	/// Returns true when the player is at least 60 degrees off the turret's forward. For two unit
	/// vectors the chord length is 2·sin(angle/2), which reaches 1 at 60 degrees; this relies on
	/// vecNormal being unit length, as transform.forward is.
	/// </summary>
	protected bool HalfSpaceTest (Vector3 testPoint, Vector3 pointonPlane, Vector3 vecNormal)
	{
		Vector3 vecTest = (testPoint - pointonPlane).normalized;
		float theta = Vector3.Distance(vecTest, vecNormal);
		
		if(theta >= 1)
		{
			return true;
		}
		
		return false;
	}
	
	public void RotateTowardsEnemy(Vector3 dir)
	{	
		if(dir == Vector3.zero) //use this to reset
		{
			Quaternion l_rot = turret.transform.localRotation;
            Quaternion backRot = Quaternion.identity;
            // The slerp factor is 10 times the frame time, e.g. 20% of the gap in a 0.02 s frame.
            // Zeroing x and z keeps only yaw, so the turret never tilts.
            l_rot = Quaternion.Slerp(l_rot, backRot, 10 * Time.deltaTime);
			Vector3 euler = l_rot.eulerAngles;
			euler.z = 0;
			euler.x = 0;
			l_rot = Quaternion.Euler(euler);
			turret.transform.localRotation = l_rot;
		}
		else //otherwise we are aiming at the player
		{	
	        Quaternion l_rot = turret.transform.rotation;
	        Quaternion rot = Quaternion.LookRotation(dir);
	        l_rot = Quaternion.Slerp(l_rot, rot, 10 * Time.deltaTime);
			Vector3 euler = l_rot.eulerAngles;
			euler.z = 0;
			euler.x = 0;
			l_rot = Quaternion.Euler(euler);
			turret.transform.rotation = l_rot;
		}
	}
    
    protected bool CheckLineOfSight(float distance)
    {
        RaycastHit l_hit;
        // The ray skips layer 17. Only a first hit on layer 9 blocks sight; no hit at all counts
        // as clear line of sight.
        if (Physics.Raycast(transform.position, (_player.transform.position - transform.position).normalized, out l_hit, distance, ~(1<<17)))
        {
            if (l_hit.collider.gameObject.layer == 9)   
            {
                return false;    
            }
        }
        
        return true;    
    }
    
    /// <summary>
    /// Occurs when the player clicks on the enemy. This method pushes that enemy onto the targeting Q
    /// present inside the Combat Manager.
    /// </summary>
    /// <param name="gesture">
    /// A <see cref="Gesture"/>
    /// </param>
    protected void OnTouchStart(Gesture gesture)
    {
        GetComponent<VehiclePatrol>().pause(true);
        GameObject.Find("Combat Manager").SendMessage("AddTarget",gameObject);
    }

    
    /// <summary>
    /// Used it the enemy detects the player while in the base movement mode (enemy's patroller script)
    /// to give the player a bit of warning that they are about to be attacked. 
    /// </summary>
    protected void DoShakeIn()
    {
        if(rvo.enabled){return;}
    }

    /// <summary>
    /// Creates a point light attack at the selected target.
    /// </summary>
    protected void DoShoot()
    {
        // A shot takes two passes. The first call only arms can_shoot and records the player's
        // position. The next call, usually the can_shoot branch in Update on the following frame,
        // actually fires.
        if(!can_shoot)
        {
            can_shoot = true;
            last_player_pos = _player.transform.position;
            return;
        }

        m_Combat.AddEnemyAttacker(this.gameObject);
        can_shoot = false;
		weapon.target = _player.transform;
		weapon.isEnemy = true;
		weapon.Fire();
		
		// Firing alerts other enemies within 50 units.
		m_Combat.AggroArea(this.transform.position, 50.0f);
    }
}
