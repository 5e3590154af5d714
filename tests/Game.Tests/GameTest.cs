using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine (no objects, empty PlayerPrefs, time 0) and the static state
/// of the game and the stand-ins as a new process has it (singletons dropped), so each test starts
/// as a first run of the game; and the host's part of a scene: objects built inactive, given their
/// inspector values, then woken as a scene load does.
/// </summary>
public abstract class GameTest
{
	static Dictionary<FieldInfo, object> s_Start;

	protected GameTest()
	{
		Host.Reset();
		if (s_Start == null)
		{
			s_Start = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo field in StaticFields())
			{
				object value = field.GetValue(null);
				s_Start[field] = value is ICollection ? new ArrayList((ICollection)value) : value;
			}
		}
		foreach (KeyValuePair<FieldInfo, object> start in s_Start)
		{
			object value = start.Key.GetValue(null);
			if (value is IList && !(value is Array))
			{
				((IList)value).Clear();
				foreach (object item in (ArrayList)start.Value)
				{
					((IList)value).Add(item);
				}
			}
			else if (value is IDictionary)
			{
				((IDictionary)value).Clear();
				foreach (DictionaryEntry entry in (ArrayList)start.Value)
				{
					((IDictionary)value).Add(entry.Key, entry.Value);
				}
			}
			else if (!start.Key.IsInitOnly)
			{
				// A dropped singleton's finalizer (ItemManager saves its currencies there) must not
				// write into a later test.
				if (value != null && value != start.Value)
				{
					GC.SuppressFinalize(value);
				}
				start.Key.SetValue(null, start.Value is ArrayList ? value : start.Value);
			}
		}
		Host.Quiet = true;
	}

	/// <summary>The static fields of the game and the stand-ins, whose values a new process starts with.</summary>
	static IEnumerable<FieldInfo> StaticFields()
	{
		foreach (Type type in typeof(ItemManager).Assembly.GetTypes().Concat(typeof(Host).Assembly.GetTypes()))
		{
			if (type.IsGenericTypeDefinition)
			{
				continue;
			}
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!field.IsLiteral)
				{
					yield return field;
				}
			}
		}
	}

	/// <summary>An inactive object (under parent when given): its components wait for SetActive(true) to wake.</summary>
	protected internal static GameObject Inactive(string name, GameObject parent = null)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	/// <summary>An active object holding one component, under parent when given.</summary>
	protected static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go.AddComponent<T>();
	}

	/// <summary>An active object under parent, at position in its parent's space.</summary>
	protected static GameObject Child(string name, GameObject parent, Vector3 position = default(Vector3))
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>An active object under parent holding one component.</summary>
	protected static T Child<T>(string name, GameObject parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	/// <summary>The game's mission controller (the GameManager's, made with it on first use).</summary>
	protected static MissionController Mission()
	{
		return GameManager.Instance.m_MissionController.GetComponent<MissionController>();
	}

	/// <summary>What the inspector holds that a test does not set: strings empty, and a child for each
	/// engine/NGUI reference (labels with a font, three atlases for a UIAtlas[]; GameObjects inactive unless active).</summary>
	protected static T Wire<T>(T c, bool active = false) where T : Component
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField))))
				{
					continue;
				}
				if (f.FieldType == typeof(string))
				{
					f.SetValue(c, string.Empty);
					continue;
				}
				bool engine = f.FieldType.Assembly == typeof(GameObject).Assembly && typeof(Component).IsAssignableFrom(f.FieldType);
				if (f.FieldType != typeof(GameObject) && f.FieldType != typeof(UIAtlas[]) && !engine)
				{
					continue;
				}
				GameObject go = new GameObject(f.Name);
				go.transform.parent = c.transform;
				if (f.FieldType == typeof(GameObject))
				{
					go.SetActive(active);
					f.SetValue(c, go);
				}
				else if (f.FieldType == typeof(UIAtlas[]))
				{
					f.SetValue(c, new UIAtlas[] { go.AddComponent<UIAtlas>(), go.AddComponent<UIAtlas>(), go.AddComponent<UIAtlas>() });
				}
				else
				{
					Component w = f.FieldType == typeof(Transform) ? go.transform : go.AddComponent(f.FieldType == typeof(Collider) ? typeof(BoxCollider) : f.FieldType);
					f.SetValue(c, w);
					if (w is UILabel)
					{
						((UILabel)w).font = go.AddComponent<UIFont>();
					}
				}
			}
		}
		return c;
	}

	/// <summary>Sets a field as the inspector does, private ones too.</summary>
	protected static T Set<T>(T target, string field, object value)
	{
		Field(target.GetType(), field).SetValue(target, value);
		return target;
	}

	/// <summary>Reads a field, private ones too.</summary>
	protected static V Get<V>(object target, string field)
	{
		return (V)Field(target.GetType(), field).GetValue(target);
	}

	static FieldInfo Field(Type type, string name)
	{
		for (Type t = type; t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
			{
				return f;
			}
		}
		throw new MissingFieldException(type.Name, name);
	}

	/// <summary>What a button does when tapped: HandleClick(its name) to its panel.</summary>
	protected static void Click(Component panel, string button)
	{
		panel.SendMessage("HandleClick", button);
	}
}
