// Stand-in for Unity's UnityEngine.Transform (the engine is not rebuilt here): the hierarchy with local and world position, rotation and scale kept consistent.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a parent link, a child list and the local position, rotation and scale, and works out
	/// each world value by walking up the parents. Position goes through TransformPoint at every
	/// ancestor. Rotation multiplies the parent's world rotation on the left, and lossyScale
	/// multiplies scales axis by axis. The setters run the other way, turning a world value into a
	/// local one through the parent. SetParent records the world pose first, relinks the child
	/// lists, writes the pose back when keepWorld is set, and then hands the object to
	/// Engine.RefreshLive. Find follows a slash path one direct child at a time and skips destroyed
	/// children.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Normalize(value); }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : Quaternion.Mul(m_Parent.rotation, m_LocalRotation); }
			set { localRotation = m_Parent == null ? value : Quaternion.Mul(Quaternion.Inverse(m_Parent.rotation), value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		internal Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 forward
		{
			get { return Quaternion.Rotate(rotation, Vector3.forward); }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return Quaternion.Rotate(rotation, new Vector3(1f, 0f, 0f)); }
		}

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value, true); }
		}

		internal Transform root
		{
			get { return m_Parent == null ? this : m_Parent.root; }
		}

		/// <summary>Moves this under newParent, keeping the world position, rotation and scale if asked (the parent property does).</summary>
		internal void SetParent(Transform newParent, bool keepWorld)
		{
			if (newParent == m_Parent)
				return;
			for (Transform t = newParent; t != null; t = t.m_Parent)
			{
				if (t == this)
				{
					Debug.LogError("Cannot make a transform a child of itself or of one of its children.");
					return;
				}
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			if (m_Parent != null)
				m_Parent.m_Children.Remove(this);
			m_Parent = newParent;
			if (newParent != null)
				newParent.m_Children.Add(this);
			if (keepWorld)
			{
				position = pos;
				rotation = rot;
				m_LocalScale = newParent == null ? scale : Vector3.Divide(scale, newParent.lossyScale);
			}
			if (newParent != null && newParent.m_GameObject.m_IsAsset && !m_GameObject.m_IsAsset)
				Engine.MarkAsset(m_GameObject);
			Engine.RefreshLive(m_GameObject);
		}

		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = m_LocalPosition + Quaternion.Rotate(m_LocalRotation, Vector3.Scale(m_LocalScale, p));
			return m_Parent == null ? q : m_Parent.TransformPoint(q);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			return Vector3.Divide(Quaternion.Rotate(Quaternion.Inverse(m_LocalRotation), q - m_LocalPosition), m_LocalScale);
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return Quaternion.Rotate(rotation, direction);
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Rotate(Quaternion.Inverse(rotation), direction);
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m_Translation = InverseTransformPoint(Vector3.zero);
				m.m_Col0 = InverseTransformPoint(new Vector3(1f, 0f, 0f)) - m.m_Translation;
				m.m_Col1 = InverseTransformPoint(new Vector3(0f, 1f, 0f)) - m.m_Translation;
				m.m_Col2 = InverseTransformPoint(new Vector3(0f, 0f, 1f)) - m.m_Translation;
				return m;
			}
		}

		/// <summary>Moves by translation along the object's own axes.</summary>
		public void Translate(Vector3 translation)
		{
			position = position + TransformDirection(translation);
		}

		/// <summary>Rotates by Euler angles (degrees) about the object's own axes.</summary>
		public void Rotate(Vector3 eulerAngles)
		{
			localRotation = Quaternion.Mul(m_LocalRotation, Quaternion.Euler(eulerAngles));
		}

		/// <summary>Rotates by angle degrees about an axis of the object's own space.</summary>
		public void Rotate(Vector3 axis, float angle)
		{
			localRotation = Quaternion.Mul(m_LocalRotation, Quaternion.AngleAxis(angle, axis));
		}

		/// <summary>Unity 4's obsolete form: the angle is in radians, about an axis of the object's own space.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			Rotate(axis, angle * Mathf.Rad2Deg);
		}

		public void LookAt(Transform target)
		{
			if (target != null)
				LookAt(target.position);
		}

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1e-10f)
				rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			return m_Children[index];
		}

		internal Transform FindDirect(string childName)
		{
			foreach (Transform c in m_Children)
			{
				if (!c.m_Destroyed && c.m_GameObject.m_Name == childName)
					return c;
			}
			return null;
		}

		/// <summary>A child by name, or a descendant by path ("a/b"), active or not.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				t = t.FindDirect(part);
				if (t == null)
					return null;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public IEnumerator GetEnumerator()
		{
			return new ChildEnumerator(this);
		}

		// Like Unity's, it walks by index, so children moved away during the loop shift the rest.
		sealed class ChildEnumerator : IEnumerator
		{
			readonly Transform m_Outer;
			int m_Index = -1;

			internal ChildEnumerator(Transform outer)
			{
				m_Outer = outer;
			}

			public object Current { get { return m_Outer.GetChild(m_Index); } }

			public bool MoveNext()
			{
				return ++m_Index < m_Outer.childCount;
			}

			public void Reset()
			{
				m_Index = -1;
			}
		}
	}
}
