using UnityEngine;

/// <summary>
/// On the main camera: follows the target (the squad leader "Ninja", or the tank) at the offset the
/// camera had from it when following began. Paused while menus are open.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public GameObject target;

	private const float Smoothing = 5f;
	private Vector3 m_Offset;
	private bool m_bOffsetSet;
	private bool m_bPaused;

	void LateUpdate()
	{
		if (target == null)
		{
			target = GameObject.Find("Ninja");
		}
		if (m_bPaused || target == null)
		{
			return;
		}
		if (!m_bOffsetSet)
		{
			m_Offset = transform.position - target.transform.position;
			m_bOffsetSet = true;
		}
		transform.position = Vector3.Lerp(transform.position, target.transform.position + m_Offset, Smoothing * Time.deltaTime);
	}

	public void ChangeTarget(GameObject newTarget)
	{
		target = newTarget;
	}

	public void TogglePause(bool paused)
	{
		m_bPaused = paused;
	}

	/// <summary>
	/// Snaps straight back to the target at the follow offset, e.g. after a cutscene moved the camera.
	/// </summary>
	public void Reset()
	{
		if (target == null)
		{
			return;
		}
		if (!m_bOffsetSet)
		{
			m_Offset = transform.position - target.transform.position;
			m_bOffsetSet = true;
		}
		transform.position = target.transform.position + m_Offset;
	}
}
