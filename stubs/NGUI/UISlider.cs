// Stand-in for NGUI's UISlider (NGUI is not rebuilt here): a 0..1 value shown by its foreground (a filled sprite's fill, else the foreground's width).
using UnityEngine;

/// <summary>A slider or progress bar: the value sizes the foreground, left to right.</summary>
public class UISlider : IgnoreTimeScale
{
	float m_Value = 1f;
	Vector3 m_FullScale;
	bool m_FullKept;

	public float sliderValue
	{
		get { return m_Value; }
		set
		{
			m_Value = value < 0f ? 0f : (value > 1f ? 1f : value);
			Show();
		}
	}

	/// <summary>Shows the current value on the foreground again.</summary>
	public void ForceUpdate()
	{
		Show();
	}

	void Show()
	{
		Transform foreground = transform.Find("Foreground");
		if (foreground == null)
		{
			return;
		}
		UIFilledSprite filled = foreground.GetComponent<UIFilledSprite>();
		if (filled != null)
		{
			filled.fillAmount = m_Value;
			return;
		}
		if (!m_FullKept)
		{
			m_FullScale = foreground.localScale;
			m_FullKept = true;
		}
		foreground.localScale = new Vector3(m_FullScale.x * m_Value, m_FullScale.y, m_FullScale.z);
	}
}
