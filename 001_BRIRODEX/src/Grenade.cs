using UnityEngine;

/// <summary>
/// An enemy's reusable grenade. It waits in the thrower's hand, flies in an arc to the target's
/// spot, burns its fuse there and then blasts every squad member and tank within its radius before
/// going back to the hand.
/// </summary>
public class Grenade : MonoBehaviour
{
	public int damage = 30;
	public float radius = 6.0f;
	public float flightTime = 1.0f;
	public float fuseTime = 2.0f;
	public float arcHeight = 3.0f;
	public GameObject explosion;

	private GameObject m_Owner;
	private GameObject m_Attach;
	private bool m_bActive;
	private bool m_bLanded;
	private Vector3 m_StartPos;
	private Vector3 m_TargetPos;
	private float m_fTimer;

	/// <summary>
	/// Binds the grenade to the enemy that throws it; its blast only hurts the squad.
	/// </summary>
	public void SetasEnemy(GameObject owner, float _damage)
	{
		m_Owner = owner;
		damage = (int)_damage;
	}

	/// <summary>
	/// Throws the grenade from the hand at attach to where target stands now. Ignored while a
	/// throw is under way.
	/// </summary>
	public void EnemyActivate(GameObject target, GameObject attach)
	{
		if(m_bActive || target == null)
			return;
		m_Attach = attach;
		m_StartPos = attach != null ? attach.transform.position : transform.position;
		m_TargetPos = target.transform.position;
		transform.parent = null;
		transform.position = m_StartPos;
		m_bActive = true;
		m_bLanded = false;
		m_fTimer = 0;
	}

	public bool isGrenadeActive()
	{
		return m_bActive;
	}

	/// <summary>
	/// True while the grenade lies on the ground with its fuse burning.
	/// </summary>
	public bool GetExplosionTime()
	{
		return m_bActive && m_bLanded;
	}

	void Update()
	{
		if(!m_bActive)
			return;
		m_fTimer += Time.deltaTime;
		if(!m_bLanded)
		{
			float t = Mathf.Min(m_fTimer / flightTime, 1.0f);
			Vector3 pos = Vector3.Lerp(m_StartPos, m_TargetPos, t);
			pos.y += 4 * arcHeight * t * (1 - t);
			transform.position = pos;
			if(t >= 1.0f)
			{
				m_bLanded = true;
				m_fTimer = 0;
			}
		}
		else if(m_fTimer >= fuseTime)
		{
			Explode();
		}
	}

	/// <summary>
	/// Squad members (layer 16) take blast damage and are blown up, tanks (layer 20) take a hit.
	/// </summary>
	private void Explode()
	{
		Collider[] cols = Physics.OverlapSphere(transform.position, radius);
		foreach(Collider col in cols)
		{
			if(col.gameObject.layer == 16 && col.GetComponent<TriggerHelper>() != null)
				col.GetComponent<TriggerHelper>().toAttach.SendMessage("TakeGrenadeDamage", (float)damage, SendMessageOptions.DontRequireReceiver);
			else if(col.gameObject.layer == 20 && col.GetComponent<TriggerHelper_Tank>() != null)
				col.GetComponent<TriggerHelper_Tank>().toAttach.SendMessage("TakeDamage", damage, SendMessageOptions.DontRequireReceiver);
		}
		if(explosion != null)
			Instantiate(explosion, transform.position, Quaternion.identity);

		m_bActive = false;
		m_bLanded = false;
		// A grenade whose thrower died meanwhile has no hand to go back to.
		if(m_Owner == null || m_Attach == null)
		{
			Destroy(gameObject);
		}
		else
		{
			transform.position = m_Attach.transform.position;
			transform.parent = m_Attach.transform;
		}
	}
}
