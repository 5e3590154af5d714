// Stand-in for NGUI's UILabel (NGUI is not rebuilt here): a text widget holding its text, font and effect color.
using UnityEngine;

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
	string m_Text = "";
	UIFont m_Font;
	Color m_EffectColor = Color.black;

	public string text
	{
		get { return m_Text; }
		set { m_Text = value ?? ""; }
	}

	public UIFont font
	{
		get { return m_Font; }
		set { m_Font = value; }
	}

	public Color effectColor
	{
		get { return m_EffectColor; }
		set { m_EffectColor = value; }
	}

	/// <summary>The text as printed: the label has no line width limit here, so no wrapping is added.</summary>
	public string processedText
	{
		get { return m_Text; }
	}
}
