// Stand-in for NGUI's UIWidget (NGUI is not rebuilt here): the base of the drawn UI elements; keeps color, alpha and pivot (nothing is rendered).
using UnityEngine;

/// <summary>A UI element's state: tint color (with its alpha) and pivot point.</summary>
public abstract class UIWidget : MonoBehaviour
{
	/// <summary>The point of the widget its transform stands on.</summary>
	public enum Pivot
	{
		Top,
		TopRight,
		Center,
		Bottom,
	}

	Color m_Color = Color.white;
	Pivot m_Pivot = Pivot.Center;

	public Color color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public float alpha
	{
		get { return m_Color.a; }
		set { Color c = m_Color; c.a = value; m_Color = c; }
	}

	public Pivot pivot
	{
		get { return m_Pivot; }
		set { m_Pivot = value; }
	}
}
