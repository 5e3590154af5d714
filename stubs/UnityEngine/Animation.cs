// Stand-in for Unity's UnityEngine.Animation, AnimationState and AnimationClip (the engine is not rebuilt here): which clip plays and for how long, on scaled time; no pose is computed.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Motion : Object
	{
	}

	/// <summary>A clip; the art is not loaded, so a blank clip lasts 1 second.</summary>
	public class AnimationClip : Motion
	{
		internal float m_Length = 1f;
	}

	public class TrackedReference
	{
	}

	public class AnimationState : TrackedReference
	{
		internal AnimationClip m_Clip;
		internal string m_Name;
		internal float m_Speed = 1f;
		internal bool m_Playing;
		internal float m_Time;
		internal float m_StartClock;

		public string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public float length { get { return m_Clip == null ? 0f : m_Clip.m_Length; } }

		public float speed
		{
			get { return m_Speed; }
			set
			{
				m_Time = time;
				m_StartClock = Time.s_Time;
				m_Speed = value;
			}
		}

		/// <summary>The position in the clip, in seconds.</summary>
		public float time
		{
			get { return m_Playing && Time.s_Time > m_StartClock ? m_Time + (Time.s_Time - m_StartClock) * m_Speed : m_Time; }
			set
			{
				m_Time = value;
				if (!m_Playing || Time.s_Time > m_StartClock)
					m_StartClock = Time.s_Time;
			}
		}

		/// <summary>Playing, and not past the end of the clip (a clip that ends stops and rewinds).</summary>
		internal bool Running
		{
			get
			{
				if (!m_Playing)
					return false;
				float t = time;
				if (t > length || t < 0f)
				{
					m_Playing = false;
					m_Time = 0f;
					return false;
				}
				return Time.s_Time >= m_StartClock;
			}
		}

		internal void Start(float clock)
		{
			if (Running && clock <= Time.s_Time)
				return;
			m_Playing = true;
			m_StartClock = clock;
		}

		internal void Stop()
		{
			m_Playing = false;
			m_Time = 0f;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		internal List<AnimationState> m_States = new List<AnimationState>();
		internal AnimationClip m_Clip;

		internal AnimationState Find(string name)
		{
			foreach (AnimationState s in m_States)
			{
				if (s.m_Name == name)
					return s;
			}
			return null;
		}

		/// <summary>The state of that name; the scene's clips are not written here, so a missing one is made as a blank clip.</summary>
		AnimationState FindOrMake(string name)
		{
			AnimationState s = Find(name);
			if (s == null)
			{
				AnimationClip clip = new AnimationClip();
				clip.m_Name = name;
				AddClip(clip, name);
				s = Find(name);
			}
			return s;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = Find(newName);
			if (s == null)
			{
				s = new AnimationState();
				s.m_Name = newName;
				m_States.Add(s);
			}
			s.m_Clip = clip ?? new AnimationClip();
			if (m_Clip == null)
				m_Clip = s.m_Clip;
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s == null ? null : s.m_Clip;
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public AnimationState this[string name]
		{
			get { return Find(name); }
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(m_States).GetEnumerator();
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (s.Running)
						return true;
				}
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.Running;
		}

		/// <summary>Plays the default clip (the first added); false when there is none.</summary>
		public bool Play()
		{
			foreach (AnimationState s in m_States)
			{
				if (s.m_Clip == m_Clip)
					return Play(s.m_Name);
			}
			return false;
		}

		/// <summary>Plays that clip from its start, stopping the others.</summary>
		public bool Play(string animation)
		{
			AnimationState state = FindOrMake(animation);
			foreach (AnimationState s in m_States)
			{
				if (s != state)
					s.Stop();
			}
			state.Start(Time.s_Time);
			return true;
		}

		/// <summary>Plays that clip once the ones playing now have ended.</summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState state = FindOrMake(animation);
			float end = Time.s_Time;
			foreach (AnimationState s in m_States)
			{
				if (s != state && s.Running)
					end = Mathf.Max(end, Time.s_Time + (s.length - s.time) / Mathf.Max(Mathf.Abs(s.m_Speed), 0.001f));
			}
			state.Stop();
			state.Start(end);
			return state;
		}

		public void Blend(string animation)
		{
			FindOrMake(animation).Start(Time.s_Time);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			FindOrMake(animation).Start(Time.s_Time);
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
				s.Stop();
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
				s.Stop();
		}

		internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			Animation src = (Animation)original;
			m_Enabled = src.m_Enabled;
			m_Clip = src.m_Clip;
			foreach (AnimationState s in src.m_States)
			{
				AnimationState copy = new AnimationState();
				copy.m_Name = s.m_Name;
				copy.m_Clip = s.m_Clip;
				copy.m_Speed = s.m_Speed;
				m_States.Add(copy);
			}
		}
	}
}
