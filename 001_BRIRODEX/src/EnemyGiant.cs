using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Boss giant that repeats a four-step cycle driven by sequencerTracker: 0 roars, 1 idles while
/// exposed to damage, 2 sweeps, 3 idles exposed again, then wraps back to 0.
/// </summary>
public class EnemyGiant : Enemy {

	/// <summary>
	/// Damage of the sweep, cast to int when sent to players and NPCs, so 300.7 would deal 300.
	/// </summary>
	public float _damage = 300f;
	/// <summary>
	/// Only blocks damage when bossGiant is also set. DoShoot clears it for the idle steps, and the
	/// idle timer in Update sets it again.
	/// </summary>
	public bool invicible = true;
	
	public GameObject sweepFX;
	private GameObject m_SweepFX;
	
	public GameObject roarFX;
	private GameObject m_RoarFX;
	
	
	/// <summary>
	/// Clears the pooled lists so nothing keeps references after the giant is gone. hitFXs is left
	/// null, so nothing may touch it after this.
	/// </summary>
	void OnDestroy(){
	
		Object.Destroy(_epath);
		
		patrolPartner = null;
		patrolPath = null;
		
		if(patrolPathList != null)
		{
			patrolPathList.Clear();
			patrolPathList.TrimExcess();
		}
		patrolPathList = null;
		
		hitFXs.Clear();
		hitFXs.TrimExcess();
		hitFXs = null;
	}
	
	/// <summary>
	/// Current step of the attack cycle. Only DoShoot reads it; the end of the roar, the sweep and
	/// the idle phase each advance it.
	/// </summary>
	private int sequencerTracker;
	private bool screamed;
	private bool sweeped;
	private float screamTime;
	private float idleTimer;
	private float sweepTimer = 0f;
	/// <summary>
	/// Makes the roar or sweep sound play once per attack. It is reset when that attack ends.
	/// </summary>
	private bool playSFXOnce = false;
	
	/// <summary>
	/// Shows or hides the breath effect. When hidden it is also parked far away at (999, 999, 999),
	/// so it cannot appear at its old spot.
	/// </summary>
	public void PlayBreath(bool state)
	{
		
		if(state)
		{
			m_RoarFX.transform.position = transform.position;
			m_RoarFX.transform.forward = transform.forward;
			m_RoarFX.SetActive(true);
		}
		else
		{
			m_RoarFX.transform.position = new Vector3(999f,999f,999f);
			m_RoarFX.SetActive(false);
		}
	}
	
	public GameObject hitFX;
	private List<GameObject> hitFXs;

	public bool superBoss = false;
	
	//Extended Start
	void Start () {
		// Perform base starter
		base.Start();
		
		// The giant fires every 5 to 6 seconds, not at the base class rate.
		m_fMinFireRate = 5f;
		m_fMaxFireRate = 6f;
		
		// The head bone defines the facing used by HalfSpaceTest. If no child has this name,
		// m_FrontFacing keeps its inherited value.
		foreach(Transform tran in base.GetComponentsInChildren<Transform>())
		{
			if(tran.name == "frstG_01_finalRig_c_head_ct_gp1")
			{
				m_FrontFacing = tran;
			}
		}
		
		hitFXs = new List<GameObject>();
		// Pool of four hit effects. At most four targets per roar or sweep get a visual; any extra
		// targets still take the effect.
		for(int i = 0; i < 4; ++i)
		{
			GameObject newHitFX = (GameObject)Instantiate(hitFX);
			newHitFX.name = "SwipeHitFX";
			hitFXs.Add(newHitFX);
			newHitFX.SetActive(false);
		}
		
		// The sweep and breath effects are made in a tower too, since the attacks there use them.
		m_SweepFX = (GameObject)Instantiate(sweepFX);
		m_SweepFX.name = "SweepFX"; 
		m_SweepFX.SetActive(false);
		
		m_RoarFX = (GameObject)Instantiate(roarFX);
		m_RoarFX.name = "RoarFX"; 
		m_RoarFX.SetActive(false);
		
		// If we're not in the tower, create the time fx
		if(!inTower && m_Attackable)
		{
			// Add the TimeBomb fx
			priv_SlowEffect =  (GameObject)Instantiate(slowEffect);
			priv_SlowEffect.name = "TimeBombEffect"; 
			priv_SlowEffect.SetActive(false);
			
			// Add the Minimizer fx
			priv_MinEffect =  (GameObject)Instantiate(minimizerEffect);
			priv_MinEffect.name = "MinimizerEffect"; 
			priv_MinEffect.SetActive(false);
			
			// Add the Gauntlet fx
			priv_coilFX =  (GameObject)Instantiate(coilFX);
			priv_coilFX.name = "CoilHitFX"; 
			priv_coilFX.SetActive(false);
			
			// Set the stun fx to hidden as well
			stunFX.SetActive(false);
		}
			// Create health bar
		if(m_HealthBar == null && m_Attackable)
		{
			GameObject HUDCamera = GameObject.FindGameObjectWithTag("HUDCamera");
			
			// Load the appropriate health bar
			if(!isBoss){
				m_HealthBar = (GameObject)Instantiate((GameObject)Resources.Load("HUD/EnemyHUD"));
			}
			else
			{
				m_HealthBar = (GameObject)Instantiate((GameObject)Resources.Load("HUD/CommanderHUD"));
			}
			
			// Retrieve the slider component
			m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>() as UISlider;
			
			healthPivOrigPos = m_HealthPivot.transform.position;
			
			// Update the health bar's target and the camera references
			m_HealthBar.GetComponent<UIFollowTarget>().target = m_HealthPivot.transform;
			m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
			m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = HUDCamera.GetComponent<Camera>();
			
			// Link the health bar to the gameplay hud
			m_HealthBar.transform.parent = HUDCamera.transform;
			m_HealthBar.name = transform.name + " Health Bar";
		}

		// Set the starting health of the enemy
		m_Health = m_MaxHealth;
		// The fade timer starts at zero, so the block below always hides the bar on the first
		// frame until the giant aggroes.
		m_fHealthFadeOut = 0f;
		
		// Determine the visibility of some UIComponents
		if(m_HealthBar != null)
		{
			if(m_fHealthFadeOut > 0)
			{
				if(!m_HealthBar.gameObject.activeSelf)
				{
					m_HealthBar.gameObject.SetActive(true);
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
				}
				
				m_fHealthFadeOut -= Time.deltaTime;
			}
			else if(m_HealthBar != null)
			{
				m_HealthBar.gameObject.SetActive(false);
			}
		}
		
			// The first shot can happen no sooner than 2.5 seconds after spawn.
			next_shoot = Time.time + 2.5f;
				shootTime = next_shoot;
			rvo = this.GetComponent<RVOController>();
			poof = GameObject.Find("Poof");
			cam = Camera.main.gameObject.GetComponent("CameraFollow") as CameraFollow;
			
			model = this.transform.FindChild("AR_Walk").gameObject;
		
			modelMesh = model.GetComponentInChildren<SkinnedMeshRenderer>();
		
			// Register the event delegate as attackable
			if(m_Attackable)
			{
				// Touch input is only hooked up for attackable giants.
				input.onTouchStart += OnTouchStart;
			}
			
			// Cache commonly used components
			m_Combat = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
			_epath = this.gameObject.GetComponent<GiantPathing>();
			
			// Maps the designer distance choice to world units. A value not listed here keeps the
			// inherited distance.
			switch(FiringDistance)
			{
			case Distance.Normal:
				m_FireDistance = 25.0f;
				break;
			case Distance.High:
				m_FireDistance = 1500.0f;
				break;
			case Distance.VeryHigh:
				m_FireDistance = 2450.0f;
				break;
			}
			
			switch(AggroDistance)
			{
			case Distance.Normal:
				m_AggroDistance = 30.0f;
				break;
			case Distance.High:
				m_AggroDistance = 1000.0f;
				break;
			case Distance.VeryHigh:
				m_AggroDistance = 2450.0f;
				break;
			}
			
			switch(StoppingDistance)
			{
			case Distance.Normal:
				m_StopDistance = 25.0f;
				break;
			case Distance.High:
				m_StopDistance = 600.0f;
				break;
			case Distance.VeryHigh:
				m_StopDistance = 700.0f;
				break;
			// An unlimited stopping distance makes the giant stationary: pathing and search are
			// off, and the RVO controller is locked at a fixed height above the spawn point.
			case Distance.Unlimited:
				m_StopDistance = 100000.0f;
				_epath.canMove = false;
				_epath.canSearch = false;
				GetComponent<RVOController>().height = transform.position.y + 7.38f;
				GetComponent<RVOController>().locked = true;
				break;	
			}
			
			patrolPathList = null;
			
			// Set the stop timer so the enemy doesn't immediately do stuff to the player
			m_fStoppingTimer = 2.5f;
			
			// Help it look grounded
			shadow = transform.FindChild("Shadow").gameObject;
			shadowOrigPos = shadow.transform.position;
			
  			if(bossMarker != null)
  				origMarkerPos = bossMarker.transform.position;
  			
   			modelRoot = model.transform.FindChild("frstG_01_finalRig_joints_gp").transform.FindChild("frstG_01_finalRig_root_jt").gameObject;
   			
   			// The giant starts in the boss idle animation until it first aggroes.
   			_epath.anim.Play("Idle");
   			_epath.SetBossIdle(true);
   			
   			// Saved so that tower logic can restore the aggro distance after each shot.
   			OrigAggroDist = AggroDistance;
   			
	}
	
	public override void ChargeIn()
	{
		;
	}
	
	public virtual void ChargeOut()
	{
		;
	}
	
	public void MuteIdle(bool state)
	{
		shadow.GetComponent<AudioSource>().mute = state;
	}
	
	public bool bossGiant;
	
	/// <summary>
	/// Ignores all damage while the boss is shielded. Damage only gets through during the idle
	/// steps of the cycle.
	/// </summary>
	protected override void TakeDamage(int damage)
	{
		if(invicible && bossGiant)
			return;
		
		// Apply damage
		base.TakeDamage(damage);
	}
	
	protected override void TakeGrenadeDamage(float damage)
	{
		if(invicible && bossGiant)
			return;
		
		// Apply damage
		base.TakeGrenadeDamage(damage);
	}
	
	public GameObject bossMarker;
	private Vector3 origMarkerPos;
	
	//Extended Update
	// Used for processing applied effects
	void Update () {
		
		if(isPaused)
		{
			return;
		}
		
		// Find the moveable model if it's missing
		if(moveableModel == null)
			moveableModel = GetComponentInChildren<TagScript>().gameObject;
			

		if(shadow != null)
		{
			// The stored y values are refreshed every frame from the current objects, so the next
			// block only ever moves them in x and z.
			shadowOrigPos = shadow.transform.position;
			
			if(bossMarker != null)
				origMarkerPos = bossMarker.transform.position;
			
			healthPivOrigPos = m_HealthPivot.transform.position;
		}
		
		// Keeps the marker, shadow and health pivot under the animated root bone. Each keeps its
		// own height, so they follow the body as it sways.
		if(modelRoot != null && shadow != null)
		{
			if(bossMarker != null)
				bossMarker.transform.position = new Vector3(
					modelRoot.transform.position.x,
					origMarkerPos.y,
					modelRoot.transform.position.z);
			
			shadow.transform.position = new Vector3(
					modelRoot.transform.position.x,
					shadowOrigPos.y,
					modelRoot.transform.position.z);
			
			m_HealthPivot.transform.position = new Vector3(
					modelRoot.transform.position.x,
					healthPivOrigPos.y,
					modelRoot.transform.position.z);
		}
			
		// Initiate the player
		if(playerRef == null) 
		{
			playerRef = m_Combat.getNextPlayer().GetComponent<Player>();
		}
		
		// Determine the visibility of some UIComponents
		if(m_HealthBar != null)
		{
			if(m_fHealthFadeOut > 0)
			{
				if(!m_HealthBar.gameObject.activeSelf)
				{
					m_HealthBar.gameObject.SetActive(true);
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
				}
				
				m_fHealthFadeOut -= Time.deltaTime;
			}
			else if(m_HealthBar != null)
			{
				m_HealthBar.gameObject.SetActive(false);
			}
		}
		
		//Traps
		if(shocked)
		{

			shockTimer += Time.deltaTime;
			priv_coilFX.transform.position = this.transform.position + new Vector3(0f,2f,0f);
			
			// The shock effect lasts one second, then the coil effect is parked and hidden.
			if(shockTimer >= 1f)
			{
				shocked = false;
				priv_coilFX.transform.position = new Vector3(999f,999f,999f);
				priv_coilFX.SetActive(false);
				shockTimer = 0f;
			}
		}		
		
		if(shrunk && model != null)
		{
			shrinkTimer += Time.deltaTime;
			
			// A shrink lasts 10 seconds. Then the model scales back over 2 seconds, the touch
			// collider is halved, and weapon damage is restored.
			if(shrinkTimer >= 10f)
			{
				iTween.ScaleTo(model, iTween.Hash("scale", new Vector3(1f,1f,1f), "time", 2f, "delay", 0f, "easetype", iTween.EaseType.linear));
				GetComponentInChildren<EnemyInput>().gameObject.GetComponent<BoxCollider>().size /= 2f;
				weapon.damage = weapon.originalDamage;
				shrinkTimer = 0f;
				shrunk = false;
				
				priv_MinEffect.transform.position = Vector3.zero;
				priv_MinEffect.transform.rotation = Quaternion.identity;
				priv_MinEffect.transform.parent = null;
				priv_MinEffect.SetActive(false);
			}
		}
			
		// Effect states are only processed while the giant is shielded and not in the middle of a
		// roar or sweep.
		if(!screamed && invicible && !sweeped)
		{
			// Behaviours based on enemy state
			if(_epath.GetBlownStatus())
			{
				_epath.SetSweep(false);
				_epath.SetRoar(false);
				
				blownUpTimer += Time.deltaTime;
				RaycastHit hit;
                
				if(!inTower)
				{
					// Snaps the model onto ground found on layer 8 only, up to 1000 units below
					// the root bone. If nothing is hit, the height is left unchanged.
					if(Physics.Raycast(modelRoot.transform.position, new Vector3(0,-1,0), out hit, 1000f, 1 << 8))
		                {
		                    moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, hit.point.y+.5f, moveableModel.transform.position.z);
		                }
				}

				

				// Recovers after 2.5 seconds, or at once if the giant is dying, and resets the
				// model to the root position.
				if(blownUpTimer >= 2.5f || _epath.GetDeathStatus())
				{
					_epath.SetBlownUp(false);
					if(axed && priv_axeFX != null)
					{
						priv_axeFX.SetActive(false);
						priv_axeFX.transform.position = Vector3.zero;
						axed = false;
					}
				
					blownUpTimer = 0f;
					
					moveableModel.transform.position = this.transform.position;
				}
				
				return;
			}
			else if(_epath.GetDeathStatus() && !_epath.GetBlownStatus())
			{
				_epath.SetSweep(false);
				_epath.SetRoar(false);
				
				// Cache the death state for future references
				if(_epath.lastAnim == "Death" || _epath.lastAnim == "BlownDeath")
				{		
					diedTimer += Time.deltaTime;


					// Disable the collider
					this.transform.GetComponentInChildren<EnemyInput>().gameObject.collider.enabled = false;
					this.GetComponent<RVOController>().enabled = false;
										
					// Raycast to find the botttom of the ground
					RaycastHit hit;		

					// Snap the model to the ground
					if(!inTower)
					{
						if(Physics.Raycast(modelRoot.transform.position, new Vector3(0,-1,0), out hit, 1000f, 1 << 8))
						{
							if(!superBoss)
								moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, hit.point.y+.5f, moveableModel.transform.position.z);
							else
							{
								// A super boss in battle mode is placed at a fixed height of 0.5
								// instead of the raycast height.
								if(m_Combat.GetComponent<BattleModeManager>() != null)
									moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, 0.5f, moveableModel.transform.position.z);
							}
						}
					}

					// Check if the enemy has died
					if(diedTimer >= 1.25f)
					{
						if(!doOnce)
						{
							if(!inTower)
							{

								Vector3 spawnPos = _epath.GetFeetPosition() + new Vector3(0f, 0.45f, 0f);
								
								// Spawn an attachment
								if(attachmentDrop != null)
								{
									attachmentDrop.transform.position = new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z);	
									attachmentDrop.SetActive(true);
								}
								
								// Spawn the weapon and materials
								m_Combat.SpawnAntiMatter(spawnPos, darkMatterDropRate, darkMatterValue, false);
								m_Combat.SpawnGold(spawnPos, goldDropRate, goldValue, false);
							}
							
							doOnce = true;
						}
						
						blinkTimer += Time.deltaTime;
						if(blinkTimer >= .2f)
						{
							this.modelMesh.gameObject.SetActive(blink);
							blink = !blink;
							blinkTimer = 0;
						}	
						
					}
					
					if(diedTimer >= 2.5f)
					{
						StartCoroutine(DestroySelf());
					}
				}
				
				return;
			}
			else if(_epath.GetInLove() && priv_multiHeartFx != null && priv_singleHeartFx != null)
			{
				loveTimer += Time.deltaTime;
				
				// Charm timeline: many hearts from 0.6 to 2 seconds, nothing from 2 to 3, one
				// heart from 3 to 10, and the charm ends at 10.
				if(loveTimer >= .6f && loveTimer < 2f)
				{
					priv_multiHeartFx.SetActive(true);
					priv_multiHeartFx.transform.position = this.transform.position;
					priv_multiHeartFx.transform.parent = transform;
				}
				else if(loveTimer >= 3f && loveTimer < 10f)
				{
					priv_multiHeartFx.transform.position = Vector3.zero;
					priv_multiHeartFx.transform.parent = null;
					priv_multiHeartFx.SetActive(false);
				
					priv_singleHeartFx.SetActive(true);
					priv_singleHeartFx.transform.position = this.transform.position + new Vector3(0f,.1f,0f);
					priv_singleHeartFx.transform.parent = transform;	
				}
				else if(loveTimer >= 10f)
				{
					priv_singleHeartFx.transform.position = Vector3.zero;
					priv_singleHeartFx.transform.parent = null;
					priv_singleHeartFx.SetActive(false);
				
					_epath.SetInLove(false);
					loveTimer = 0f;
				}
				
				return;
			}
			else
			{
				loveTimer = 0f;
			}
			
			if(_epath.GetStunned())
			{
				stunTimer += Time.deltaTime;
				
				// A stun lasts 6 seconds. On recovery the movement speed is set back to 7.
				if(stunTimer >= 6f)
				{
					stunFX.SetActive(false);
					_epath.SetStunned(false);
					stunTimer = 0f;
					rvo.maxSpeed = 7;
				}
				
				return;
			}
			
			// Process the time bomb effect
			// Processing the timebomb after the launch, blown up and death
			// effects allows the unit to keep moving when one of those happens
			// while affected
			if(slowed)
			{
				slowTimer += Time.deltaTime;
				
				// A slow lasts 10 seconds. On recovery the global audio pitch is set back to
				// normal and the saved shot time is restored.
				if(slowTimer >= 10f)
				{
					priv_SlowEffect.transform.position = Vector3.zero;
					priv_SlowEffect.transform.rotation = Quaternion.identity;
					priv_SlowEffect.transform.parent = null;
					priv_SlowEffect.SetActive(false);
					
					// Restore the audio
					Camera.main.audio.pitch = 1.0f;
					
					slowed = false;
					next_shoot = shootTime;
					slowTimer = 0f;
				}
			}
		}
		
		if(!screamed && !sweeped && invicible)
		{
			if(!m_isAttacking || _player == null)
			{
				_player = m_Combat.GetClosestPlayer(transform.position);
				
				//need to make sure the giant gets the closest surrounding player
				if(Vector3.Distance(transform.position, _player.transform.position) > 15)
				{
					Collider[] hitColliders = Physics.OverlapSphere(transform.position, 10);
					for(int i = 0; i < hitColliders.Length; i++)
					{
						if(hitColliders[i].gameObject.layer == 27)//Jetpack Collider
							_player = hitColliders[i].gameObject;
					}
				}
			}
			else if(_player != null)
			{
				_player = m_Combat.GetClosestPlayer(transform.position);
				
				//need to make sure the giant gets the closest surrounding player
				if(Vector3.Distance(transform.position, _player.transform.position) > 15)
				{
					Collider[] hitColliders = Physics.OverlapSphere(transform.position, 10);
					for(int i = 0; i < hitColliders.Length; i++)
					{
						if(hitColliders[i].gameObject.layer == 27)//Jetpack Collider
							_player = hitColliders[i].gameObject;
					}
				}
			}
			// Process behaviours based on attack state and distances
			if(_player != null)
			{
			
				Vector3 diff = _player.transform.position - transform.position;
				float dist = Vector3.Distance(_player.transform.position, transform.position);
				float offset = diff.magnitude;
				bool seesTarget = false;
				
				// When the player falls in the half space tested against the head's facing, the
				// giant only turns and skips attacking this frame.
				if(!m_isAttacking && !bHit && m_Attackable && HalfSpaceTest(_player.transform.position, transform.position, m_FrontFacing.forward))
				{
					_epath.RotateTowardsPlayer(Vector3.zero);
					return;
				}
	
                if(AggroDistance == Distance.Unlimited && _player != null)
				{
                    Debug.Log("Here");
                    
					// Trigger the attack state
					m_isAttacking = true;
					_epath.SetBossIdle(false);
					
				    // Set the target of the enemy to the player
				    _epath.target.position = _player.transform.position;
				    
					_epath.RotateTowardsPlayer(diff);
    				
    				// Enable the RVOController for movement
     				_epath.rvocont.locked = false;
    				
    				// Enable path searching
    				_epath.canSearch = true;
				}
				
				// Aggro starts when the player is within range, or at any distance once the giant
				// has been hit.
				if(!m_isAttacking && dist < m_AggroDistance  || !m_isAttacking && bHit)
				{
					// Determine the sneaking status of the player and behave
					// according to whether or not the player is hidden
					{
						if(!playerRef.GetStealthStatus())
						{
							// Move towards the target's position
							
							if(m_Attackable && !isStopped)
								_epath.target.position = _player.transform.position;

							// Do a primary rotation for visual effect
							_epath.RotateTowardsPlayer(diff);
							
							// Fade the healthbar in
							m_fHealthFadeOut = 3f;
							
							// If the player is on screen, the enemy will start walking towards the
							// player's position and has the ability to track the player, after a
							// random delay, will begin throwing freezes at the player
							if(CheckLineOfSight(dist))
							{
								m_isAttacking = true;
								
								// Adding some time to the total shooting time
								next_shoot = Time.time + Random.Range(0.5f, 1.0f);
								
								// Set the target of the enemy to the player
							    _epath.target.position = _player.transform.position;
							}
						}
						else
						{
							// Restore rotation to original
							_epath.RotateTowardsPlayer(Vector3.zero);
						
						}
					}
				}
				
				if(m_isAttacking) 
				{
					inAttackMode = true;
					
					seesTarget = CheckLineOfSight(dist);
					
					_epath.RotateTowardsPlayer(diff);		
					
					// Fade the healthbar in
					m_fHealthFadeOut = 3f;
					
					if(seesTarget)
					{
						if(!playerRef.GetStealthStatus())
						{
							playerRef.SetStealthStatus(false);
					
							
							// If the player is in attack range, stop moving and begin firing
							if(dist < m_StopDistance)
							{
								_epath.SetPause(true);
								
								// Set the attacking animation
								_epath.SetAttackingStatus(true);
								
								// From the sweep step onward the cooldown is skipped, so the sweep
								// and the final idle start as soon as the previous step ends.
								if(sequencerTracker >= 2)
								{
									next_shoot = Time.time;
								}
								
								if (Time.time >= next_shoot && !isPaused) 
								{	
									if(!inTower)
										AggroDistance = OrigAggroDist;
									
									// Normal cooldown is 5 seconds. While slowed it becomes 10,
									// matching the slow duration.
									next_shoot = Time.time + 5f;
									shootTime = next_shoot;
									
									// Process the time bomb effect (Added 5 to make
									// the cooldown match the duration)
									if(slowed)
									{
										next_shoot = next_shoot + 5f;
									}
									
									// Do the actual firing
									DoShoot();
								}
								else if(can_shoot && !isPaused)
								{
									if(!inTower)
										AggroDistance = OrigAggroDist;
									
									DoShoot();
								}
							}
							else
							{
								// Stop pausing
								_epath.SetPause(false);
								
								// Keep moving towards the player's position
								_epath.target.position = _player.transform.position;
							}
						}
						else
						{
							// Restore rotation to original
							_epath.RotateTowardsPlayer(Vector3.zero);
						}
					}
					else
					{
						// Resume rotation here
						_epath.RotateTowardsPlayer(diff);
														
						// Set the target's position if the enemy doesn't see it
						if(m_Attackable && !searchOnce)
							_epath.target.position = _player.transform.position;
					}
				}
			}
		}
		else if(screamed)
		{
			
			Vector3 diff = _player.transform.position - transform.position;
			_epath.RotateTowardsPlayer(diff);
			
			screamTime += Time.deltaTime;
			
			if(!playSFXOnce)
			{
				m_RoarFX.GetComponent<AudioSource>().Play();
				playSFXOnce = true;
			}
			
			
			// The roar lasts 2 seconds, then the cycle advances to the exposed idle step, and the
			// next target comes from the combat manager.
			if(screamTime >= 2.0f)
			{
						
				screamed = false;
				sequencerTracker++;
				screamTime = 0.0f;
				_epath.SetRoar(false);
				m_StopDistance = 13f;
				
				playSFXOnce = false;
				
				_player = m_Combat.getNextPlayer();
				
			}
		}
		else if(sweeped)
		{
			Vector3 diff = _player.transform.position - transform.position;
			_epath.RotateTowardsPlayer(diff);
			
			sweepTimer += Time.deltaTime;
			
			if(!playSFXOnce)
			{
				m_SweepFX.GetComponent<AudioSource>().Play();
				playSFXOnce = true;
			}
			
			// Process the effect
			if(sweepTimer >= .644f)
			{
				m_SweepFX.transform.position = transform.position;
				m_SweepFX.transform.forward = transform.forward;
				m_SweepFX.SetActive(true);
			}

			// The sweep lasts 2 seconds, then the cycle advances to the final idle step.
			if(sweepTimer >= 2.0f)
			{
				sweeped = false;
				sequencerTracker++;
				sweepTimer = 0.0f;
				m_SweepFX.SetActive(false);
				_epath.anim.Stop("AttackSwipe");
				_epath.SetSweep(false);
				m_StopDistance = 13f;
				
				playSFXOnce = false;
			}
		}
		else if(!invicible)
		{
			// Try to keep the giant facing the player
			Vector3 diff = _player.transform.position - transform.position;
			_epath.RotateTowardsPlayer(diff);
			
			// Increase the idle timer
			idleTimer += Time.deltaTime;
			
			// Keep the idle SFX playing
			if(!gunAudio.isPlaying)
				gunAudio.Play();
			
			// The exposed idle phase lasts 3 seconds, then shielding returns. The step counter
			// wraps from 3 back to 0, so the next attack is a roar. Worked example: the idle at
			// step 1 ends at 2, which is the sweep; the idle at step 3 ends at 4, which wraps to
			// 0.
			m_StopDistance = 100f;
			
			// Determine if the idle timer has expired
			if(idleTimer >= 3)
			{
				sequencerTracker++;
				
				if(sequencerTracker >= 3)
				{
					sequencerTracker = 0;
				}
			
				invicible = true;
				idleTimer = 0f;
				
				// Stop the SFX sound			
				gunAudio.Stop();
				
				// Leave the boss idle state
				_epath.SetBossIdle(false);
			}
		}

	}
	
    //Update
    // Used for processing movement patterns and actual shooting
    override protected void DoShoot()
    {
		// Uses an alternating gate: a call with can_shoot false only sets it and returns, and the
		// next call performs the step. Each performed step first stops any leftover roar, sweep
		// and hit effects.
		m_StopDistance = 100f;
		
        if(!can_shoot)
        {
            can_shoot = true;
            return;
        }     
		
		can_shoot = false;

		_epath.anim.Stop("AttackSwipe");
		_epath.SetSweep(false);
		
		m_RoarFX.SetActive(false);
		
		_epath.SetRoar(false);
		
		_epath.SetBossIdle(false);
		
		_epath.anim.Stop("Roar");


		for(int i = 0; i < hitFXs.Count; ++i)
		{
			hitFXs[i].SetActive(false);	
		}
		
		// Switch between fire types
		if(sequencerTracker == 0)
		{
			if(bossMarker != null)
				bossMarker.SetActive(true);
			
			// Roar at the players
			screamed = true;
			_epath.SetRoar(true);
			
			ScreamAttack();
		}
		else if(sequencerTracker == 1)
		{
			if(bossMarker != null)
				bossMarker.SetActive(false);
			
			if(!gunAudio.isPlaying)
				gunAudio.Play();
			
			_epath.anim.Stop(_epath.lastAnim);
			_epath.anim.Play("Idle");
			// Drops the shield. The idle branch in Update times this exposed window and shields
			// again afterwards.
			invicible = false;
		}
		else if(sequencerTracker == 2)
		{
			if(bossMarker != null)
				bossMarker.SetActive(true);
			
			// Sweep at the players
			_epath.SetSweep(true);
			sweeped = true;
			
			SweepAttack();
		}
		else if(sequencerTracker >= 3)
		{
			if(bossMarker != null)
				bossMarker.SetActive(false);
			
			if(!gunAudio.isPlaying)
				gunAudio.Play();
			
					
			_epath.SetBossIdle(true);
			_epath.anim.Stop(_epath.lastAnim);
			_epath.anim.Play("Idle");
			invicible = false;
		}
			
		// Alert the enemies in the surrounding area
		m_Combat.AggroArea(transform.position, 50f);
   		
    }
	
	public int nPoints;
	
	/// <summary>
	/// Freezes players and NPCs (layer 16) and jetpack colliders (layer 27) in a sphere ahead of
	/// the giant. A super boss uses a larger, further-forward sphere.
	/// </summary>
	protected void ScreamAttack()
	{
		int counter = 0;
		
		Collider[] targets;
		
		
		if(superBoss)
		{
		targets = Physics.OverlapSphere(transform.position + this.gameObject.transform.forward * 3f, 15);
		}
		else{
			targets = Physics.OverlapSphere(transform.position + this.gameObject.transform.forward * 2.5f, 10);
		}
		
		bool shake = false;
		
		// The first time the roar hits someone with the tutorial flag unset, the flag is saved and
		// a popup points at up to four of the targets hit.
		int tutorialFlag = PlayerPrefs.GetInt("FrostGiantTutorial");
		List<GameObject> m_HealthObjects = new List<GameObject>();
		
		for(int i = 0; i < targets.Length; i++)
		{
			// Handle players and NPCs accordingly
			if(targets[i].gameObject.layer == 16)
			{	
				shake = true;
				targets[i].gameObject.GetComponent<TriggerHelper>().toAttach.SendMessage("FrozenBreath", 300, SendMessageOptions.DontRequireReceiver);
				
				if(counter < hitFXs.Count)
				{
					StartCoroutine(PlayHitFX(hitFXs[counter], targets[i].gameObject.GetComponent<TriggerHelper>().toAttach.transform.position + new Vector3(0,2.5f,0), 0.25f));
				
					if(tutorialFlag == 0)
					{
						m_HealthObjects.Add(targets[i].gameObject);
					}
					
					++counter;
				}
			}
			else if(targets[i].gameObject.layer == 27)
			{
				shake = true;
				targets[i].SendMessage("SetFrozen", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		// The camera only shakes when at least one target was hit.
		if(shake) Camera.main.GetComponent<CameraShake>().ShakeDelayRelay(2.5f, 0.5f);
		
		if(tutorialFlag == 0 && m_HealthObjects.Count > 0)
		{
			PlayerPrefs.SetInt("FrostGiantTutorial", 1);
			PlayerPrefs.Save();
			
			StartCoroutine(WaitForIce(m_HealthObjects));
		}
		
		m_RoarFX.transform.position = transform.position;
		m_RoarFX.transform.forward = transform.forward;
		m_RoarFX.SetActive(true);
	}
	
	protected void SweepAttack()
	{
		StartCoroutine(PlaySweepAttack());
	}
	
	IEnumerator PlayHitFX(GameObject fx, Vector3 pos, float time)
	{
		yield return new WaitForSeconds(time);
		fx.transform.position = pos;
		fx.SetActive(true);
	}

	/// <summary>
	/// Damage lands 0.65 seconds into the sweep, using the giant's position and facing at that
	/// moment rather than at the start. The non-super radius is 9, smaller than the roar's 10.
	/// </summary>
	IEnumerator PlaySweepAttack()
	{
		yield return new WaitForSeconds(.65f);
		
		int counter = 0;
		
		Collider[] targets;
		
		if(superBoss)
		{
		targets = Physics.OverlapSphere(transform.position + this.gameObject.transform.forward * 3f, 15);
		}
		else{
			targets = Physics.OverlapSphere(transform.position + this.gameObject.transform.forward * 2.5f, 9);
		}
		
		for(int i = 0; i < targets.Length; i++)
		{
			// Handle players and NPCs accordingly
			if(targets[i].gameObject.layer == 16)
			{	
				targets[i].gameObject.GetComponent<TriggerHelper>().toAttach.SendMessage("TakeGrenadeDamage", (int)_damage, SendMessageOptions.DontRequireReceiver);
				
				if(counter < hitFXs.Count)
				{
					StartCoroutine(PlayHitFX(hitFXs[counter], targets[i].gameObject.GetComponent<TriggerHelper>().toAttach.transform.position + new Vector3(0,2.5f,0), 0.5f));	
					++counter;
				}
			}
			else if(targets[i].gameObject.layer == 27)
			{
				// Jetpack colliders receive the message with no damage value, unlike the layer 16
				// targets.
				targets[i].SendMessage("TakeGrenadeDamage", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	IEnumerator WaitForIce(List<GameObject> m_List)
	{
		yield return new WaitForSeconds(0.3f);
		
		GameObject temp = (GameObject)Instantiate((GameObject)Resources.Load("VikingPopup"));
		GameObject hudCamera = GameObject.FindGameObjectWithTag("HUDCamera");
		temp.transform.parent = hudCamera.transform;
		
		// One pointer per hit target, in hit order. Any pointers beyond the number of targets are
		// hidden.
		for(int i = 0; i < temp.GetComponent<PopupManager>().m_Pointers.Length; ++i)
		{
			if(i < m_List.Count)
			{
				temp.GetComponent<PopupManager>().m_Pointers[i].SetActive(true);
				temp.GetComponent<PopupManager>().m_Pointers[i].transform.parent = hudCamera.transform;	// GUI Camera transform
				temp.GetComponent<PopupManager>().m_Pointers[i].GetComponent<UIFollowTarget>().gameCamera = Camera.main;
				temp.GetComponent<PopupManager>().m_Pointers[i].GetComponent<UIFollowTarget>().uiCamera = hudCamera.camera;
				temp.GetComponent<PopupManager>().m_Pointers[i].GetComponent<UIFollowTarget>().target = m_List[i].GetComponent<TriggerHelper>().transform;
			}
			else
			{
				temp.GetComponent<PopupManager>().m_Pointers[i].SetActive(false);
			}
		}
	}
}
