using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of the guns carried by the squad, the enemies and the tanks: the stats (damage, fire
/// rate, range, accuracy), the target, the firing state and the muzzle flash. Fire and CeaseFire
/// are what the subclasses make their own; SetForPlayer and SetForEnemy fill the stats.
/// </summary>
public class Weapon : MonoBehaviour
{
	public float damage = 10.0f;
	/// <summary>
	/// Shots in one burst for the burst guns; two over it is the time between shots.
	/// </summary>
	public float fireRate = 4.0f;
	public float range = 14.0f;
	/// <summary>
	/// 1 shoots straight at the target; lower values add sideways spread.
	/// </summary>
	public float accuracy = 1.0f;
	public GameObject hitEffect;
	public GameObject muzzleJoint;
	public Animation muzzleFlashAnim;
	public Transform target;
	public bool isEnemy;
	public bool isFiring;
	public bool isTrueFiring;
	/// <summary>
	/// The store entry of a squad weapon; null on enemy and tank guns.
	/// </summary>
	public WeaponItem weaponInfo;
	public List<GameObject> m_Projectiles;
	public float originalDamage;

	private float m_fFlashOff;

	protected virtual void Start()
	{
		if(m_Projectiles == null)
			m_Projectiles = new List<GameObject>();
		if(weaponInfo != null && !isEnemy)
			SetForPlayer();
		originalDamage = damage;
		if(muzzleJoint != null)
			muzzleJoint.SetActive(false);
	}

	/// <summary>
	/// Hides the muzzle 0.1 seconds after the last flash once the gun has stopped firing.
	/// </summary>
	protected virtual void Update()
	{
		if(!isFiring)
		{
			isTrueFiring = false;
			if(muzzleJoint != null && muzzleJoint.activeSelf && Time.time >= m_fFlashOff)
				muzzleJoint.SetActive(false);
		}
	}

	/// <summary>
	/// Squad stats from the store entry: accuracy is kept in percent (65 gives 0.65) and the fire
	/// rate in tenths (40 gives 4).
	/// </summary>
	public virtual void SetForPlayer()
	{
		if(weaponInfo == null)
			return;
		accuracy = weaponInfo.accuracy / 100f;
		damage = weaponInfo.damage;
		fireRate = Mathf.Round(weaponInfo.fireRate / 10f);
		range = weaponInfo.range;
		originalDamage = damage;
	}

	/// <summary>
	/// Enemy stats: enemies never miss; a tower gun reaches 1000 units, a soldier's 14.
	/// </summary>
	public virtual void SetForEnemy(bool isTower, float _damage, float rate)
	{
		accuracy = 1.0f;
		fireRate = rate;
		damage = _damage;
		range = isTower ? 1000 : 14.0f;
		originalDamage = damage;
	}

	public virtual void Fire()
	{
		if(target != null)
		{
			isFiring = true;
			isTrueFiring = true;
			MuzzleFlash();
		}
	}

	public virtual void CeaseFire()
	{
		CancelInvoke("ShootGun");
		isFiring = false;
		isTrueFiring = false;
	}

	public bool IsFiring()
	{
		return isFiring;
	}

	/// <summary>
	/// Shows the muzzle and replays its flash clip.
	/// </summary>
	public void MuzzleFlash()
	{
		if(muzzleJoint != null && !muzzleJoint.activeSelf)
			muzzleJoint.SetActive(true);
		if(muzzleFlashAnim != null)
		{
			muzzleFlashAnim.Stop();
			muzzleFlashAnim.Play();
		}
		m_fFlashOff = Time.time + 0.1f;
	}
}
