using UnityEngine;
using System;

/// <summary>
/// A squad member placed as a defender of the player's multiplayer base. It keeps the weapon and
/// stats chosen for it (saved with the base), and in a raid it shoots the raiding squad members
/// that come within range until its health is gone.
/// </summary>
public class TimeGuardianEnemy : MonoBehaviour
{
	public int m_MaxHealth = 100;
	public MPManager.Weapons m_Weapon = MPManager.Weapons.PurpleLaser;
	public float damage_MP = 10.0f;
	/// <summary>
	/// The store's fire rate, in tenths while editing the base (40); the raid loads it divided
	/// by ten (4 shots a burst).
	/// </summary>
	public float fireRate_MP = 4.0f;
	public float range_MP = 14.0f;
	public int weaponLevel = 1;

	private float m_Health = -1;
	private Weapon m_Gun;
	private CombatManager m_Combat;
	private GameObject m_Target;
	private float m_fNextFire;
	private bool m_bDead;

	void Start()
	{
		if(m_Health < 0)
			m_Health = m_MaxHealth;
		m_Gun = GetComponentInChildren<Weapon>();
		GameObject combat = GameObject.Find("Combat Manager");
		if(combat != null)
			m_Combat = combat.GetComponent<CombatManager>();
		ApplyWeapon();
		InputManager input = GetComponent<InputManager>();
		if(input != null)
			input.onTouchStart += OnTouchStart;
	}

	public void SetHealth(int health)
	{
		m_Health = health;
	}

	public void SetPortalEnemyHealth(float health)
	{
		m_MaxHealth = (int)health;
		m_Health = health;
	}

	/// <summary>
	/// Picks the weapon by its saved enum name, e.g. "PurpleLaser".
	/// </summary>
	public void SetWeaponByEnumName(string weaponName, bool applyNow)
	{
		if(Enum.IsDefined(typeof(MPManager.Weapons), weaponName))
			m_Weapon = (MPManager.Weapons)Enum.Parse(typeof(MPManager.Weapons), weaponName);
		if(applyNow)
			ApplyWeapon();
	}

	/// <summary>
	/// Picks the weapon by its store name: "Purple Laser Rifle" is PurpleLaser, "Gatling Gun" is
	/// GatlingLaser; a name that matches nothing gives the purple laser.
	/// </summary>
	public void SetWeaponByName(string itemName, bool applyNow)
	{
		string joined = itemName.Replace(" ", string.Empty);
		string firstWord = itemName.Split(' ')[0];
		m_Weapon = MPManager.Weapons.PurpleLaser;
		foreach(MPManager.Weapons w in Enum.GetValues(typeof(MPManager.Weapons)))
		{
			string wName = w.ToString();
			if(joined == wName || joined.StartsWith(wName) || wName.StartsWith(firstWord))
			{
				m_Weapon = w;
				break;
			}
		}
		if(applyNow)
			ApplyWeapon();
	}

	public void SetWeaponDamage(float damage)
	{
		damage_MP = damage;
		ApplyWeapon();
	}

	public void SetWeaponFireRate(float rate)
	{
		fireRate_MP = rate;
		ApplyWeapon();
	}

	public void SetWeaponRange(float range)
	{
		range_MP = range;
		ApplyWeapon();
	}

	public void SetWeaponLevel(int level)
	{
		weaponLevel = level;
	}

	private void ApplyWeapon()
	{
		if(m_Gun != null)
		{
			m_Gun.SetForEnemy(false, damage_MP, Mathf.Max(fireRate_MP, 1.0f));
			m_Gun.range = range_MP;
			m_Gun.isEnemy = true;
		}
	}

	protected void OnTouchStart(Gesture gesture)
	{
		if(m_Combat != null && !m_bDead)
			m_Combat.AddTarget(gameObject);
	}

	/// <summary>
	/// In a raid: faces and shoots the closest squad member in range, a burst at a time.
	/// </summary>
	void Update()
	{
		if(m_Combat == null || m_bDead || m_Gun == null || m_Combat.m_bPaused)
			return;
		m_Target = m_Combat.GetClosestPlayer(transform.position);
		if(m_Target == null || Vector3.Distance(m_Target.transform.position, transform.position) > range_MP)
		{
			if(m_Gun.IsFiring())
				m_Gun.CeaseFire();
			return;
		}
		Vector3 dir = m_Target.transform.position - transform.position;
		dir.y = 0;
		if(dir != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(dir);
		if(!m_Gun.IsFiring() && Time.time >= m_fNextFire)
		{
			m_Gun.target = m_Target.transform;
			m_Gun.Fire();
			m_fNextFire = Time.time + 2.0f / Mathf.Max(fireRate_MP, 1.0f);
		}
	}

	void TakeDamage(float damage)
	{
		if(m_bDead)
			return;
		m_Health -= damage;
		if(m_Health <= 0)
		{
			m_bDead = true;
			if(m_Gun != null)
				m_Gun.CeaseFire();
			Destroy(gameObject);
		}
	}

	void TakeGrenadeDamage(float damage)
	{
		TakeDamage(damage);
	}
}
