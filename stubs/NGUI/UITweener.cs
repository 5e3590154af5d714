// Stand-in for NGUI's UITweener and TweenColor (NGUI is not rebuilt here): component tweens run in real time, each Update, until their duration is spent.
using UnityEngine;

/// <summary>Runs a tween over its duration in real time, then disables itself.</summary>
public abstract class UITweener : IgnoreTimeScale
{
	float m_Duration = 1f;
	float m_Factor;

	void Update()
	{
		float delta = UpdateRealTimeDelta();
		m_Factor = m_Duration > 0f ? m_Factor + delta / m_Duration : 1f;
		if (m_Factor >= 1f)
		{
			m_Factor = 1f;
			Sample(1f);
			enabled = false;
		}
		else
		{
			Sample(m_Factor);
		}
	}

	/// <summary>Puts the tweened value at the given fraction (0 start, 1 end).</summary>
	protected abstract void Sample(float factor);

	/// <summary>Gets or adds the tween on the object and starts it from the beginning.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		comp.m_Duration = duration;
		comp.m_Factor = 0f;
		comp.UpdateRealTimeDelta();
		comp.enabled = true;
		return comp;
	}
}

/// <summary>Tweens the color of the widget on its object.</summary>
public class TweenColor : UITweener
{
	Color m_From;
	Color m_To;

	UIWidget widget
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w : GetComponentInChildren<UIWidget>();
		}
	}

	protected override void Sample(float factor)
	{
		UIWidget w = widget;
		if (w != null)
		{
			w.color = new Color(m_From.r + (m_To.r - m_From.r) * factor, m_From.g + (m_To.g - m_From.g) * factor,
				m_From.b + (m_To.b - m_From.b) * factor, m_From.a + (m_To.a - m_From.a) * factor);
		}
	}

	/// <summary>Tweens the object's widget from its current color to the given one over the duration (at once if 0).</summary>
	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		UIWidget w = comp.widget;
		comp.m_From = w != null ? w.color : color;
		comp.m_To = color;
		if (duration <= 0f)
		{
			comp.Sample(1f);
			comp.enabled = false;
		}
		return comp;
	}
}
