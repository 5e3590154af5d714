using UnityEngine;

/// <summary>
/// On the main camera: a tap on the ground (layer 8) sends the squad there in formation. Switched
/// off while menus, cutscenes and tutorial prompts are up.
/// </summary>
public class TerrainInput : MonoBehaviour
{
	private const int GroundLayer = 8;

	private bool m_bInputEnabled = true;
	private GameObject m_Combat;

	public void ToggleInput(bool enabled)
	{
		m_bInputEnabled = enabled;
	}

	void Update()
	{
		if (!m_bInputEnabled || !Input.GetMouseButtonUp(0))
		{
			return;
		}

		RaycastHit hit;
		if (!Physics.Raycast(GetComponent<Camera>().ScreenPointToRay(Input.mousePosition), out hit, 1000f) || hit.collider.gameObject.layer != GroundLayer)
		{
			return;
		}

		if (m_Combat == null)
		{
			m_Combat = GameObject.Find("Combat Manager");
		}
		if (m_Combat == null || m_Combat.GetComponent<CombatManager>().m_bPaused)
		{
			return;
		}

		GameObject leader = m_Combat.GetComponent<CombatManager>().getNextPlayer();
		if (leader != null)
		{
			leader.GetComponent<AstarAI>().DetermineTargetFormation(hit.point);
		}
	}
}
