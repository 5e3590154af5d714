// Stand-in for NGUI's UIDraggablePanel, UIDragPanelContents and SpringPanel (NGUI is not rebuilt here): a scrolled panel is moved by its own transform; no clipping is drawn.
using UnityEngine;

/// <summary>A scroll view: the panel's local position is its scroll offset.</summary>
public class UIDraggablePanel : IgnoreTimeScale
{
	Vector3 m_Home;
	bool m_HomeKept;

	void Start()
	{
		KeepHome();
	}

	void KeepHome()
	{
		if (!m_HomeKept)
		{
			m_Home = transform.localPosition;
			m_HomeKept = true;
		}
	}

	/// <summary>Scrolls back to the start: stops any spring and puts the panel where it began.</summary>
	public void ResetPosition()
	{
		KeepHome();
		SpringPanel spring = GetComponent<SpringPanel>();
		if (spring != null)
		{
			spring.enabled = false;
		}
		transform.localPosition = m_Home;
	}
}

/// <summary>Marks a widget whose drags scroll a draggable panel; disabled, it scrolls nothing.</summary>
public class UIDragPanelContents : MonoBehaviour
{
}

/// <summary>Springs a panel's local position toward a target, in real time.</summary>
public class SpringPanel : IgnoreTimeScale
{
	Vector3 m_Target;
	float m_Strength = 10f;

	void Update()
	{
		float delta = UpdateRealTimeDelta();
		Vector3 pos = transform.localPosition;
		float k = 1f - (float)System.Math.Exp(-m_Strength * delta);
		pos = pos + (m_Target - pos) * k;
		if ((m_Target - pos).sqrMagnitude < 0.0001f)
		{
			pos = m_Target;
			enabled = false;
		}
		transform.localPosition = pos;
	}

	/// <summary>Starts springing the object to the local position; a higher strength gets there faster.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null)
		{
			sp = go.AddComponent<SpringPanel>();
		}
		sp.m_Target = pos;
		sp.m_Strength = strength;
		sp.UpdateRealTimeDelta();
		sp.enabled = true;
		return sp;
	}
}
