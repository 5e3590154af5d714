// Stand-in for NGUI's IgnoreTimeScale (NGUI is not rebuilt here): base of the components that animate in real time, whatever Time.timeScale is.
using UnityEngine;

/// <summary>Measures the real time that passed between two updates of the component.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float m_LastTime = -1f;

	/// <summary>Real seconds since the previous call (0 on the first call); starts a new measure.</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		float delta = m_LastTime < 0f ? 0f : Mathf.Max(0f, now - m_LastTime);
		m_LastTime = now;
		return delta;
	}
}
