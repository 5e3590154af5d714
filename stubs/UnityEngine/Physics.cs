// Stand-in for Unity's UnityEngine.Physics and colliders (the engine is not rebuilt here): queries answered from the bounds of the enabled colliders on active objects; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Physics queries test each enabled collider on a live object by its world axis-aligned box,
	/// or by a sphere for SphereCollider, and not by the real shape, so rotated boxes and meshes
	/// hit larger than in Unity. Nothing is simulated: Rigidbody only stores useGravity and objects
	/// never move or fall. When several colliders are hit, the nearest one wins, and a tie goes to
	/// the one met later.
	/// </summary>
	public struct Bounds
	{
		Vector3 m_Center;
		Vector3 m_Extents;

		internal Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extents = size * 0.5f;
		}

		internal Vector3 center { get { return m_Center; } set { m_Center = value; } }
		internal Vector3 min { get { return m_Center - m_Extents; } }
		internal Vector3 max { get { return m_Center + m_Extents; } }

		public Vector3 extents
		{
			get { return m_Extents; }
			set { m_Extents = value; }
		}

		public Vector3 size
		{
			get { return m_Extents * 2f; }
			set { m_Extents = value * 0.5f; }
		}

		/// <summary>The entry distance along the ray (false when it misses or starts inside).</summary>
		internal bool IntersectRay(Ray ray, out float distance)
		{
			distance = 0f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, los = { lo.x, lo.y, lo.z }, his = { hi.x, hi.y, hi.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < los[i] || os[i] > his[i])
						return false;
					continue;
				}
				float t1 = (los[i] - os[i]) / ds[i], t2 = (his[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < tmin || tmin < 0f)
				return false;
			distance = tmin;
			return true;
		}

		internal Vector3 ClosestPoint(Vector3 p)
		{
			return Vector3.Min(Vector3.Max(p, min), max);
		}
	}

	public struct Ray
	{
		Vector3 m_Origin;
		Vector3 m_Direction;

		public Vector3 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector3 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal float m_Distance;

		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }

		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}
	}

	public struct LayerMask
	{
		int m_Mask;

		public int value
		{
			get { return m_Mask; }
			set { m_Mask = value; }
		}

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask m = new LayerMask();
			m.m_Mask = intVal;
			return m;
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask.m_Mask;
		}

		/// <summary>The built-in layers; -1 for any other name.</summary>
		public static int NameToLayer(string layerName)
		{
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "UI": return 5;
			}
			return -1;
		}
	}

	public class Collider : Component
	{
		internal bool m_Enabled = true;
		internal bool m_IsTrigger;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_IsTrigger; }
			set { m_IsTrigger = value; }
		}

		/// <summary>The world axis-aligned box around the collider.</summary>
		public Bounds bounds { get { return GetBounds(); } }

		internal virtual Bounds GetBounds()
		{
			return BoxBounds(Vector3.zero, Vector3.zero);
		}

		/// <summary>The world box around a local box (center, size) of this object.</summary>
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Transform t = transform;
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
				Vector3 w = t.TransformPoint(center + Vector3.Scale(corner, size));
				lo = Vector3.Min(lo, w);
				hi = Vector3.Max(hi, w);
			}
			Bounds b = new Bounds();
			b.center = (lo + hi) * 0.5f;
			b.size = hi - lo;
			return b;
		}

		internal virtual bool Raycast(Ray ray, out float distance)
		{
			return GetBounds().IntersectRay(ray, out distance);
		}

		internal virtual bool Overlaps(Vector3 position, float radius)
		{
			return (GetBounds().ClosestPoint(position) - position).sqrMagnitude <= radius * radius;
		}
	}

	public class BoxCollider : Collider
	{
		internal Vector3 m_Center;
		internal Vector3 m_Size = Vector3.one;

		internal Vector3 center { get { return m_Center; } set { m_Center = value; } }

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Bounds GetBounds()
		{
			return BoxBounds(m_Center, m_Size);
		}
	}

	public class SphereCollider : Collider
	{
		internal Vector3 m_Center;
		internal float m_Radius = 0.5f;

		internal Vector3 center { get { return m_Center; } set { m_Center = value; } }

		public float radius
		{
			get { return m_Radius; }
			set { m_Radius = value; }
		}

		Vector3 WorldCenter { get { return transform.TransformPoint(m_Center); } }

		float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Bounds GetBounds()
		{
			float r = WorldRadius;
			return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
		}

		internal override bool Raycast(Ray ray, out float distance)
		{
			distance = 0f;
			Vector3 oc = ray.origin - WorldCenter;
			float r = WorldRadius;
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - r * r;
			float disc = b * b - c;
			if (c <= 0f || disc < 0f)
				return false;
			distance = -b - (float)Math.Sqrt(disc);
			return distance >= 0f;
		}

		internal override bool Overlaps(Vector3 position, float radius)
		{
			float r = WorldRadius + radius;
			return (WorldCenter - position).sqrMagnitude <= r * r;
		}
	}

	/// <summary>Stands for the mesh by a unit box around the object's origin (the meshes are not loaded).</summary>
	public class MeshCollider : Collider
	{
		internal override Bounds GetBounds()
		{
			return BoxBounds(Vector3.zero, Vector3.one);
		}
	}

	public class Rigidbody : Component
	{
		internal bool m_UseGravity = true;

		public bool useGravity
		{
			get { return m_UseGravity; }
			set { m_UseGravity = value; }
		}
	}

	public sealed class Physics
	{
		const int kDefaultRaycastLayers = ~4;

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.m_Live || ((1 << go.m_Layer) & layerMask) == 0)
					continue;
				foreach (Component c in go.m_Components.ToArray())
				{
					Collider col = c as Collider;
					if (col != null && !col.m_Destroyed && col.m_Enabled)
						yield return col;
				}
			}
		}

		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = distance;
			bool found = false;
			foreach (Collider col in Colliders(layerMask))
			{
				float d;
				bool hit;
				if (radius > 0f)
				{
					Bounds b = col.GetBounds();
					// The grown box gives the distance the sphere's center travels, and
					// hitInfo.point is set to that center on the ray, not to the contact point on
					// the collider's surface as in Unity.
					b.extents = b.extents + new Vector3(radius, radius, radius);
					hit = b.IntersectRay(ray, out d);
				}
				else
					hit = col.Raycast(ray, out d);
				if (hit && d <= best)
				{
					best = d;
					found = true;
					hitInfo.m_Collider = col;
					hitInfo.m_Distance = d;
					hitInfo.m_Point = ray.origin + ray.direction * d;
				}
			}
			return found;
		}

		static Ray MakeRay(Vector3 origin, Vector3 direction)
		{
			Ray r = new Ray();
			r.origin = origin;
			r.direction = direction;
			return r;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Cast(ray, 0f, out hitInfo, distance, kDefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(ray, 0f, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Cast(MakeRay(origin, direction), 0f, out hitInfo, distance, kDefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Cast(MakeRay(origin, direction), 0f, out hitInfo, distance, layerMask);
		}

		/// <summary>A sphere swept along the ray, against the colliders' boxes grown by the radius.</summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance)
		{
			return Cast(ray, radius, out hitInfo, distance, kDefaultRaycastLayers);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider col in Colliders(-1))
			{
				if (col.Overlaps(position, radius))
					list.Add(col);
			}
			return list.ToArray();
		}
	}
}
