using UnityEngine;

/// <summary>
/// Base of the units that carry their own health bar on the HUD (enemies, robot monkeys, tanks). Start
/// picks up the touch input on the unit (or its touch collider); the subclass builds the bar.
/// </summary>
public class Actor : MonoBehaviour
{
	/// <summary>
	/// The HUD copy of the health bar. It is parented to the HUD camera, not to the unit, so it
	/// has to be destroyed on its own.
	/// </summary>
	public GameObject m_HealthBar;
	protected UISlider m_progressBar;
	/// <summary>
	/// Seconds the health bar stays visible; each hit or aggro sets it back to 3.
	/// </summary>
	protected float m_fHealthFadeOut;
	protected InputManager input;

	protected void Start()
	{
		input = GetComponent<InputManager>();
		if(input == null)
			input = GetComponentInChildren<InputManager>();
	}

	/// <summary>
	/// Removes the health bar from the HUD, e.g. before the results screen opens.
	/// </summary>
	public void RemoveHealthBar()
	{
		if(m_HealthBar != null)
		{
			Destroy(m_HealthBar);
			m_HealthBar = null;
		}
		m_progressBar = null;
		m_fHealthFadeOut = 0.0f;
	}
}
