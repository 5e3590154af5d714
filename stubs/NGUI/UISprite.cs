// Stand-in for NGUI's UISprite, UISlicedSprite and UIFilledSprite (NGUI is not rebuilt here): sprite widgets holding their atlas, sprite name and fill.
using UnityEngine;

/// <summary>A widget drawing one sprite of an atlas.</summary>
public class UISprite : UIWidget
{
	UIAtlas m_Atlas;
	string m_SpriteName = "";

	public UIAtlas atlas
	{
		get { return m_Atlas; }
		set { m_Atlas = value; }
	}

	public string spriteName
	{
		get { return m_SpriteName; }
		set { m_SpriteName = value ?? ""; }
	}

	/// <summary>Snaps the sprite to whole pixels: position and size rounded to integers (size at least 1).</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(Mathf.Max(1f, Mathf.Round(scale.x)), Mathf.Max(1f, Mathf.Round(scale.y)), 1f);
	}
}

/// <summary>A sprite drawn as nine slices, stretched to its scale.</summary>
public class UISlicedSprite : UISprite
{
}

/// <summary>A sprite drawn filled up to a fraction (progress bars, timers).</summary>
public class UIFilledSprite : UISprite
{
	float m_FillAmount = 1f;

	/// <summary>The filled fraction, kept within 0..1.</summary>
	public float fillAmount
	{
		get { return m_FillAmount; }
		set { m_FillAmount = value < 0f ? 0f : (value > 1f ? 1f : value); }
	}
}
