// Stand-in for HOTween v1's Holoville.HOTween.Core base classes (HOTween is not rebuilt here): what tweens and sequences share, their timing and completion.
using Holoville.HOTween;

namespace Holoville.HOTween.Core
{
	/// <summary>A tween or sequence: plays over its duration, completes, fires its callback, is killed.</summary>
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal float m_Duration;
		internal float m_Elapsed;
		internal bool m_Paused;
		internal bool m_Complete;
		internal bool m_Killed;
		internal bool m_InSequence;
		internal TweenDelegate.TweenCallback m_OnComplete;

		/// <summary>Killed (dropped) as soon as it completes.</summary>
		public bool autoKillOnComplete { get; set; } = true;

		internal void SetParms(ABSTweenComponentParms parms)
		{
			if (parms != null)
			{
				autoKillOnComplete = parms.m_AutoKill;
				m_OnComplete = parms.m_OnComplete;
			}
		}

		/// <summary>Puts the values where they are at the given time from the start (0..duration).</summary>
		internal abstract void GoTo(float time);

		/// <summary>Back to the start state, so it can play again.</summary>
		internal abstract void Rewind();

		/// <summary>Moves on by the time; completes at the end. Does nothing when paused, complete or killed.</summary>
		internal void Advance(float delta)
		{
			if (m_Paused || m_Complete || m_Killed)
			{
				return;
			}
			m_Elapsed += delta;
			if (m_Elapsed >= m_Duration)
			{
				m_Elapsed = m_Duration;
				GoTo(m_Duration);
				Finish();
			}
			else
			{
				GoTo(m_Elapsed);
			}
		}

		void Finish()
		{
			if (m_Killed)
			{
				return;
			}
			m_Complete = true;
			if (m_OnComplete != null)
			{
				m_OnComplete();
			}
			if (autoKillOnComplete && !m_InSequence)
			{
				Kill();
			}
		}

		/// <summary>Starts or resumes playing.</summary>
		public void Play()
		{
			if (m_Killed)
			{
				return;
			}
			m_Paused = false;
			if (!m_InSequence)
			{
				HOTween.Add(this);
			}
		}

		/// <summary>Puts the end values in place at once and completes (firing OnComplete).</summary>
		public void Complete()
		{
			if (m_Killed || m_Complete)
			{
				return;
			}
			m_Elapsed = m_Duration;
			GoTo(m_Duration);
			Finish();
		}

		/// <summary>Stops it for good where it is; no callback.</summary>
		public void Kill()
		{
			m_Killed = true;
			HOTween.Remove(this);
			OnKilled();
		}

		internal virtual void OnKilled()
		{
		}

		internal void RestartFromStart()
		{
			if (m_Killed)
			{
				return;
			}
			m_Elapsed = 0f;
			m_Complete = false;
			Rewind();
			Play();
		}
	}

	/// <summary>The settings shared by tween and sequence parameters.</summary>
	public abstract class ABSTweenComponentParms
	{
		internal bool m_AutoKill = true;
		internal TweenDelegate.TweenCallback m_OnComplete;
	}
}
