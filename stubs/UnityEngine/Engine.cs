// Stand-in for the Unity engine's core (the engine is not rebuilt here): object lists, component life cycle, messages by reflection, Instantiate, Destroy and the frame loop behind Host.Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Invocation
		{
			internal MonoBehaviour m_Owner;
			internal string m_Method;
			internal float m_Time;
			internal float m_Rate;
			internal bool m_Cancelled;
		}

		internal static List<Object> s_All = new List<Object>();
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<Invocation> s_Invokes = new List<Invocation>();
		internal static List<Object> s_PendingDestroy = new List<Object>();
		internal static bool s_MakingAssets;
		internal static int s_EndPass;
		internal static float s_FixedAccumulator;
		internal static bool s_InFixedUpdate;
		/// <summary>True while a frame runs (false for the host's own calls between frames).</summary>
		internal static bool s_InFrame;

		const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<(Type, string), MethodInfo[]> s_MethodCache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static void Clear()
		{
			foreach (Object o in s_All)
				o.m_Destroyed = true;
			s_All.Clear();
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_PendingDestroy.Clear();
			s_MakingAssets = false;
			s_EndPass = 0;
			s_FixedAccumulator = 0f;
			s_InFixedUpdate = false;
			Triggers.Clear();
		}

		internal static Object[] TypedArray(Type type, IList items)
		{
			Array a = Array.CreateInstance(type, items.Count);
			items.CopyTo(a, 0);
			return a as Object[] ?? new List<Object>((IEnumerable<Object>)items).ToArray();
		}

		// ---- components and life cycle ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (Object.IsNull(go) || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent failed: " + type);
				return null;
			}
			if (type == typeof(Transform))
				return go.m_Transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (req.m_Type0 != null && go.FindComponent(req.m_Type0) == null)
					AddComponent(go, req.m_Type0);
			}
			Component c = CreateComponent(go, type);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && go.m_Live)
				Activate(mb);
			return c;
		}

		internal static Component CreateComponent(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = go;
			go.m_Components.Add(c);
			if (c is MonoBehaviour && !go.m_IsAsset)
				s_Behaviours.Add((MonoBehaviour)c);
			return c;
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && mb.m_GameObject.m_Live)
			{
				mb.m_OnEnableSent = true;
				Call(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.m_OnEnableSent)
			{
				mb.m_OnEnableSent = false;
				Call(mb, "OnDisable");
			}
			if (stopCoroutines)
				StopCoroutines(mb);
		}

		internal static void SetEnabledState(MonoBehaviour mb, bool enabled)
		{
			if (enabled)
				Activate(mb);
			else
				Deactivate(mb, false);
		}

		/// <summary>Sends Awake/OnEnable or OnDisable where the object or its children became active or inactive.</summary>
		internal static void RefreshLive(GameObject go)
		{
			if (go == null || go.m_Destroyed)
				return;
			bool live = !go.m_IsAsset && go.activeInHierarchy;
			if (live != go.m_Live)
			{
				go.m_Live = live;
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed)
						continue;
					if (live && go.m_Live)
						Activate(mb);
					else if (!live)
						Deactivate(mb, true);
				}
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				RefreshLive(child.m_GameObject);
		}

		/// <summary>Makes the object and its children assets: out of the scene, never updated.</summary>
		internal static void MarkAsset(GameObject go)
		{
			go.m_IsAsset = true;
			foreach (Component c in go.m_Components)
			{
				if (c is MonoBehaviour)
					s_Behaviours.Remove((MonoBehaviour)c);
			}
			foreach (Transform child in go.m_Transform.m_Children)
				MarkAsset(child.m_GameObject);
		}

		// ---- finding components ----

		internal static Component FindInChildren(GameObject go, Type type)
		{
			if (!go.activeInHierarchy)
				return null;
			Component c = go.FindComponent(type);
			if (c != null)
				return c;
			foreach (Transform child in go.m_Transform.m_Children)
			{
				c = FindInChildren(child.m_GameObject, type);
				if (c != null)
					return c;
			}
			return null;
		}

		internal static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
		{
			if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
				return;
			foreach (Component c in go.m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c))
					list.Add(c);
			}
			foreach (Transform child in go.m_Transform.m_Children)
				CollectInChildren(child.m_GameObject, type, includeInactive, list);
		}

		// ---- messages ----

		/// <summary>The methods of that name on the type and its bases, most derived first (any access).</summary>
		static MethodInfo[] Methods(Type type, string name)
		{
			(Type, string) key = (type, name);
			MethodInfo[] found;
			if (s_MethodCache.TryGetValue(key, out found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(kFlags))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Exists(x => SameSignature(x, m)))
						list.Add(m);
				}
			}
			found = list.ToArray();
			s_MethodCache[key] = found;
			return found;
		}

		static bool SameSignature(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] pa = a.GetParameters(), pb = b.GetParameters();
			return pa.Length == pb.Length && (pa.Length == 0 || pa[0].ParameterType == pb[0].ParameterType);
		}

		internal static void LogException(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		/// <summary>Calls a message without argument; an IEnumerator result is started as a coroutine. False when the method does not exist.</summary>
		internal static bool Call(MonoBehaviour mb, string name)
		{
			foreach (MethodInfo m in Methods(mb.GetType(), name))
			{
				if (m.GetParameters().Length == 0)
				{
					Invoke(mb, m, null);
					return true;
				}
			}
			return false;
		}

		static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				// Any message whose method returns IEnumerator is started as a coroutine in this
				// stub, Awake, OnEnable and Update included. Unity runs Start and a few other
				// messages as coroutines but not Awake or Update.
				if (routine != null && m.ReturnType == typeof(IEnumerator))
					StartCoroutine(mb, routine, null);
			}
			catch (Exception e)
			{
				LogException(e);
			}
		}

		static bool TryArg(object value, Type type, out object arg)
		{
			arg = value;
			if (value == null)
				return !type.IsValueType;
			if (type.IsInstanceOfType(value))
				return true;
			if (value is IConvertible && (type.IsPrimitive || type.IsEnum || type == typeof(string)))
			{
				try
				{
					arg = type.IsEnum ? Enum.ToObject(type, value) : Convert.ChangeType(value, type);
					return true;
				}
				catch (Exception)
				{
				}
			}
			return false;
		}

		/// <summary>Calls the message on one component; true when it has a method of that name.</summary>
		internal static bool Deliver(MonoBehaviour mb, string name, object value, bool hasValue)
		{
			MethodInfo[] methods = Methods(mb.GetType(), name);
			if (methods.Length == 0)
				return false;
			if (hasValue)
			{
				foreach (MethodInfo m in methods)
				{
					object arg;
					if (m.GetParameters().Length == 1 && TryArg(value, m.GetParameters()[0].ParameterType, out arg))
					{
						Invoke(mb, m, new object[] { arg });
						return true;
					}
				}
			}
			foreach (MethodInfo m in methods)
			{
				if (m.GetParameters().Length == 0)
				{
					Invoke(mb, m, null);
					return true;
				}
			}
			Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameter does not match.");
			return true;
		}

		static int SendTo(GameObject go, string name, object value, bool hasValue)
		{
			int received = 0;
			if (go.m_Destroyed || !go.activeInHierarchy)
				return 0;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed && Deliver(mb, name, value, hasValue))
					received++;
			}
			return received;
		}

		internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (SendTo(go, name, value, hasValue) == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			if (BroadcastTo(go, name, value, hasValue) == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}

		static int BroadcastTo(GameObject go, string name, object value, bool hasValue)
		{
			int received = SendTo(go, name, value, hasValue);
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				received += BroadcastTo(child.m_GameObject, name, value, hasValue);
			return received;
		}

		/// <summary>Sends a message (0 or 1 argument) to every live MonoBehaviour of the scene, with no error when nobody answers.</summary>
		internal static void SendToAll(string name, object value, bool hasValue)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Destroyed && mb.m_GameObject.m_Live)
					Deliver(mb, name, value, hasValue);
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_Owner = mb, m_Routine = routine, m_MethodName = methodName };
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			object current;
			try
			{
				if (!co.m_Routine.MoveNext())
				{
					co.m_Done = true;
					return;
				}
				current = co.m_Routine.Current;
			}
			catch (Exception e)
			{
				co.m_Done = true;
				LogException(e);
				return;
			}
			if (co.m_Done)
				return;
			co.m_YieldFrame = Time.s_FrameCount;
			co.m_YieldEndPass = s_EndPass;
			if (current is IEnumerator)
				current = StartCoroutine(co.m_Owner, (IEnumerator)current, null);
			else if (current is WaitForSeconds)
				co.m_ResumeTime = Time.s_Time + ((WaitForSeconds)current).m_Seconds;
			co.m_Wait = current;
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_Wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame && s_EndPass > co.m_YieldEndPass;
			if (endOfFrame)
				return false;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).m_IsDone;
			if (w is WaitForSeconds)
				return Time.s_FrameCount > co.m_YieldFrame && Time.s_Time >= co.m_ResumeTime;
			return Time.s_FrameCount > co.m_YieldFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (!co.m_Done && co.m_Owner.m_Destroyed)
					co.m_Done = true;
				if (!co.m_Done && Ready(co, endOfFrame))
					Advance(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine co in s_Coroutines)
			{
				if (co.m_Owner == mb)
					co.m_Done = true;
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation inv in s_Invokes.ToArray())
			{
				if (inv.m_Owner.m_Destroyed)
					inv.m_Cancelled = true;
				if (inv.m_Cancelled || Time.s_Time < inv.m_Time)
					continue;
				if (inv.m_Rate > 0f)
					inv.m_Time += inv.m_Rate;
				else
					inv.m_Cancelled = true;
				if (!Call(inv.m_Owner, inv.m_Method))
					Debug.LogError("Trying to Invoke method: " + inv.m_Owner.GetType().Name + "." + inv.m_Method + " couldn't be called.");
			}
			s_Invokes.RemoveAll(i => i.m_Cancelled);
		}

		// ---- destruction ----

		internal static void Destroy(Object obj)
		{
			if (Object.IsNull(obj) || obj.m_DestroyPending)
				return;
			if (obj is Transform)
			{
				Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
				return;
			}
			GameObject go = obj as GameObject ?? (obj is Component ? ((Component)obj).m_GameObject : null);
			if (go != null && go.m_IsAsset)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			obj.m_DestroyPending = true;
			s_PendingDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				foreach (Transform child in go.m_Transform.m_Children.ToArray())
					DestroyNow(child.m_GameObject);
				// Leaves its parent's children before its components are destroyed.
				if (go.m_Transform.m_Parent != null)
					go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				foreach (Component c in go.m_Components.ToArray())
					DestroyComponent(c);
				go.m_Transform.m_Parent = null;
				go.m_Live = false;
				s_Objects.Remove(go);
				go.m_Destroyed = true;
			}
			else if (comp != null)
			{
				DestroyComponent(comp);
				comp.m_GameObject.m_Components.Remove(comp);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb, true);
				if (mb.m_Awoken)
					Call(mb, "OnDestroy");
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			if (src == null && original is Component)
				src = ((Component)original).m_GameObject;
			if (src == null)
			{
				Object copy = original.CloneRaw();
				copy.m_Name = original.m_Name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			bool assets = s_MakingAssets;
			s_MakingAssets = false;
			GameObject root;
			try
			{
				root = CloneTree(src, null, map, sources);
			}
			finally
			{
				s_MakingAssets = assets;
			}
			foreach (Component c in sources)
			{
				Component copy = (Component)map[c];
				copy.CopyFrom(c, map);
				if (c is Behaviour)
					((Behaviour)copy).m_Enabled = ((Behaviour)c).m_Enabled;
			}
			root.m_Name = src.m_Name + "(Clone)";
			Transform t = root.m_Transform;
			t.m_LocalPosition = position ?? src.m_Transform.position;
			t.m_LocalRotation = rotation.HasValue ? Quaternion.Normalize(rotation.Value) : src.m_Transform.rotation;
			RefreshLive(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject go = new GameObject(src.m_Name);
			go.m_Live = false;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.m_Tag = src.m_Tag;
			go.m_Layer = src.m_Layer;
			map[src] = go;
			Transform t = go.m_Transform;
			map[src.m_Transform] = t;
			t.m_LocalPosition = src.m_Transform.m_LocalPosition;
			t.m_LocalRotation = src.m_Transform.m_LocalRotation;
			t.m_LocalScale = src.m_Transform.m_LocalScale;
			if (parent != null)
			{
				t.m_Parent = parent;
				parent.m_Children.Add(t);
			}
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed)
					continue;
				map[c] = CreateComponent(go, c.GetType());
				sources.Add(c);
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				if (!child.m_Destroyed)
					CloneTree(child.m_GameObject, t, map, sources);
			}
			return go;
		}

		/// <summary>
		/// Copies fields as Unity's Instantiate does: on the game's classes the serialized ones (public or [SerializeField]),
		/// on the stand-ins' classes all of them; references to objects of the cloned hierarchy point at the clone, arrays
		/// and lists are copied, [Serializable] classes are copied deep; delegates are not copied.
		/// </summary>
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			CopyFields(src, dst, map, 0);
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool all = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(kFlags))
				{
					if (!all && (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0 || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))))
						continue;
					object value;
					if (CopyValue(f.GetValue(src), map, all, depth, out value))
						f.SetValue(dst, value);
				}
			}
		}

		static bool CopyValue(object v, Dictionary<Object, Object> map, bool all, int depth, out object result)
		{
			result = v;
			// On the game's classes, a null array, List or [Serializable] class field stays null
			// in the clone in this stub. Unity's serializer gives the clone an empty array or list
			// or a new default instance instead.
			if (v == null || v is string)
				return true;
			if (v is Delegate)
				return false;
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
					result = mapped;
				return true;
			}
			Type vt = v.GetType();
			// Any value type is copied as it stands. So on the game's classes a public or
			// [SerializeField] struct without [Serializable] reaches the clone in this stub, while
			// Unity's serializer leaves such a field at its default.
			if (vt.IsValueType)
				return true;
			if (depth > 7)
				return false;
			if (v is Array)
			{
				Array a = (Array)v;
				if (a.Rank != 1)
					return all;
				Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (CopyValue(a.GetValue(i), map, all, depth + 1, out e))
						copy.SetValue(e, i);
				}
				result = copy;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)v)
				{
					object e;
					CopyValue(item, map, all, depth + 1, out e);
					list.Add(e);
				}
				result = list;
				return true;
			}
			if ((vt.Attributes & TypeAttributes.Serializable) != 0 && vt.Assembly != typeof(Object).Assembly && vt.Assembly != typeof(object).Assembly)
			{
				object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
				CopyFields(v, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return all;
		}

		// ---- the frame loop ----

		internal static void Frame(float dt)
		{
			s_InFrame = true;
			try
			{
				RunFrame(dt);
			}
			finally
			{
				s_InFrame = false;
			}
		}

		static void RunFrame(float dt)
		{
			Time.BeginFrame(dt);
			Input.BeginFrame();
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (!mb.m_Started && Runs(mb))
				{
					mb.m_Started = true;
					Call(mb, "Start");
				}
			}
			s_FixedAccumulator += Time.s_DeltaTime;
			s_InFixedUpdate = true;
			while (Time.s_FixedDeltaTime > 0f && s_FixedAccumulator >= Time.s_FixedDeltaTime)
			{
				s_FixedAccumulator -= Time.s_FixedDeltaTime;
				RunMessage("FixedUpdate");
				Triggers.Step();
			}
			s_InFixedUpdate = false;
			RunMessage("Update");
			RunInvokes();
			RunCoroutines(false);
			RunMessage("LateUpdate");
			EndOfFrame();
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.m_Live && mb.m_Awoken;
		}

		static void RunMessage(string name)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Started && Runs(mb))
					Call(mb, name);
			}
		}

		internal static void EndOfFrame()
		{
			s_EndPass++;
			RunCoroutines(true);
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch)
					DestroyNow(o);
			}
			Application.EndOfFrame();
			s_All.RemoveAll(o => o.m_Destroyed);
			Input.EndFrame();
		}
	}
}
