// Stand-in for NGUI's UIAtlas (NGUI is not rebuilt here): a sprite atlas; the texture is its material's main texture.
using UnityEngine;

/// <summary>An atlas of sprites sharing one material.</summary>
public class UIAtlas : MonoBehaviour
{
	/// <summary>The material the atlas draws with (set by the scene).</summary>
	public Material spriteMaterial;

	public Texture texture
	{
		get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
	}
}
