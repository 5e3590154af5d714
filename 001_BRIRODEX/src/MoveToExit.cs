using UnityEngine;

/// <summary>
/// A freed prisoner: once startMoving is set (the prison is destroyed) it walks out the way it
/// faces and leaves the level.
/// </summary>
public class MoveToExit : MonoBehaviour
{
	public bool startMoving;

	private const float Speed = 4f;
	private const float ExitDistance = 12f;
	private float m_fWalked;

	void Update()
	{
		if (!startMoving)
		{
			return;
		}
		float step = Speed * Time.deltaTime;
		transform.position += transform.forward * step;
		m_fWalked += step;
		if (m_fWalked >= ExitDistance)
		{
			startMoving = false;
			gameObject.SetActive(false);
		}
	}
}
