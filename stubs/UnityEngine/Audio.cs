// Stand-in for Unity's UnityEngine.AudioSource and AudioClip (the engine is not rebuilt here): the state the game reads, no sound. A source plays for its clip's length; with no clip, as a blank clip of 1 second.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		internal float m_Length = 1f;
	}

	public class AudioSource : Behaviour
	{
		internal AudioClip m_Clip;
		internal bool m_Loop;
		internal float m_Volume = 1f;
		internal float m_Pitch = 1f;
		internal bool m_Mute;
		bool m_Playing;
		float m_StartClock;

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float pitch
		{
			get { return m_Pitch; }
			set { m_Pitch = value; }
		}

		public bool mute
		{
			get { return m_Mute; }
			set { m_Mute = value; }
		}

		/// <summary>True from Play until the clip's length (real time, over the pitch) has passed, or Stop.</summary>
		public bool isPlaying
		{
			get
			{
				if (m_Playing && !m_Loop)
				{
					float length = m_Clip == null ? 1f : m_Clip.m_Length;
					if (Time.s_RealTime - m_StartClock >= length / Mathf.Max(Mathf.Abs(m_Pitch), 0.01f))
						m_Playing = false;
				}
				return m_Playing;
			}
		}

		public void Play()
		{
			m_Playing = true;
			m_StartClock = Time.s_RealTime;
		}

		public void Stop()
		{
			m_Playing = false;
		}
	}
}
