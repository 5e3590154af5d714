using UnityEngine;

/// <summary>
/// Something the squad can shoot down (crates, barricades): a tap makes it the squad's target,
/// shots arrive as TakeDamage, and at zero health it breaks and disappears.
/// </summary>
public class DestructibleObject : MonoBehaviour
{
	private const int MaxHealth = 100;
	private float m_fHealth = MaxHealth;

	void Start()
	{
		InputManager input = GetComponent<InputManager>();
		if (input != null)
		{
			input.onTouchStart += OnTouchStart;
		}
	}

	protected void OnTouchStart(Gesture gesture)
	{
		if (m_fHealth > 0)
		{
			GameObject.Find("Combat Manager").GetComponent<CombatManager>().AddTarget(gameObject);
		}
	}

	void TakeDamage(float damage)
	{
		if (m_fHealth <= 0)
		{
			return;
		}
		m_fHealth -= damage;
		if (m_fHealth <= 0)
		{
			m_fHealth = 0;
			gameObject.SetActive(false);
		}
	}

	public int GetHealth()
	{
		return (int)m_fHealth;
	}
}
