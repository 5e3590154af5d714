// Stand-in for Unity's UnityEngine.GameObject (the engine is not rebuilt here): components, tags, layers, active state, Find, SendMessage/BroadcastMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroy;
		internal bool m_Live;
		internal string m_Tag = "Untagged";
		internal int m_Layer;

		/// <summary>For the host (tests, the start): a new active object in the current scene.</summary>
		public GameObject() : this("New Game Object")
		{
		}

		/// <summary>For the host (tests, the start): a new active object in the current scene.</summary>
		public GameObject(string name)
		{
			m_Name = name ?? "";
			m_IsAsset = Engine.s_MakingAssets;
			Engine.s_Objects.Add(this);
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_Live = !m_IsAsset;
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is stored as the tag in this stub, and null is stored as Untagged. Unity
			// rejects a tag that is not defined in the project's tag list.
			set { m_Tag = value ?? "Untagged"; }
		}

		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31)
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
				else
					m_Layer = value;
			}
		}

		public bool activeSelf { get { return m_ActiveSelf; } }

		/// <summary>For the host: active itself and all its parents.</summary>
		public bool activeInHierarchy
		{
			get
			{
				Transform p = m_Transform.m_Parent;
				return m_ActiveSelf && (p == null || p.m_GameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			Engine.RefreshLive(this);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		internal Component FindComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)FindComponent(typeof(T));
		}

		/// <summary>The first component whose class (or a base class) has that name.</summary>
		public Component GetComponent(string type)
		{
			foreach (Component c in m_Components)
			{
				if (c.m_Destroyed)
					continue;
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type)
						return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)Engine.FindInChildren(this, typeof(T));
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<Component> list = new List<Component>();
			Engine.CollectInChildren(this, typeof(T), false, list);
			return (T[])Engine.TypedArray(typeof(T), list);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			Engine.CollectInChildren(this, type, includeInactive, list);
			return list.ToArray();
		}

		public void SendMessage(string methodName)
		{
			Engine.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Engine.Send(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value)
		{
			Engine.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Engine.Send(this, methodName, value, true, options);
		}

		public void BroadcastMessage(string methodName)
		{
			Engine.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			Engine.Broadcast(this, methodName, null, false, options);
		}

		/// <summary>The first active scene object with that name, or with that path ("a/b/c"; a leading "/" means a root).</summary>
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			bool rooted = name.StartsWith("/");
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (go.m_Destroyed || go.m_IsAsset || go.m_Name != parts[0] || (rooted && go.m_Transform.m_Parent != null))
					continue;
				Transform t = go.m_Transform;
				for (int i = 1; i < parts.Length && t != null; i++)
					t = t.FindDirect(parts[i]);
				if (t != null && t.m_GameObject.activeInHierarchy)
					return t.m_GameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null in this stub, unlike Unity, which throws.
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (!go.m_Destroyed && !go.m_IsAsset && go.m_Tag == tag && go.activeInHierarchy)
					return go;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (!go.m_Destroyed && !go.m_IsAsset && go.m_Tag == tag && go.activeInHierarchy)
					list.Add(go);
			}
			return list.ToArray();
		}
	}
}
