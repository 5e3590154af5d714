// Stand-in for Unity's UnityEngine.Component/Behaviour/MonoBehaviour and the yield instructions (the engine is not rebuilt here): messages, coroutines and invokes run on Host.Step's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		internal override string GetName() { return m_GameObject == null ? m_Name : m_GameObject.name; }
		internal override void SetName(string value)
		{
			if (m_GameObject != null)
				m_GameObject.name = value;
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			// As on GameObject, any string is accepted as a tag in this stub, while Unity rejects
			// a tag that is not defined in the project's tag list.
			set { m_GameObject.tag = value; }
		}

		/// <summary>Unity 4's obsolete shortcut for the object's active state.</summary>
		public bool active
		{
			get { return m_GameObject.activeInHierarchy; }
			set { m_GameObject.SetActive(value); }
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : Component
		{
			return m_GameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<Component> list = new List<Component>();
			foreach (Component c in m_GameObject.m_Components)
			{
				if (!c.m_Destroyed && c is T)
					list.Add(c);
			}
			return (T[])Engine.TypedArray(typeof(T), list);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public void SendMessage(string methodName)
		{
			m_GameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value)
		{
			m_GameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			m_GameObject.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			m_GameObject.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			Engine.Broadcast(m_GameObject, methodName, parameter, true, options);
		}

		/// <summary>Copies the state of the original into this clone made by Instantiate (references inside the clone are remapped).</summary>
		internal virtual void CopyFrom(Component original, Dictionary<Object, Object> map)
		{
			Engine.CopyFields(original, this, map);
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && m_GameObject != null && m_GameObject.m_Live && mb.m_Awoken && !m_Destroyed)
					Engine.SetEnabledState(mb, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnableSent;

		public static void print(object message)
		{
			Debug.Log(message);
		}

		/// <summary>Runs the routine at once up to its first yield, then on the frame loop.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		/// <summary>Stops the coroutines started by that method name (as in Unity, not those started from an IEnumerator).</summary>
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.s_Coroutines)
			{
				if (c.m_Owner == this && c.m_MethodName == methodName)
					c.m_Done = true;
			}
		}

		public void StopAllCoroutines()
		{
			Engine.StopCoroutines(this);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.s_Invokes.Add(new Engine.Invocation { m_Owner = this, m_Method = methodName, m_Time = Time.time + time, m_Rate = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			foreach (Engine.Invocation i in Engine.s_Invokes)
			{
				if (i.m_Owner == this && i.m_Method == methodName)
					i.m_Cancelled = true;
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal object m_Wait;
		internal int m_YieldFrame;
		internal int m_YieldEndPass;
		internal float m_ResumeTime;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A level load or an unload; a coroutine yielding it waits until isDone.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }
	}
}
