/*
 * Runs a boss enemy that loops through an attack cycle and can only be hurt while it stands idle
 * between attacks. Start scales its stats by difficulty, pools its roar, sweep and hit effects,
 * and sets its ranges. Update runs the ordinary enemy AI until DoShoot fires. DoShoot then picks
 * the next step from sequencerTracker: roar, idle, sweep, then idle again. Update times each step
 * and advances the tracker when the step ends. The step flags and timers are shared by all three
 * methods, so a step must start in DoShoot before Update can end it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EnemyCommander : Enemy
{
	public GameObject sweepFX;
	private GameObject m_SweepFX;
	public GameObject roarFX;
	private GameObject m_RoarFX;
	/// <summary>
	/// Blocks all damage while true; DoShoot clears it only for the two idle steps, and Update sets
	/// it again after three seconds.
	/// </summary>
	public bool invicible = true;

	/// <summary>
	/// Picks DoShoot's next step (0 roar, 1 idle, 2 sweep, 3 or more idle). The roar and sweep
	/// endings and the idle ending each add one, and the idle ending wraps it from 3 back to 0.
	/// </summary>
	private int sequencerTracker;
	/// <summary>
	/// While either flag is set, Update skips the normal AI and only turns toward the player until
	/// the two-second attack ends.
	/// </summary>
	private bool screamed;
	private bool sweeped;
	private float screamTime;
	private float idleTimer;
	private float sweepTimer;
	
	public GameObject glow;
	/// <summary>
	/// Shared by roar and sweep so each plays its sound once per attack; both endings clear it for
	/// the next one.
	/// </summary>
	private bool playSFXOnce;
	public GameObject hitFX;
	/// <summary>
	/// Holds four pooled hit effects; each roar or sweep shows at most four of them and hides them
	/// again on the next attack.
	/// </summary>
	private List<GameObject> hitFXs;
	public GameObject bossMarker;
	private Vector3 origMarkerPos;
	/// <summary>
	/// Holds the spawn position; the artifact drop appears one unit above it rather than where the
	/// body falls.
	/// </summary>
	private Vector3 origArtifactPos;
	
	/// <summary>
	/// Drops the pathing component and the list references. hitFXs must exist by now, so this
	/// assumes Start has run.
	/// </summary>
	void OnDestroy()
	{
		Destroy(_epath);
		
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

	private void Start ()
	{	
		// Increase Stats if on hard mode
		int diff = PlayerPrefs.GetInt("Difficulty");
		
		// Difficulty 1 scales health and damage by 1.5 and difficulty 2 by 2; for example, 1000
		// health becomes 1500 or 2000. Any other value keeps the base stats.
		if(diff == 1)
		{
			m_MaxHealth *= 1.5f;
			m_Health = m_MaxHealth;
			damage *= 1.5f;
		}
		else if(diff == 2)
		{
			m_MaxHealth *= 2.0f;
			m_Health = m_MaxHealth;
			damage *= 2.0f;
		}
		
		base.Start();
		m_fMinFireRate	= 5;
		m_fMaxFireRate	= 6;

		Transform[] ts = GetComponentsInChildren<Transform>();

		foreach(var t in ts)
		{
			if(t.name == "c_head_ct")
			{
				m_FrontFacing = t;
			}
		}

		hitFXs = new List<GameObject>();

		// Builds the four inactive hit effects that ScreamAttack and SweepAttack reuse.
		for(int i = 0; i < 4; i++)
		{
			GameObject go = (GameObject)Instantiate(hitFX);
			go.name = "BossHitFX";
			hitFXs.Add(go);
			go.SetActive(false);
		}
		// The roar and sweep effects are made in a tower too, since the attacks there use them.
		m_SweepFX = (GameObject)Instantiate(sweepFX);
		m_SweepFX.name = "SweepFX";
		m_SweepFX.SetActive(false);
		
		m_RoarFX = (GameObject)Instantiate(roarFX);
		m_RoarFX.name = "RoarFX";
		m_RoarFX.SetActive(false);
		
		//Effects
		if(inTower == false && m_Attackable)
		{
			priv_SlowEffect = (GameObject)Instantiate(slowEffect);
			priv_SlowEffect.name = "TimeBombEffect";
			priv_SlowEffect.SetActive(false);
			
			priv_MinEffect = (GameObject)Instantiate(minimizerEffect);
			priv_MinEffect.name = "MinimizerEffect";
			priv_MinEffect.SetActive(false);
			
			stunFX.SetActive(false);
		}
		
		if(m_HealthBar == null && m_Attackable)
		{ 
			GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
			m_HealthBar = (GameObject)Instantiate(Resources.Load("HUD/CommanderHUD"));
			m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
			healthPivOrigPos = m_HealthPivot.transform.position;
			m_HealthBar.GetComponent<UIFollowTarget>().target = m_HealthPivot.transform;
			m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
			m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = hud.GetComponent<Camera>();
			m_HealthBar.transform.parent = hud.transform;
			m_HealthBar.name = transform.name + " Health Bar";
		}
		
		// The fade timer is zeroed just before this block, so on start it always hides the bar;
		// Update shows it later.
		m_Health = m_MaxHealth;
		m_fHealthFadeOut = 0.0f;
		
		if(m_HealthBar != null)
		{
			if(m_fHealthFadeOut > 0.0f)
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
		}

		// Keeps the boss from shooting during its first 2.5 seconds.
		next_shoot		= Time.time + 2.5f;	
		shootTime		= next_shoot;
		rvo				= GetComponent<RVOController>();
		poof			= GameObject.Find("Poof");
		cam				= Camera.main.gameObject.GetComponent<CameraFollow>();
		model			= transform.FindChild("AR_Walk").gameObject;
		modelMesh		= model.GetComponentInChildren<SkinnedMeshRenderer>();

		if(m_Attackable)	
			input.onTouchStart += OnTouchStart;

		m_Combat		= GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		_epath			= gameObject.GetComponent<CommanderPathing>();
		
		switch(FiringDistance)
		{
			case Distance.Normal:
				m_FireDistance = 100.0f;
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
				m_AggroDistance = 150.0f;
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
				m_StopDistance = 100.0f;
				break;
			case Distance.High:
				m_StopDistance = 600.0f;
				break;
			case Distance.VeryHigh:
				m_StopDistance = 700.0f;
				break;
			// Unlimited pins the boss in place: it stops pathing and locks the avoidance
			// controller, so it only turns and attacks.
			case Distance.Unlimited:
				m_StopDistance = 100000.0f;
				_epath.canMove = false;
				_epath.canSearch = false;
				GetComponent<RVOController>().height = transform.position.y + 7.38f;
				GetComponent<RVOController>().locked = true;
				break;
		}
		
		patrolPathList = null;
		m_fStoppingTimer = 2.5f;
		
		shadow			= transform.FindChild("Shadow").gameObject;
		shadowOrigPos 	= shadow.transform.position;	
		
		// Both positions must be read after the scene places the boss, because Update and the
		// death drop use them.
		origMarkerPos 	= bossMarker.transform.position;	
		origArtifactPos = transform.position;	
		
		
		modelRoot 		= model.transform.FindChild("rig_gp").transform.FindChild("root_jt").gameObject;
	}

	public override void ChargeIn()
	{
	}

	public void MuteIdle(bool state)
	{
		shadow.GetComponent<AudioSource>().mute = state;
	}
	
	public virtual void ChargeOut()
	{
		
	}

	/// <summary>
	/// Damage passes through only when the boss is not a portal and is in an idle window.
	/// </summary>
	protected override void TakeDamage(int damage)
	{
		if(portal == false && invicible == false)	
			base.TakeDamage(damage);
	}

	protected override void TakeGrenadeDamage(float damage)
	{
		if(!portal && invicible == false)
			base.TakeGrenadeDamage(damage);
	}

	/// <summary>
	/// Waits 1.2 seconds, then gives score and drop when a battle-mode manager exists, and removes
	/// the bar and the boss.
	/// </summary>
	protected IEnumerator DestroyCommander()
	{
		yield return new WaitForSeconds(1.2f);
		if(m_Combat.GetComponent<BattleModeManager>() != null)
		{
			m_Combat.GetComponent<BattleModeManager>().AddScore(nPoints);
			m_Combat.GetComponent<BattleModeManager>().Reward(nDrop);
		}
		StopAllCoroutines();
		Destroy(m_HealthBar);
		Destroy(gameObject);
		yield break;
	}
	
	/// <summary>
	/// Order matters here: anchors are updated first, then status effects, death, love and stun,
	/// each of which may return early. Targeting and attacks come last. Once an attack or idle step
	/// starts, one of the later branches runs instead.
	/// </summary>
	protected virtual void Update ()
	{
		if(isPaused)
			return;
		
		// Setters.
		if(moveableModel == null)	moveableModel = GetComponentInChildren<TagScript>().gameObject;
		// The Y values are reread every frame, so the marker, shadow and health pivot keep their
		// height and only follow the rig root in X and Z.
		if(shadow != null)
		{
			shadowOrigPos = shadow.transform.position;	
			
			origMarkerPos	= bossMarker.transform.position;
			healthPivOrigPos = m_HealthPivot.transform.position;
		}
		if(modelRoot !=null && shadow != null)
		{
			bossMarker.transform.position = new Vector3(modelRoot.transform.position.x, origMarkerPos.y, modelRoot.transform.position.z);
			shadow.transform.position = new Vector3(modelRoot.transform.position.x, shadowOrigPos.y, modelRoot.transform.position.z);	
			
			m_HealthPivot.transform.position = new Vector3(modelRoot.transform.position.x, healthPivOrigPos.y, modelRoot.transform.position.z);
		}
		
		if(playerRef == null)
			playerRef = m_Combat.getNextPlayer().GetComponent<Player>();
		
		// Set bar size on screen and remove.
		if(m_HealthBar != null)
		{
			if(m_fHealthFadeOut > 0.0f)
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
		}
		// The coil effect follows the boss for one second, then is parked far away and hidden.
		if(shocked)
		{
			shockTimer += Time.deltaTime;
			
			priv_coilFX.transform.position = transform.position + new Vector3(0,2.0f,0);
			
			if(shockTimer >= 1.0f)
			{
				shocked = false;
				priv_coilFX.transform.position = new Vector3(999,999,999);
				priv_coilFX.SetActive(false);
				shockTimer = 0.0f;
			}
		}
		
		// Normal AI runs only while invulnerable and between attacks.
		if(!portal && !screamed && invicible == true && !sweeped)
		{
			if(axed)
			{
				if(priv_axeFX != null)
				{
					axeTimer += Time.deltaTime;
	
					if(axeTimer >= 4.0f)
					{
						priv_axeFX.transform.position = Vector3.zero;
						priv_axeFX.SetActive(false);
	
						axed = false;
						axeTimer = 0.0f;
					}
				}
			}
	
			// While blown up, the model is snapped onto layer 8 ground below the rig. After 2.5
			// seconds, or on death, it returns to the boss transform.
			if(_epath.GetBlownStatus())
			{
				blownUpTimer += Time.deltaTime;
				
				RaycastHit hit;
				
				if(inTower == false && Physics.Raycast(modelRoot.transform.position, new Vector3(0.0f, -1.0f, 0.0f), out hit, 1000, 1 << 8))
				{
					moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, hit.point.y + 0.5f, moveableModel.transform.position.z);
				}
				
				if(blownUpTimer >= 2.5f || _epath.GetDeathStatus())
				{
					_epath.SetBlownUp(false);
					blownUpTimer = 0.0f;
					moveableModel.transform.position = transform.position;
				}
				return;
			}
	
			// The death sequence: after 1.25 seconds the loot drops once and the mesh blinks every
			// 0.2 seconds. From 2.5 seconds on, the destroy coroutine starts.
			if(_epath.GetDeathStatus() && !_epath.GetBlownStatus())
			{
				if(_epath.lastAnim == "Death" || _epath.lastAnim == "BlownDeath")
				{
					diedTimer += Time.deltaTime;
					
					if(inTower == false)
					{
						transform.GetComponentInChildren<EnemyInput>().gameObject.collider.enabled = false;
					}
					GetComponent<RVOController>().enabled = false;
					
					RaycastHit hit;
					
					if(inTower == false && Physics.Raycast(modelRoot.transform.position, new Vector3(0.0f, -1.0f, 0.0f), out hit, 1000, 1 << 8))
					{
						moveableModel.transform.position = new Vector3(moveableModel.transform.position.x, hit.point.y + 0.5f, moveableModel.transform.position.z);
					}
					
					if(diedTimer >= 1.25f)
					{
						if(doOnce == false)
						{
							if(inTower == false)
							{
								var dropPos = _epath.GetFeetPosition() + new Vector3(0.0f, 0.45f, 0.0f);
								
								if(attachmentDrop != null)
								{
									attachmentDrop.transform.position = new Vector3(origArtifactPos.x, origArtifactPos.y + 1.0f, origArtifactPos.z);
									attachmentDrop.SetActive(true);
								}
								
								// A scene named like "Level 1-2" splits on '-' to "Level 1" and
								// gets a 1.5 multiplier; for example, a gold value of 10 becomes
								// 15.
								float multiplier = 1.0f;
								string s = Application.loadedLevelName;
								if(s.Contains("Level"))
								{
									string[] sp = s.Split('-');
									if(sp[0] == "Level 1")
									{
										multiplier = 1.5f;	
									}
								}
								m_Combat.SpawnAntiMatter(dropPos, darkMatterDropRate, (int) ((float) darkMatterValue * multiplier), false);
								m_Combat.SpawnGold(dropPos, goldDropRate, (int) ((float) goldValue * multiplier), false);
							}
							doOnce = true;	
						}
						
						blinkTimer += Time.deltaTime;
						if(blinkTimer >= 0.2f)
						{
							modelMesh.gameObject.SetActive(blink);
							glow.SetActive(blink);
							blink = !blink;
							blinkTimer = 0.0f;
						}
					}
	
					if(diedTimer >= 2.5f)
					{
						StartCoroutine(DestroyCommander());
					}
				}
	
				return;
			}
	
			// Hearts run on a timeline: the group effect shows from 0.6 to 2 seconds, the single
			// heart from 3 to 10 seconds, and the charm ends at 10. The AI is skipped the whole
			// time.
			if(_epath.GetInLove() && priv_multiHeartFx != null && priv_singleHeartFx != null)
			{
				loveTimer += Time.deltaTime;
				if(loveTimer >= 0.6f && loveTimer < 2.0f)
				{
					priv_multiHeartFx.SetActive(true);
					priv_multiHeartFx.transform.position = transform.position;
					priv_multiHeartFx.transform.parent = transform;
				}
				else if(loveTimer >= 3.0f && loveTimer < 10.0f)
				{
					priv_multiHeartFx.transform.position = Vector3.zero;
					priv_multiHeartFx.transform.parent = null;
					priv_multiHeartFx.SetActive(false);
	
					priv_singleHeartFx.SetActive(true);
					priv_singleHeartFx.transform.position = transform.position + new Vector3(0.0f, 0.1f, 0.0f);
					priv_singleHeartFx.transform.parent = transform;
				}
				else if(loveTimer >= 10.0f)
				{
					priv_singleHeartFx.transform.position = Vector3.zero;
					priv_singleHeartFx.transform.parent = null;
					priv_singleHeartFx.SetActive(false);
					
					_epath.SetInLove(false);
					loveTimer = 0.0f;
				}
				
				return;
			}
			else
			{
				loveTimer = 0.0f;
			}
	
			// A stun lasts six seconds, after which the maximum speed is set to 7.
			if(_epath.GetStunned())
			{
				stunTimer += Time.deltaTime;
	
				if(stunTimer >= 6.0f)
				{
					stunFX.SetActive(false);
					_epath.SetStunned(false);
					stunTimer = 0.0f;
					
					rvo.maxSpeed = 7.0f;
				}
				return;
			}
	
			// The slow ends after ten seconds. Camera pitch is restored, and next_shoot returns to
			// the time stored before the slow added its delay.
			if(slowed)
			{
				slowTimer += Time.deltaTime;
	
				if(slowTimer >= 10.0f)
				{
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
	
			// A new target, the closest player, is chosen whenever the boss is not attacking or
			// its target has died.
			if(m_isAttacking == false || _player == null || _player.GetComponent<AstarAI>().GetDeathStatus() == true)
			{
				_player = null;
				_player = m_Combat.GetClosestPlayer(transform.position);
			}
	
			if(_player == null)
			{
				return;
			}
	
			Vector3 direction 		= _player.transform.position - this.transform.position;
			float dist 				= Vector3.Distance(_player.transform.position, this.transform.position);
			float mag				= direction.magnitude;
			bool inSight 			= false;
	
			// Before attacking, if HalfSpaceTest passes and the boss has not been hit, it turns
			// with a zero direction and does nothing else this frame.
			if(m_isAttacking == false && bHit == false && m_Attackable == true && HalfSpaceTest(_player.transform.position, this.transform.position, m_FrontFacing.forward))
			{
				_epath.RotateTowardsPlayer(Vector3.zero);
				return;
			}
	
			// The boss aggroes when the player is in range or when it has been hit. A stealthed
			// player is only turned toward; otherwise the boss chases, shows the bar for three
			// seconds, and commits to attacking once it has line of sight.
			if(((m_isAttacking == false && dist < m_AggroDistance) || (m_isAttacking == false && bHit == true)))
			{
				if(playerRef.GetStealthStatus() == false)
				{
					if(m_Attackable == true && isStopped == false)
					{
						_epath.target.position = _player.transform.position;
					}
					
					_epath.RotateTowardsPlayer(direction);
					
					m_fHealthFadeOut = 3.0f;
					
					if(CheckLineOfSight(mag) == true)
					{
						m_isAttacking = true;
						next_shoot = Time.time + UnityEngine.Random.Range(0.5f, 1.0f);
						_epath.target.position = _player.transform.position;
					}
				}
				else
				{
					_epath.RotateTowardsPlayer(Vector3.zero);
				}
			}
	
			if(m_isAttacking == true)
			{
				inAttackMode = true;
				inSight = CheckLineOfSight(mag);
				_epath.RotateTowardsPlayer(direction);
				
				m_fHealthFadeOut = 3.0f;
				
				if(inSight)
				{
					if(playerRef.GetStealthStatus() == false)
					{
						playerRef.SetStealthStatus(false);
						
						// The boss holds position and attacks when inside the stopping distance.
						// It does the same beyond the aggro distance; in between, it keeps walking
						// toward the player.
						if(dist < m_StopDistance || dist > m_AggroDistance)
						{
							_epath.SetPause(true);
							_epath.SetAttackingStatus(true);
							
							// After the idle step that follows a roar, and after a sweep, the
							// cooldown is skipped so the next step begins at once.
							if(sequencerTracker >= 2)
							{
								next_shoot = Time.time;
							}
							
							// Each attack takes two DoShoot calls. The timed call only arms
							// can_shoot; the next frame goes through the else branch and performs
							// the attack.
							if(Time.time >= next_shoot && !isPaused)
							{
								next_shoot = Time.time + 3.0f;
								shootTime = next_shoot;
								if(slowed)
								{
									next_shoot = next_shoot + 3.0f;
								}
								DoShoot();
							}
							else if(can_shoot && !isPaused)
							{
								DoShoot();
							}
						}
						else
						{
							_epath.SetPause(false);
							_epath.target.position = _player.transform.position;
						}
					}
					else
					{
						_epath.RotateTowardsPlayer(Vector3.zero);
					}
				}
				else
				{
					_epath.RotateTowardsPlayer(direction);
					if(m_Attackable == true && !searchOnce)
						_epath.target.position = _player.transform.position;
				}
			}
		}
		else if(screamed == true)
		{
			// The roar lasts two seconds. Its end advances the tracker, for example from 0 to the
			// idle step 1, and shortens the stopping distance to 15.
			Vector3 direction 		= _player.transform.position - this.transform.position;
			_epath.RotateTowardsPlayer(direction);
			
			screamTime += Time.deltaTime;
			
			if(playSFXOnce == false)
			{
				m_RoarFX.GetComponent<AudioSource>().Play();
				playSFXOnce = true;
			}
			
			if(screamTime >= 2.0f)
			{
				screamed = false;
				sequencerTracker++;
				screamTime = 0.0f;
				_epath.SetRoar(false);
				m_StopDistance = 15.0f;
				playSFXOnce = false;
			}
		}
		else if(sweeped == true)
		{
			// The sweep also lasts two seconds; its end moves the tracker from 2 to 3.
			Vector3 direction 		= _player.transform.position - this.transform.position;
			_epath.RotateTowardsPlayer(direction);
			
			sweepTimer += Time.deltaTime;
			
			if(playSFXOnce == false)
			{
				m_SweepFX.GetComponent<AudioSource>().Play();
				playSFXOnce = true;
			}
			
			if(sweepTimer >= 2.0f)
			{
				sweeped = false;
				sequencerTracker++;
				sweepTimer = 0.0f;
				_epath.SetSweep(false);
				m_StopDistance = 15.0f;
				playSFXOnce = false;
			}
		}
		else if(invicible == false)
		{
			// The idle step is the vulnerable window. After three seconds it advances the tracker,
			// so 1 becomes 2 and 3 becomes 4, which wraps to 0. It also makes the boss
			// invulnerable again.
			Vector3 direction 		= _player.transform.position - this.transform.position;
			_epath.RotateTowardsPlayer(direction);
			idleTimer += Time.deltaTime;
			
			if(gunAudio.isPlaying == false)
			{
				gunAudio.Play();
			}
			
			m_StopDistance = 100.0f;
			
			if(idleTimer >= 3.0f)
			{
				sequencerTracker++;
				if(sequencerTracker >= 3)
				{
					sequencerTracker = 0;
				}
				invicible = true;
				idleTimer = 0.0f;
				
				gunAudio.Stop();
				
				_epath.SetBossIdle(false);
			}
		}
	}

	/// <summary>
	/// Every first call only sets can_shoot. The second call clears the previous attack's effects
	/// and animations, starts the step chosen by sequencerTracker, and alerts enemies within 50
	/// units.
	/// </summary>
	protected override void DoShoot()
	{
		m_StopDistance = 100.0f;
		
		if(can_shoot == false)
		{
			can_shoot = true; // keep this here. I know it seems foolish... but it works.
		}
		else
		{
			can_shoot = false;
			m_SweepFX.SetActive(false);
			_epath.SetSweep(false);
			_epath.anim.Stop("AttackSwipe");
			
			m_RoarFX.SetActive(false);
			_epath.SetRoar(false);
			_epath.SetBossIdle(false);
			_epath.anim.Stop("Roar");
			
			for(int i = 0; i < hitFXs.Count; i++)
			{
				hitFXs[i].SetActive(false);
			}
			
			if(sequencerTracker == 0)	// Scream Attack
			{
				bossMarker.SetActive(true);
				screamed = true;
				_epath.SetRoar(true);
				ScreamAttack();
			}
			else if(sequencerTracker == 1)	// Idle
			{
				bossMarker.SetActive(false);
				
				if(gunAudio.isPlaying == false)
				{
					gunAudio.Play();
				}
				
				// This idle, for step 1, plays the animation directly and does not set the
				// boss-idle flag that step 3 sets.
				_epath.anim.Stop(_epath.lastAnim);
				_epath.anim.Play("BossIdle");
				invicible = false;
			}
			else if(sequencerTracker == 2)	// Sweep attack
			{
				bossMarker.SetActive(true);
				_epath.SetSweep(true);
				sweeped = true;
				SweepAttack();
			}
			else if(sequencerTracker >= 3)	// Fill up and repeat
			{
				bossMarker.SetActive(false);
				
				if(gunAudio.isPlaying == false)
				{
					gunAudio.Play();
				}
				_epath.SetBossIdle(true);
				_epath.anim.Stop(_epath.lastAnim);
				_epath.anim.Play("BossIdle");
				invicible = false;
			}
			m_Combat.AggroArea(transform.position, 50.0f);
		}
	}
	
	/// <summary>
	/// Hits every layer 16 trigger within 15 units of a point three units in front of the boss.
	/// Each target's owner gets 90 grenade damage and, for the first four, a hit effect after 0.25
	/// seconds. The roar effect and a camera shake follow.
	/// </summary>
	protected void ScreamAttack()
	{
		int count = 0;
		Collider[] cols = Physics.OverlapSphere(transform.position + transform.forward * 3.0f, 15.0f);
		
		for(int i = 0; i < cols.Length; i++)
		{
			if(cols[i].gameObject.layer == 16)
			{
				// The trigger's owner object receives the damage; if no receiver exists, the
				// message is ignored.
				cols[i].gameObject.GetComponent<TriggerHelper>().toAttach.SendMessage("TakeGrenadeDamage", 90, SendMessageOptions.DontRequireReceiver);
					
				if(count < hitFXs.Count)
				{
					StartCoroutine(PlayHitFX(hitFXs[count], cols[i].gameObject.GetComponent<TriggerHelper>().toAttach.transform.position + new Vector3(0.0f, 2.5f, 0.0f), 0.25f));
					count++;
				}
			}
		}
		m_RoarFX.transform.position = transform.position;
		m_RoarFX.transform.forward = transform.forward;
		m_RoarFX.SetActive(true);
		Camera.main.SendMessage("Shake", 2.5f);
	}

	/// <summary>
	/// Uses the same area and damage as the roar. The hit effects show after 0.5 seconds and the
	/// effect faces backward.
	/// </summary>
	protected void SweepAttack()
	{
		int count = 0;
		m_SweepFX.transform.position = transform.position;
		m_SweepFX.transform.forward = -transform.forward;
		m_SweepFX.SetActive(true);
		Collider[] cols = Physics.OverlapSphere(transform.position + transform.forward * 3.0f, 15.0f);
		
		for(int i = 0; i < cols.Length; i++)
		{
			if(cols[i].gameObject.layer == 16)
			{
				cols[i].gameObject.GetComponent<TriggerHelper>().toAttach.SendMessage("TakeGrenadeDamage", 90, SendMessageOptions.DontRequireReceiver);
				if(count < hitFXs.Count)
				{
					StartCoroutine(PlayHitFX(hitFXs[count], cols[i].gameObject.GetComponent<TriggerHelper>().toAttach.transform.position + new Vector3(0.0f, 2.5f, 0.0f), 0.5f));
					count++;
				}
			}
		}
	}
	
	/// <summary>
	/// Moves a pooled effect to the hit point and shows it after the delay; DoShoot hides it again
	/// on the next attack.
	/// </summary>
	private IEnumerator PlayHitFX(GameObject fx, Vector3 pos, float time)
	{
		yield return new WaitForSeconds(time);
		
		fx.transform.position = pos;
		fx.SetActive(true);
	}
	
	/// <summary>
	/// Left empty, so the base class fixed-step logic does not run for this boss.
	/// </summary>
	protected override void FixedUpdate()
	{
	}
}
