// Stand-in for HOTween v1's Holoville.HOTween API (HOTween is not rebuilt here): tweens that move a target's field or property over time on the frame loop, with sequences.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>Anything a sequence can hold: a tween or another sequence.</summary>
	public interface IHOTweenComponent
	{
	}

	/// <summary>The callback types.</summary>
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}

	/// <summary>Ease curves (the fraction of the change done at a fraction of the time).</summary>
	public enum EaseType
	{
		EaseInQuad,
		EaseOutQuad,
	}

	/// <summary>Creates the tweens and runs them each frame from its own hidden object (kept across scenes).</summary>
	public class HOTween : MonoBehaviour
	{
		static readonly List<ABSTweenComponent> s_Running = new List<ABSTweenComponent>();
		static HOTween s_Driver;

		internal static void Add(ABSTweenComponent tween)
		{
			if (s_Driver == null)
			{
				if (!ReferenceEquals(s_Driver, null))
				{
					// The driver was destroyed with the scene objects: the tweens it ran are gone with it.
					s_Running.Clear();
				}
				GameObject go = new GameObject("HOTween");
				Object.DontDestroyOnLoad(go);
				s_Driver = go.AddComponent<HOTween>();
			}
			if (!s_Running.Contains(tween))
			{
				s_Running.Add(tween);
			}
		}

		internal static void Remove(ABSTweenComponent tween)
		{
			s_Running.Remove(tween);
		}

		void Update()
		{
			if (s_Driver != this)
			{
				return;
			}
			float delta = Time.deltaTime;
			foreach (ABSTweenComponent tween in s_Running.ToArray())
			{
				tween.Advance(delta);
			}
		}

		/// <summary>Tweens the target's field or property to the value over the duration (from now, ease out).</summary>
		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
		}

		/// <summary>As To; relative: the value is added to the start value.</summary>
		public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal, bool p_isRelative)
		{
			return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal, p_isRelative));
		}

		/// <summary>Tweens the target's properties named in the parameters; it starts playing at once.</summary>
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			Tweener tween = new Tweener(p_target, p_duration, p_parms);
			tween.Play();
			return tween;
		}

		/// <summary>Completes every running tween and sequence; returns how many.</summary>
		public static int Complete()
		{
			ABSTweenComponent[] all = s_Running.ToArray();
			foreach (ABSTweenComponent tween in all)
			{
				tween.Complete();
			}
			return all.Length;
		}

		/// <summary>Completes the sequence; returns 1 if it was running, else 0.</summary>
		public static int Complete(Sequence p_sequence)
		{
			if (p_sequence == null || !s_Running.Contains(p_sequence))
			{
				return 0;
			}
			p_sequence.Complete();
			return 1;
		}

		/// <summary>Kills every running tween and sequence; returns how many.</summary>
		public static int Kill()
		{
			ABSTweenComponent[] all = s_Running.ToArray();
			foreach (ABSTweenComponent tween in all)
			{
				tween.Kill();
			}
			return all.Length;
		}
	}
}
