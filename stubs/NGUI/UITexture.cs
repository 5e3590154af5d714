// Stand-in for NGUI's UITexture (NGUI is not rebuilt here): a widget showing a whole texture through its material.
using UnityEngine;

/// <summary>A widget drawing a texture with its own material.</summary>
public class UITexture : UIWidget
{
	Material m_Material;

	public Material material
	{
		get { return m_Material; }
		set { m_Material = value; }
	}

	/// <summary>The material's main texture.</summary>
	public Texture mainTexture
	{
		get { return m_Material != null ? m_Material.mainTexture : null; }
		set
		{
			if (m_Material != null)
			{
				m_Material.mainTexture = value;
			}
		}
	}
}
