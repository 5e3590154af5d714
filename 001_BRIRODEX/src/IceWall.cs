using UnityEngine;

/// <summary>
/// A wall of ice blocking the way: a tap makes it the squad's target and enough shots (TakeDamage)
/// shatter it, opening the path.
/// </summary>
public class IceWall : MonoBehaviour
{
	private float m_fHealth = 300f;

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
		GameObject.Find("Combat Manager").GetComponent<CombatManager>().AddTarget(gameObject);
	}

	void TakeDamage(float damage)
	{
		m_fHealth -= damage;
		if (m_fHealth <= 0)
		{
			Destroy(gameObject);
		}
	}
}
