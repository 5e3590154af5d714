/*
 * Drives a tank that the player can board, steer, fire from and lose. Start spawns a trigger
 * helper whose blocker collider sits in the pathfinding graph, a HUD health bar, an inactive
 * explosion and, given an era, two occupant figures. ClickedOnTank sends the player toward the
 * tank and enlarges the blocker, and Triggered, when the helper reports contact, opens the blocker
 * and puts the player in the vehicle. While driven, Update handles healing, ceasing fire and the
 * health bar timer, and FixedUpdate turns the tank through VehiclePathing. Damage leads to
 * CheckDeath, which sets off the explosion and a coroutine that removes the tank.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VehicleControl : Actor 
{

	/// <summary>
	/// Set from currentTarget each driven frame.
	/// </summary>
	private Vector3 lastTargetDirection = Vector3.zero;
	/// <summary>
	/// Updated in FixedUpdate only while a target exists, so with no target it holds where the tank
	/// stood when it last had one.
	/// </summary>
	private Vector3 lastPosition = Vector3.zero;
	private bool controllable = true;

	public string TankEra = string.Empty;

	public Weapon weapon;
	public GameObject currentTarget;
	public GameObject m_TriggerObject;

	/// <summary>
	/// Starts at 1 so the first heal tick lands on the first driven frame after AddHealth.
	/// </summary>
	private float healTimer = 1.0f;

	/// <summary>
	/// Turn direction passed to VehiclePathing: the spawn orientation after boarding, then the unit
	/// vector to the target while firing or in attack pose.
	/// </summary>
	private Vector3 dir;
	public CombatManager c_manager;
	private float SightDistance; //Distance the tank can see. Points are given by combat manager
	private float roundTimer; //Timer for rounds
	private bool startTimer; //Starts timer to check attack rounds
	private VehiclePathing vehicleAI;
	protected float m_Health;
	public float m_MaxHealth;
	private GameObject _material;
	private bool inAttackPose;
	private GameObject sequencer;
	private bool inShadows;
	private bool inVehicle;
	private Vector3 originalOrient;
	public bool doOnce;
	private bool goingToTank;
	public GameObject explosion; //Fusion reactor variable
	private GameObject fusionexpl;
	private GameObject pointPivot;
	public List<GameObject> originalOccupants;
	public List<Transform> occupantsPos;
	private float killOccupantsTimer;
	private GameObject shootingTarget;
	private GameObject healthEffect;
	private bool healing;
	private int healingAmount;
	private int healingTotal;
	public bool tooClose;
	public AudioSource m_ExplosionSound;
	
	/// <summary>
	/// Destroys any occupant figures Update has not yet removed, so they do not outlive the tank.
	/// </summary>
	void OnDestroy()
	{
		for(int i = 0; i < originalOccupants.Count; i++)
		{
			Destroy(originalOccupants[i]);
		}
		originalOccupants.Clear();
		originalOccupants.TrimExcess();
		occupantsPos.Clear();
		occupantsPos.TrimExcess();
	}

	void Start ()
	{
		// Runs the Actor setup first, since the code below reads m_HealthBar and sets
		// m_fHealthFadeOut.
		base.Start();
		
		_material = transform.FindChild("Tank").gameObject;
		// The helper is spawned 2 units above the "Tank" child and told which vehicle it belongs
		// to, so its contact can come back through Triggered.
		m_TriggerObject = (GameObject)Instantiate(Resources.Load("Triggers/TriggerHelper_Tank"),
			new Vector3(_material.transform.position.x, _material.transform.position.y+2,_material.transform.position.z),transform.rotation);
		m_TriggerObject.GetComponent<TriggerHelper_Tank>().toAttach = gameObject;
		originalOrient = transform.rotation.eulerAngles;

		// A HUD bar is built only when none is set, and it follows the "HealthPivot" child from
		// the main camera into the HUD camera.
		if(m_HealthBar == null)
		{
			GameObject _uiCamera = GameObject.FindGameObjectWithTag("HUDCamera");
			m_HealthBar = (GameObject)Instantiate(Resources.Load("HUD/VehicleHUD"));
			m_progressBar = m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>();
			m_HealthBar.GetComponent<UIFollowTarget>().target = transform.Find("HealthPivot");
			m_HealthBar.GetComponent<UIFollowTarget>().gameCamera = Camera.main;
			m_HealthBar.GetComponent<UIFollowTarget>().uiCamera = _uiCamera.GetComponent<Camera>();
			
			m_HealthBar.transform.parent = _uiCamera.transform;
			m_HealthBar.name = transform.name+" Health Bar";
		}
		m_Health = m_MaxHealth;

		c_manager = GameObject.Find("Combat Manager").GetComponent<CombatManager>();
		SightDistance = c_manager.GetCombatRange();

		vehicleAI = gameObject.GetComponent<VehiclePathing>();

		// Made once here and kept inactive, so Explode only has to place and show it.
		fusionexpl = (GameObject)Instantiate(explosion);
		fusionexpl.name = "TimeBombExpl";
		fusionexpl.SetActive(false);
		
		weapon = GetComponentInChildren<Weapon>();

		if(transform.FindChild("PointPivot") != null)
		{
			pointPivot = transform.FindChild("PointPivot").gameObject;
		}

		originalOccupants = new List<GameObject>();

		// The loop reads occupantsPos[0] and [1], so a tank with an era needs at least two
		// occupant positions.
		if(occupantsPos.Count > 0 && TankEra != string.Empty)
		{
			for(int i = 0; i < 2; i++)
			{
				// The prefab path is built from the era, e.g. "Characters/" + TankEra +
				// "_TankBuddy".
				GameObject newOccupant = Resources.Load("Characters/"+TankEra+"_TankBuddy") as GameObject;
				GameObject clone = Instantiate(newOccupant, occupantsPos[i].position, occupantsPos[i].rotation) as GameObject;
				clone.transform.parent = occupantsPos[i];
				originalOccupants.Add(clone);
			}

		}

		m_fHealthFadeOut = 0f;
		//StopAudioSource
		GetComponent<AudioSource>().Stop();
	}

	public void SetHealthBarActive(bool state)
	{
		if(state)
		{
			// Showing the bar also gives it 5 seconds on the fade countdown that Update runs while
			// the tank is driven.
			m_fHealthFadeOut = 5.0f;
		}
		m_HealthBar.gameObject.SetActive(state);
	}

	public void SetControllable(bool state)
	{
		controllable = state;
	}

	public void SetToStun()
	{
		inVehicle = false;
	}

	/// <summary>
	/// heal is a percent of maximum health, spread over ten ticks. With max 100, health 50 and heal
	/// 20, each tick adds (int)(100*0.2/10) = 2 and the goal is (int)(100*0.2+50) = 70, capped at
	/// the maximum.
	/// </summary>
	public void AddHealth(int heal, GameObject healthParticle)
	{
		healthEffect = healthParticle;
		healingAmount = (int)(m_MaxHealth*((float)heal*.01f)/10);
		healingTotal = (int)(m_MaxHealth*((float)heal*.01f)+m_Health);
		if(healingTotal>m_MaxHealth)
		{
			healingTotal = (int)m_MaxHealth;
		}
		healing = true;
	}
	
	/// <summary>
	/// Called from Update about once a second while driven, it adds one tick and stops healing and
	/// removes the particle once the goal or the maximum is reached. In the example above it takes
	/// ten ticks to reach 70.
	/// </summary>
	public void Healing()
	{
		SetHealthBarActive(true);
		m_fHealthFadeOut = 3.0f;
		m_Health+=healingAmount;
		if(m_Health>=m_MaxHealth)
		{
			m_Health = m_MaxHealth;
			healing = false;
			if(healthEffect != null)
			{
				Destroy(healthEffect.gameObject);	
			}		
		}
		else if (m_Health >= healingTotal)
		{
			healing = false;
			if(healthEffect != null)
			{
				Destroy(healthEffect.gameObject);	
			}
		}
		m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
		m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
	}
	
	public void ClickedOnTank()
	{
		// Boarding is allowed only when the tank is empty, controllable and the next player is not
		// already in a vehicle. Otherwise the click only shows the health bar.
		if(!inVehicle && controllable && !c_manager.getNextPlayer().GetComponent<Player>().InVehicle())
		{
			Debug.Log("Clicked on tank");
			if(pointPivot != null)
			{
				Destroy(pointPivot);
			}
			
			c_manager.GoToVehicle(this.gameObject);
			goingToTank = true;

			//Block player from exiting vehicle by scaling up BoxCollider forward
			BoxCollider boxCollider = m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.collider as BoxCollider;
			// The enlarged blocker is pushed into the A* graph so paths cannot leave through it
			// while the player walks over.
			boxCollider.size = new Vector3(3, 1, 6);

			Bounds b = m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.collider.bounds;

			AstarPath.active.UpdateGraphs(b);
		}
		else
		{
			SetHealthBarActive(true);
		}
	}

	public void Triggered(Collider other)
	{
		// goingToTank is set only by ClickedOnTank and doOnce stays set afterwards, so a stray
		// trigger contact does not put anyone in the tank.
		if(!doOnce && goingToTank)
		{
			// The exit hint is shown once per install, kept by the "EnteredTank" PlayerPrefs key,
			// and the CommLink HUD is created when the scene has none.
			if(!PlayerPrefs.HasKey("EnteredTank"))
			{
				GameObject commLink = GameObject.Find("CommLink");
				CommLinkHandler commLinkRef;

				if(commLink == null)
				{
					GameObject cl = Resources.Load("HUD/CommLink") as GameObject;
					GameObject cllink = Instantiate(cl, Vector3.zero, Quaternion.identity) as GameObject;
					cllink.transform.parent = GameObject.FindGameObjectWithTag("HUDCamera").transform;
					cllink.transform.localScale = Vector3.one;
					cllink.transform.localPosition = Vector3.zero;

					commLinkRef = cllink.GetComponent<CommLinkHandler>();
					cllink.name = "CommLink";

				}
				else
				{
					commLinkRef = commLink.GetComponent<CommLinkHandler>();
				}

				Debug.Log(commLinkRef);
				commLinkRef.UpdateCommLinkText("Double Tap Tank to Exit");

				PlayerPrefs.SetInt("EnteredTank", 1);
				PlayerPrefs.Save();
			}

			// The bounds are read before the blocker is turned off, so the graph update covers the
			// area it took up.
			Bounds b = m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.collider.bounds;

			m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.SetActive(false);

			AstarPath.active.UpdateGraphs(b);

			// The tank's first turn after boarding is toward its spawn orientation.
			dir = originalOrient;
			c_manager.GetInVehicle(this.gameObject);
			GetComponent<AudioSource>().Play();
			inVehicle = true;
			GetComponent<VehiclePathing>().InUse(true);
			doOnce = true;
			goingToTank = false;
		}
	}
	
	public bool InVehicle()
	{
		return inVehicle;
	}

	public void SetInVehicle(bool state)
	{
		inVehicle = state;
	}
	
	public void SetStealthStatus(bool state)
	{
		inShadows = state;
	}
	
	public bool GetStealthStatus()
	{
		return inShadows;
	}
	
	/// <summary>
	/// The slider is refreshed only while the bar is visible; when Update shows the bar again it
	/// writes the current value first.
	/// </summary>
	void TakeDamage(int damage)
	{
		m_fHealthFadeOut = 3.0f;
		m_Health -= damage;
		if(m_HealthBar.gameObject.activeSelf)
		{
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
		}
		CheckDeath();
		
	}
	
	IEnumerator Flash()
	{
		_material.renderer.material.color = Color.white;
		yield return new WaitForSeconds(0.2f);
		_material.renderer.material.color = Color.gray;
	}

	public void Explode()
	{

		// The prepared explosion is moved 2 units below the tank and detached, so destroying the
		// tank does not take it along.
		fusionexpl.SetActive(true);
		fusionexpl.transform.position = new Vector3(transform.position.x, transform.position.y-2, transform.position.z);
        fusionexpl.transform.parent = null;
		fusionexpl.transform.rotation = Quaternion.identity;
		// A HideOnAnimFinish component is given the explosion's child Animator animation and
		// enabled after playback starts.
		HideOnAnimFinish hider = fusionexpl.AddComponent<HideOnAnimFinish>();
		hider.m_Animation = fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>();
		
		fusionexpl.transform.FindChild("MODifyer").FindChild("Animator").GetComponent<Animation>().Play();
		
		hider.EnableAnimFinish();
	}
	
	void TakeGrenadeDamage(float damage)
	{
		m_fHealthFadeOut = 3.0f;
			m_Health-=damage;
		if(m_HealthBar.gameObject.activeSelf)
		{
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
			m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
		}
		
		CheckDeath();
	}
	
	/// <summary>
	/// At zero or below, the explosion sound is detached before the tank is destroyed so it can
	/// keep playing.
	/// </summary>
	public void CheckDeath()
	{
		if(m_Health <= 0)
		{
			Explode();
			m_ExplosionSound.transform.parent = null;
			m_ExplosionSound.Play();
			new WaitForSeconds(.75f);
			StartCoroutine(DestroySelf());
		}
	}
	
	/// <summary>
	/// Waits for the end of the frame, then tells the combat manager and destroys the health bar,
	/// the trigger helper and the tank.
	/// </summary>
	IEnumerator DestroySelf()
	{	
		yield return new WaitForEndOfFrame();
		GetComponent<AudioSource>().Stop();
		StopAllCoroutines();
		c_manager.VehicleDestroyed(gameObject);
		Destroy(m_HealthBar);
		Destroy(m_TriggerObject);
		Destroy(gameObject);
		yield break;
	}
	
	void Update()
	{	
		// An empty tank has its input turned off while the next player drives another vehicle.
		// tooClose keeps input from being turned back on.
		if(c_manager.getNextPlayer() != null)
		{
			if(!inVehicle && c_manager.getNextPlayer().GetComponent<Player>().InVehicle())
			{
				gameObject.GetComponent<InputManager>().enabled = false;
			}
			else if(!tooClose)
			{
				gameObject.GetComponent<InputManager>().enabled = true;
			}
		}
		else if(!tooClose)
		{
			gameObject.GetComponent<InputManager>().enabled = true;
		}

		//Destroys clone occupants if they aren't used when the tank is taken
		if(originalOccupants.Count > 0)
		{
			// Occupant figures are removed once this timer passes 3 seconds.
			killOccupantsTimer+=Time.deltaTime;
			if(killOccupantsTimer>=3)
			{
				for(int i = 0; i < originalOccupants.Count; i++)
				{
					GameObject toRemove = originalOccupants[i];
					originalOccupants.Remove(toRemove);
					Destroy(toRemove);
				}
			}
		}

		//Prevents clicking on tank while its being driven
		if(inVehicle && controllable)
		{
			m_TriggerObject.tag = gameObject.tag;
			// While driven, the tank's path target follows the current player's A* target.
			GetComponent<VehiclePathing>().target.position = c_manager.getPlayer().GetComponent<AstarAI>().target.position;
			
			c_manager.StayInVehicle(gameObject);

			if(currentTarget != null)
			{
				lastTargetDirection = currentTarget.transform.position;
			}

			//Add health
			if(healing)
			{
				healTimer+=Time.deltaTime;
				// Healing runs at most once per second of driven time.
				if(healTimer>=1)
				{
					Healing();
					healTimer = 0;
				}
			}

			//Cease firing when the target is dead
			if(shootingTarget != null)
			{
				//enemy died before trayectory was complete
				if(shootingTarget.GetComponent<EnemyPathing>() != null)
				{
					// The weapon stops if the target it fired at has died in the meantime.
					if(shootingTarget.GetComponent<EnemyPathing>().GetDeathStatus())
					{
						weapon.CeaseFire();
					}
				}
			}
			
			// m_fHealthFadeOut counts down the seconds the bar stays visible, and damage, firing
			// and healing push it back up.
			if(m_fHealthFadeOut >0)
			{
				if(!m_HealthBar.gameObject.activeSelf)
				{
					m_HealthBar.gameObject.SetActive(true);
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().sliderValue = m_Health/m_MaxHealth;
					m_HealthBar.transform.FindChild("Progress Bar").GetComponent<UISlider>().ForceUpdate();
				}
				m_fHealthFadeOut-=Time.deltaTime;
			}
			else
			{
				m_HealthBar.gameObject.SetActive(false);
			}
		}
		else
		{
			// An inactive blocker marks a tank just left. Its collider goes back to its original
			// size, it is turned on again and the graph is updated over its bounds.
			if(!m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.activeSelf)
			{
				//Unblock player that is exiting the vehicle by scaling down the box collider back to its original size
				BoxCollider boxCollider = m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.collider as BoxCollider;
				boxCollider.size = m_TriggerObject.GetComponent<TriggerHelper_Tank>().blockerOrigScale;
				m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.SetActive(true);
				Bounds b = m_TriggerObject.GetComponent<TriggerHelper_Tank>().blocker.collider.bounds;
				
				AstarPath.active.UpdateGraphs(b);
			}
			m_HealthBar.gameObject.SetActive(false);
		}
		
	}
	
	void FixedUpdate()
	{

		//rotate without target
		if(inVehicle && controllable)
		{
			
			if(currentTarget == null)
			{
				// With no target, the tank turns toward dir only while it stands where it last
				// stood with a target. Otherwise it passes zero.
				if(lastPosition == transform.position)
				{
					vehicleAI.RotateTowardsEnemy(dir);
				}
				else
				{
					vehicleAI.RotateTowardsEnemy(Vector3.zero);
				}
			}
			else if(currentTarget != null && weapon.IsFiring())
			{
				dir = (currentTarget.transform.position-transform.position).normalized;
				vehicleAI.RotateTowardsEnemy(dir);
				m_fHealthFadeOut = 3.0f;
			}
			else if(currentTarget != null && !weapon.IsFiring())
			{
				// With a target but no fire, it keeps aiming only in attack pose.
				if(inAttackPose)
				{
					dir = (currentTarget.transform.position-transform.position).normalized;
					vehicleAI.RotateTowardsEnemy(dir);
				}
				else if(!inAttackPose)
				{
					vehicleAI.RotateTowardsEnemy(Vector3.zero);
				}
			}
			if(currentTarget != null)
			{
				lastPosition = transform.position;
			}
		}
	}
	
	public void setAttackPose(bool state)
	{
		inAttackPose = state;
	}
	
	public bool getAttackPose()
	{
		return inAttackPose;
	}
	
	public void Shoot(GameObject target)
	{
		// Nothing happens unless the tank is occupied. Only a tank tagged "Vehicle_Control" takes
		// the attack pose, and firing also ends stealth.
		if(target != null && inVehicle)
		{
			if(!inAttackPose && gameObject.tag == "Vehicle_Control")
			{
				inAttackPose = true;
			}
			inShadows = false;
			startTimer = true;
			
			currentTarget = target;
			weapon.target = target.transform;
			// Kept so Update can cease fire once this target's EnemyPathing reports death.
			shootingTarget = target;
			weapon.Fire();
			
		}
	}
}
