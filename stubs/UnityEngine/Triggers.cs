// Stand-in for Unity's trigger messages (the engine is not rebuilt here): after each fixed step, OnTriggerEnter/Stay/Exit(other) for each pair of enabled colliders on active objects whose boxes overlap, one a trigger and one with a Rigidbody (on it or a parent), on layers the collision matrix lets meet, as Unity sends them.
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Triggers
	{
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
		/// <summary>The pairs of layers (lower first) that the collision matrix keeps apart.</summary>
		internal static HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();

		internal static void Clear()
		{
			s_Touching.Clear();
			s_Ignored.Clear();
		}

		static bool HasBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.m_Parent)
			{
				if (t.m_GameObject.GetComponent<Rigidbody>() != null)
					return true;
			}
			return false;
		}

		static bool Live(Collider c)
		{
			return !c.m_Destroyed && c.m_Enabled && !c.m_GameObject.m_Destroyed && c.m_GameObject.m_Live;
		}

		static (int, int) Layers(Collider a, Collider b)
		{
			int la = a.m_GameObject.layer, lb = b.m_GameObject.layer;
			return la < lb ? (la, lb) : (lb, la);
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 d = a.center - b.center, e = a.extents + b.extents;
			return System.Math.Abs(d.x) <= e.x && System.Math.Abs(d.y) <= e.y && System.Math.Abs(d.z) <= e.z;
		}

		static void Send(Collider a, Collider b, string message)
		{
			if (Live(a) && Live(b))
			{
				Engine.Send(a.m_GameObject, message, b, true, SendMessageOptions.DontRequireReceiver);
				if (Live(a) && Live(b))
					Engine.Send(b.m_GameObject, message, a, true, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Step()
		{
			List<Collider> all = new List<Collider>();
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.m_Live)
					continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					if (col != null && Live(col))
						all.Add(col);
				}
			}
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if ((a.m_IsTrigger || b.m_IsTrigger) && a.m_GameObject != b.m_GameObject && (HasBody(a) || HasBody(b)) && !s_Ignored.Contains(Layers(a, b)) && Overlap(a.GetBounds(), b.GetBounds()))
						now.Add((a, b));
				}
			}
			foreach ((Collider, Collider) pair in now)
				Send(pair.Item1, pair.Item2, s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider, Collider) pair in s_Touching)
			{
				if (!now.Contains(pair))
					Send(pair.Item1, pair.Item2, "OnTriggerExit");
			}
			s_Touching = now;
		}
	}
}
