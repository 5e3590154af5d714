using UnityEngine;
using System;

/// <summary>
/// Touch input for one tappable object (enemy, tank, tesla coil, villager...): a touch or click
/// that lands on this object's collider, or a child's, raises onTouchStart; a second one within
/// 0.3 s also raises onDoubleTap.
/// </summary>
public class InputManager : MonoBehaviour
{
	public event Action<Gesture> onTouchStart;
	public event Action<Gesture> onDoubleTap;

	private const float DoubleTapTime = 0.3f;
	private float m_fLastTouch = -1f;

	void Update()
	{
		if (!Input.GetMouseButtonDown(0) || Camera.main == null)
		{
			return;
		}

		RaycastHit hit;
		if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000f) || !IsMine(hit.collider.transform))
		{
			return;
		}

		Gesture gesture = new Gesture();
		if (onTouchStart != null)
		{
			onTouchStart(gesture);
		}

		if (m_fLastTouch >= 0f && Time.time - m_fLastTouch <= DoubleTapTime)
		{
			m_fLastTouch = -1f;
			if (onDoubleTap != null)
			{
				onDoubleTap(gesture);
			}
		}
		else
		{
			m_fLastTouch = Time.time;
		}
	}

	private bool IsMine(Transform touched)
	{
		for (Transform t = touched; t != null; t = t.parent)
		{
			if (t == transform)
			{
				return true;
			}
		}
		return false;
	}
}
