// Stand-in for HOTween v1's Tweener and TweenParms (HOTween is not rebuilt here): a tween of named fields/properties (float, int, Vector2/3, Color, Quaternion) of a target, set by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using UnityEngine;

namespace Holoville.HOTween
{
	/// <summary>The parameters of a tween: the properties and their end values, the ease, the callback.</summary>
	public class TweenParms : ABSTweenComponentParms
	{
		internal readonly List<Tweener.PropTween> m_Props = new List<Tweener.PropTween>();
		/// <summary>
		/// In this stub a tween eases out quadratically unless Ease says otherwise. HOTween itself
		/// takes its global default ease, HOTween.defEaseType, which starts as EaseOutExpo.
		/// </summary>
		internal EaseType m_Ease = EaseType.EaseOutQuad;

		/// <summary>Tweens the field or property to the value.</summary>
		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		/// <summary>Tweens the field or property to the value (relative: by the value).</summary>
		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			m_Props.Add(new Tweener.PropTween(p_propName, p_endVal, p_isRelative));
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			m_Ease = p_easeType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			m_OnComplete = p_function;
			return this;
		}
	}

	/// <summary>A tween of one target's properties. Start values are read when it first runs.</summary>
	public class Tweener : ABSTweenComponent
	{
		internal class PropTween
		{
			internal readonly string m_Name;
			internal readonly object m_Value;
			internal readonly bool m_Relative;
			internal PropertyInfo m_Property;
			internal FieldInfo m_Field;
			internal object m_From;
			internal object m_To;

			internal PropTween(string name, object value, bool relative)
			{
				m_Name = name;
				m_Value = value;
				m_Relative = relative;
			}

			internal Type ValueType
			{
				get { return m_Property != null ? m_Property.PropertyType : m_Field.FieldType; }
			}

			internal object Get(object target)
			{
				return m_Property != null ? m_Property.GetValue(target) : m_Field.GetValue(target);
			}

			internal void Set(object target, object value)
			{
				if (m_Property != null)
				{
					m_Property.SetValue(target, value);
				}
				else
				{
					m_Field.SetValue(target, value);
				}
			}
		}

		readonly object m_Target;
		readonly List<PropTween> m_Props;
		readonly EaseType m_Ease;
		bool m_Started;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			m_Target = target;
			m_Duration = duration;
			m_Props = parms.m_Props;
			m_Ease = parms.m_Ease;
			SetParms(parms);
			const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
			foreach (PropTween p in m_Props)
			{
				p.m_Property = target.GetType().GetProperty(p.m_Name, flags);
				if (p.m_Property == null)
				{
					p.m_Field = target.GetType().GetField(p.m_Name, flags);
					if (p.m_Field == null)
					{
						throw new ArgumentException("HOTween: " + target.GetType().Name + " has no public field or property " + p.m_Name);
					}
				}
			}
		}

		bool TargetGone
		{
			get
			{
				UnityEngine.Object uo = m_Target as UnityEngine.Object;
				return !ReferenceEquals(uo, null) && uo == null;
			}
		}

		internal override void GoTo(float time)
		{
			if (TargetGone)
			{
				Kill();
				return;
			}
			if (!m_Started)
			{
				m_Started = true;
				foreach (PropTween p in m_Props)
				{
					p.m_From = p.Get(m_Target);
					object end = Convert(p.m_Value, p.ValueType);
					p.m_To = p.m_Relative ? Add(p.m_From, end) : end;
				}
			}
			float t = m_Duration > 0f ? Mathf.Min(1f, time / m_Duration) : 1f;
			float f = m_Ease == EaseType.EaseInQuad ? Quad.EaseIn(t, 0f, 1f, 1f) : Quad.EaseOut(t, 0f, 1f, 1f);
			foreach (PropTween p in m_Props)
			{
				p.Set(m_Target, Lerp(p.m_From, p.m_To, f));
			}
		}

		internal override void Rewind()
		{
			if (m_Started && !TargetGone)
			{
				foreach (PropTween p in m_Props)
				{
					p.Set(m_Target, p.m_From);
				}
			}
		}

		static object Convert(object value, Type type)
		{
			if (value != null && value.GetType() != type && value is IConvertible)
			{
				return System.Convert.ChangeType(value, type);
			}
			return value;
		}

		static object Add(object a, object b)
		{
			switch (a)
			{
				case float f: return f + (float)b;
				case int i: return i + (int)b;
				case Vector3 v: return v + (Vector3)b;
				case Vector2 v2: Vector2 w = (Vector2)b; return new Vector2(v2.x + w.x, v2.y + w.y);
				case Color c: Color d = (Color)b; return new Color(c.r + d.r, c.g + d.g, c.b + d.b, c.a + d.a);
				case Quaternion q: return Quaternion.Euler(q.eulerAngles + ((Quaternion)b).eulerAngles);
			}
			throw new ArgumentException("HOTween: cannot tween values of type " + a.GetType().Name);
		}

		static float L(float a, float b, float f)
		{
			return a + (b - a) * f;
		}

		static object Lerp(object a, object b, float f)
		{
			switch (a)
			{
				case float x: return L(x, (float)b, f);
				case int i: return (int)System.Math.Round(L(i, (int)b, f));
				case Vector3 v: Vector3 w = (Vector3)b; return new Vector3(L(v.x, w.x, f), L(v.y, w.y, f), L(v.z, w.z, f));
				case Vector2 v2: Vector2 w2 = (Vector2)b; return new Vector2(L(v2.x, w2.x, f), L(v2.y, w2.y, f));
				case Color c: Color d = (Color)b; return new Color(L(c.r, d.r, f), L(c.g, d.g, f), L(c.b, d.b, f), L(c.a, d.a, f));
				case Quaternion q: return Quaternion.Slerp(q, (Quaternion)b, f);
			}
			throw new ArgumentException("HOTween: cannot tween values of type " + a.GetType().Name);
		}
	}
}
