// Stand-in for Unity's UnityEngine.Object, Debug, SendMessageOptions and attributes (the engine is not rebuilt here): destroyed objects compare equal to null as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		internal int m_InstanceId;
		internal bool m_Destroyed;
		internal bool m_DestroyPending;
		internal string m_Name = "";

		public Object()
		{
			Register();
		}

		internal void Register()
		{
			m_InstanceId = ++s_NextId;
			m_Destroyed = false;
			m_DestroyPending = false;
			Engine.s_All.Add(this);
		}

		internal Object CloneRaw()
		{
			Object o = (Object)MemberwiseClone();
			o.Register();
			return o;
		}

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? ""; }

		internal static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_Destroyed;
		}

		/// <summary>Destroys the object at the end of the current frame (a GameObject with its children and components).</summary>
		public static void Destroy(Object obj)
		{
			Engine.Destroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject.m_DontDestroy = true;
		}

		/// <summary>The live objects of that type in the scene (components only on active objects); the array's element type is that type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (Object o in Engine.s_All.ToArray())
			{
				if (IsNull(o) || !type.IsInstanceOfType(o))
					continue;
				GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
				if (go == null || go.m_IsAsset || !go.activeInHierarchy)
					continue;
				found.Add(o);
			}
			return Engine.TypedArray(type, found);
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, position, rotation);
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn)
				return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
				return false;
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
		}
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type m_Type0;

		public RequireComponent(Type requiredComponent)
		{
			m_Type0 = requiredComponent;
		}
	}

	/// <summary>Writes to the console; the lines are also kept in Host.Logs (errors in Host.Errors).</summary>
	public sealed class Debug
	{
		public static void Log(object message)
		{
			Write("", message);
		}

		public static void LogError(object message)
		{
			Write("Error: ", message);
			Host.Errors.Add(message == null ? "Null" : message.ToString());
		}

		internal static void LogWarning(object message)
		{
			Write("Warning: ", message);
		}

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			Host.Logs.Add(line);
			if (!Host.Quiet)
				Console.WriteLine(line);
		}
	}
}
