// Stand-in for HOTween v1's Sequence and SequenceParms (HOTween is not rebuilt here): tweens, pauses and callbacks played one after another on a timeline.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	/// <summary>The parameters of a sequence.</summary>
	public class SequenceParms : ABSTweenComponentParms
	{
		public SequenceParms AutoKill(bool p_active)
		{
			m_AutoKill = p_active;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			m_OnComplete = p_function;
			return this;
		}
	}

	/// <summary>A timeline of tweens, intervals and callbacks; created paused, started by Play.</summary>
	public class Sequence : ABSTweenComponent
	{
		class Item
		{
			internal float m_Start;
			internal ABSTweenComponent m_Tween;
			internal TweenDelegate.TweenCallback m_Callback;
			internal bool m_Done;
		}

		readonly List<Item> m_Items = new List<Item>();

		public Sequence() : this(null)
		{
		}

		public Sequence(SequenceParms p_parms)
		{
			SetParms(p_parms);
			m_Paused = true;
		}

		/// <summary>Adds the tween or sequence at the end (it no longer plays on its own); returns the new duration.</summary>
		public float Append(IHOTweenComponent p_twMember)
		{
			ABSTweenComponent tween = (ABSTweenComponent)p_twMember;
			HOTween.Remove(tween);
			tween.m_InSequence = true;
			tween.m_Paused = false;
			m_Items.Add(new Item { m_Start = m_Duration, m_Tween = tween });
			m_Duration += tween.m_Duration;
			return m_Duration;
		}

		/// <summary>Adds a call at the end of the timeline.</summary>
		public void AppendCallback(TweenDelegate.TweenCallback p_callback)
		{
			m_Items.Add(new Item { m_Start = m_Duration, m_Callback = p_callback });
		}

		/// <summary>Adds a pause at the end; returns the new duration.</summary>
		public float AppendInterval(float p_duration)
		{
			m_Duration += p_duration;
			return m_Duration;
		}

		/// <summary>Plays again from the start.</summary>
		public void Restart()
		{
			RestartFromStart();
		}

		internal override void GoTo(float time)
		{
			foreach (Item item in m_Items.ToArray())
			{
				if (m_Killed)
				{
					return;
				}
				if (item.m_Done || item.m_Start > time)
				{
					continue;
				}
				if (item.m_Callback != null)
				{
					item.m_Done = true;
					item.m_Callback();
					continue;
				}
				ABSTweenComponent tween = item.m_Tween;
				float local = time - item.m_Start;
				if (local >= tween.m_Duration)
				{
					item.m_Done = true;
					tween.Complete();
				}
				else
				{
					tween.m_Elapsed = local;
					tween.GoTo(local);
				}
			}
		}

		internal override void Rewind()
		{
			for (int i = m_Items.Count - 1; i >= 0; i--)
			{
				Item item = m_Items[i];
				item.m_Done = false;
				if (item.m_Tween != null)
				{
					item.m_Tween.m_Elapsed = 0f;
					item.m_Tween.m_Complete = false;
					item.m_Tween.Rewind();
				}
			}
		}

		internal override void OnKilled()
		{
			foreach (Item item in m_Items)
			{
				if (item.m_Tween != null)
				{
					item.m_Tween.Kill();
				}
			}
		}
	}
}
