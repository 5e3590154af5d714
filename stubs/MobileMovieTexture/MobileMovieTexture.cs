// Stand-in for the MobileMovieTexture video plugin: plays for its length on the frame loop; no video is decoded.
using UnityEngine;

/// <summary>A movie on a texture. Play starts it; it finishes after length seconds.</summary>
public class MobileMovieTexture : MonoBehaviour
{
	/// <summary>The movie's length in seconds (the host sets it; no file is read).</summary>
	public float length = 3f;
	private float m_Position;
	private bool m_Playing;

	public bool IsPlaying
	{
		get { return m_Playing; }
	}

	public void Play()
	{
		m_Position = 0f;
		m_Playing = true;
	}

	void Update()
	{
		if (m_Playing)
		{
			m_Position += Time.deltaTime;
			if (m_Position >= length)
			{
				m_Playing = false;
			}
		}
	}
}
