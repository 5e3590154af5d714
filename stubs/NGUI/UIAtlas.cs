// Stand-in for NGUI's UIAtlas (NGUI is not rebuilt here): a sprite atlas; no texture is loaded.
using UnityEngine;

/// <summary>An atlas of sprites; its texture is never loaded, so it is null.</summary>
public class UIAtlas : MonoBehaviour
{
	public Texture texture
	{
		get { return null; }
	}
}
