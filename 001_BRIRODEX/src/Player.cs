using UnityEngine;

/// <summary>
/// Combat side of a squad member (the AstarAI on the same object walks it): its weapon and the
/// target it keeps shooting, health and its HUD bar, damage from enemies and hazards, death and
/// revive, stealth and the ride in a tank.
/// </summary>
public class Player : MonoBehaviour
{
	public Weapon weapon;
	/// <summary>
	/// Squad slot, also the index of the member's ability bar on the MissionController.
	/// </summary>
	public int slotID;
	public float m_MaxHealth = 100;
	/// <summary>
	/// A stealth weapon does not give the squad away when it fires.
	/// </summary>
	public bool stealthWeapon;
	/// <summary>
	/// Where the tank was boarded, for a member that could not get in at that moment.
	/// </summary>
	public Vector3 vehiclePosition;

	private float m_Health;
	private float m_fDamageModifier = 1.0f;
	private bool m_bInvincible;
	private bool m_bInVehicle;
	private bool m_bStealth;
	private bool m_bAttackPose;
	private bool m_bShocked;
	private float m_fShockTimer;
	private GameObject m_Target;
	private float m_fNextFire;
	private GameObject m_HealthBar;
	private float m_fHealthFadeOut;
	private AstarAI m_AI;
	private CombatManager m_Combat;

	void Start()
	{
		m_AI = GetComponent<AstarAI>();
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
			m_Combat = combat.GetComponent<CombatManager>();
		m_Health = m_MaxHealth;
		if(weapon == null)
			weapon = GetComponentInChildren<Weapon>();

		GameObject hud = GameObject.FindGameObjectWithTag("HUDCamera");
		Transform pivot = transform.Find("HealthPivot");
		if(hud != null && pivot != null)
		{
			m_HealthBar = (GameObject)Instantiate(Resources.Load("HUD/PlayerHUD"));
			UIFollowTarget follow = m_HealthBar.GetComponent<UIFollowTarget>();
			if(follow != null)
			{
				follow.target = pivot;
				follow.gameCamera = Camera.main;
				follow.uiCamera = hud.GetComponent<Camera>();
			}
			m_HealthBar.transform.parent = hud.transform;
			m_HealthBar.name = transform.name + " Health Bar";
			m_HealthBar.SetActive(false);
		}
	}

	void OnDestroy()
	{
		if(m_HealthBar != null)
			Destroy(m_HealthBar);
	}

	/// <summary>
	/// Keeps shooting the target until it is dead or gone; a new burst starts once the last one
	/// ended and the pause of two over the fire rate has passed.
	/// </summary>
	void Update()
	{
		// A member left outside the tank dead or frozen boards it once it is up again.
		if(m_bInVehicle && !IsDead() && (m_AI == null || !m_AI.GetFrozen()))
		{
			transform.position = vehiclePosition;
			gameObject.SetActive(false);
			return;
		}
		if(m_bShocked)
		{
			m_fShockTimer += Time.deltaTime;
			if(m_fShockTimer >= 1.0f)
				m_bShocked = false;
		}

		if(m_HealthBar != null && m_fHealthFadeOut > 0)
		{
			m_fHealthFadeOut -= Time.deltaTime;
			if(m_fHealthFadeOut <= 0)
				m_HealthBar.SetActive(false);
		}

		if(weapon == null || IsDead() || (m_AI != null && m_AI.GetFrozen()))
			return;
		if(m_Target == null || !TargetAlive(m_Target) || m_bInVehicle)
		{
			if(weapon.target != null || weapon.IsFiring())
				StopShooting();
			return;
		}

		Vector3 dir = m_Target.transform.position - transform.position;
		dir.y = 0;
		if(dir.magnitude > weapon.range)
		{
			if(weapon.IsFiring())
				weapon.CeaseFire();
			return;
		}
		if(dir != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(dir);
		if(!weapon.IsFiring() && Time.time >= m_fNextFire)
		{
			weapon.target = m_Target.transform;
			weapon.isEnemy = false;
			weapon.Fire();
			if(m_AI != null)
				m_AI.SetFiringStatus(true);
			m_fNextFire = Time.time + 2.0f / Mathf.Max(weapon.fireRate, 1.0f);
		}
	}

	/// <summary>
	/// Makes target the member's target; CombatManager calls it when the player taps an enemy.
	/// </summary>
	public void Shoot(GameObject target)
	{
		if(target == null || weapon == null || IsDead() || m_bInVehicle)
			return;
		if(m_Target != target && weapon.IsFiring())
			weapon.CeaseFire();
		m_Target = target;
		m_bAttackPose = true;
		m_fNextFire = 0;
		if(m_AI != null)
			m_AI.SetAttackingStatus(true);
	}

	private void StopShooting()
	{
		weapon.CeaseFire();
		weapon.target = null;
		m_Target = null;
		m_bAttackPose = false;
		if(m_AI != null)
		{
			m_AI.SetFiringStatus(false);
			m_AI.SetAttackingStatus(false);
		}
	}

	private bool TargetAlive(GameObject target)
	{
		if(!target.activeSelf)
			return false;
		EnemyPathing enemyPath = target.GetComponent<EnemyPathing>();
		if(enemyPath != null)
			return !enemyPath.GetDeathStatus();
		MonkeyPathing monkeyPath = target.GetComponent<MonkeyPathing>();
		if(monkeyPath != null)
			return !monkeyPath.GetDeathStatus();
		DestructibleObject destructible = target.GetComponent<DestructibleObject>();
		if(destructible != null)
			return destructible.GetHealth() > 0;
		return true;
	}

	private bool IsDead()
	{
		return m_AI != null && m_AI.GetDeathStatus();
	}

	/// <summary>
	/// Puts a new weapon in the member's WeaponSlot node and makes it the one that fires; the old
	/// one is removed.
	/// </summary>
	public void AttachWeapon(Weapon newWeapon)
	{
		if(weapon != null && weapon != newWeapon)
		{
			weapon.CeaseFire();
			Destroy(weapon.gameObject);
		}
		Component[] nodes = gameObject.GetComponentsInChildren(typeof(Transform), true);
		foreach(Transform node in nodes)
		{
			if(node.gameObject.tag == "WeaponSlot")
			{
				newWeapon.transform.parent = node;
				newWeapon.transform.localPosition = Vector3.zero;
				newWeapon.transform.localRotation = Quaternion.identity;
				break;
			}
		}
		newWeapon.isEnemy = false;
		if(newWeapon.weaponInfo != null)
			newWeapon.SetForPlayer();
		weapon = newWeapon;
	}

	/// <summary>
	/// Bullets and lasers. The armor boost halves the damage, god mode ignores it.
	/// </summary>
	void TakeDamage(float damage)
	{
		if(m_bInvincible || m_bInVehicle || IsDead() || m_Health <= 0)
			return;
		m_Health -= damage * m_fDamageModifier;
		ShowHealth();
		if(m_Health <= 0)
			Die();
	}

	/// <summary>
	/// Rockets, grenades and boss sweeps: the same damage, and the member is blown off its feet.
	/// </summary>
	void TakeGrenadeDamage(float damage)
	{
		if(m_bInvincible || m_bInVehicle || IsDead())
			return;
		if(m_AI != null)
			m_AI.SetBlownUp(true);
		TakeDamage(damage);
	}

	/// <summary>
	/// The frost giant's breath: its damage, and a survivor is frozen until tapped free.
	/// </summary>
	void FrozenBreath(float damage)
	{
		TakeDamage(damage);
		if(!IsDead() && !m_bInvincible && m_AI != null)
			m_AI.SetFrozen(true);
	}

	/// <summary>
	/// Tesla coil and static discharge: 25 damage on the first shock, nothing more while the
	/// shock lasts (1 second).
	/// </summary>
	public void SetShocked()
	{
		if(!m_bShocked)
			TakeDamage(25);
		m_bShocked = true;
		m_fShockTimer = 0;
	}

	/// <summary>
	/// The member falls: its bar and ability slot go off. When it was the last one standing the
	/// revive panel opens, otherwise the HUD shows that a member is down.
	/// </summary>
	private void Die()
	{
		m_Health = 0;
		if(m_AI != null)
			m_AI.SetHasDied(true);
		if(weapon != null)
			StopShooting();
		m_bStealth = false;
		if(m_HealthBar != null)
			m_HealthBar.SetActive(false);
		// The member's tap proxy stays on the body, for a tap to revive it.
		foreach(TriggerHelper proxy in FindObjectsOfType(typeof(TriggerHelper)))
			if(proxy.toAttach == gameObject)
				proxy.newPosition = transform.position;

		GameObject missionObj = GameObject.FindGameObjectWithTag("MissionController");
		if(missionObj != null)
		{
			MissionController mission = missionObj.GetComponent<MissionController>();
			if(mission.abilityHandlers != null && slotID < mission.abilityHandlers.Length && mission.abilityHandlers[slotID] != null)
				mission.abilityHandlers[slotID].GetComponent<UIPanel>().enabled = false;
		}

		GameObject hudCamera = GameObject.FindGameObjectWithTag("HUDCamera");
		HUDManager hud = hudCamera != null ? hudCamera.transform.GetComponentInChildren<HUDManager>() : null;
		if(hud == null || m_Combat == null)
			return;
		if(m_Combat.DeathOnlyCheck() == null)
			hud.OpenRevival(gameObject);
		else
			hud.DisplayMissionStatus();
	}

	/// <summary>
	/// Full health again after a revive.
	/// </summary>
	public void ResetHealth()
	{
		m_Health = m_MaxHealth;
		ShowHealth();
	}

	private void ShowHealth()
	{
		if(m_HealthBar == null)
			return;
		m_HealthBar.SetActive(true);
		m_fHealthFadeOut = 3.0f;
		Transform bar = m_HealthBar.transform.FindChild("Progress Bar");
		if(bar != null)
		{
			bar.GetComponent<UISlider>().sliderValue = Mathf.Max(m_Health, 0) / m_MaxHealth;
			bar.GetComponent<UISlider>().ForceUpdate();
		}
	}

	/// <summary>
	/// Shows the bar for 3 seconds, or hides it at once.
	/// </summary>
	public void SetHealthBarActive(bool state)
	{
		if(state && !IsDead() && !m_bInVehicle)
		{
			ShowHealth();
		}
		else if(m_HealthBar != null)
		{
			m_HealthBar.SetActive(false);
			m_fHealthFadeOut = 0;
		}
	}

	/// <summary>
	/// The armor boost sets 0.5: every hit then does half damage.
	/// </summary>
	public void SetDamageModifier(float modifier)
	{
		m_fDamageModifier = modifier;
	}

	public void SetInvincible(bool state)
	{
		m_bInvincible = state;
	}

	public void SetInVehicle(bool state)
	{
		m_bInVehicle = state;
		if(state && weapon != null)
			StopShooting();
	}

	public bool InVehicle()
	{
		return m_bInVehicle;
	}

	public void SetStealthStatus(bool state)
	{
		m_bStealth = state;
	}

	public bool GetStealthStatus()
	{
		return m_bStealth;
	}

	public bool GetStealthWeapon()
	{
		return stealthWeapon;
	}

	/// <summary>
	/// True while the member stands with its weapon raised at a target.
	/// </summary>
	public bool getAttackPose()
	{
		return m_bAttackPose;
	}

	/// <summary>
	/// The "setAttackPose" message the formation sends when it orders the squad to move.
	/// </summary>
	void setAttackPose(bool state)
	{
		m_bAttackPose = state;
	}

	public void SetMuzzleInactive()
	{
		if(weapon != null && weapon.muzzleJoint != null)
			weapon.muzzleJoint.SetActive(false);
	}
}
