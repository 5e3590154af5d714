// Stand-in for Unity's UnityEngine.Resources, TextAsset, SystemInfo and WWW (the engine is not rebuilt here): text files from Resources/ beside the build, prefabs put by the host, blank placeholders for the art; no network.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Resources
	{
		internal static Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		internal static void Clear()
		{
			s_Prefabs.Clear();
			s_Cache.Clear();
		}

		/// <summary>A TextAsset when Resources/&lt;path&gt;.xml or .txt exists, else the host's prefab, else a blank placeholder object named after the path's last part.</summary>
		public static Object Load(string path)
		{
			TextAsset text = LoadText(path);
			if (text != null)
				return text;
			return LoadObject(path);
		}

		/// <summary>Like Load(path) for that type: null for a missing TextAsset, the component of the prefab/placeholder for a component type, a blank placeholder of that type for other assets (AudioClip, Texture2D, Material, AnimationClip, Mesh...).</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if (type == typeof(TextAsset))
				return LoadText(path);
			if (type == null || type.IsAssignableFrom(typeof(TextAsset)))
				return Load(path);
			if (type == typeof(GameObject))
				return LoadObject(path);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = LoadObject(path);
				Component c = go.FindComponent(type);
				if (c == null && !s_Prefabs.ContainsKey(path) && !type.IsAbstract)
					c = Engine.CreateComponent(go, type);
				return c;
			}
			string key = type.FullName + "|" + path;
			Object o;
			if (!s_Cache.TryGetValue(key, out o) || Object.IsNull(o))
			{
				o = (Object)Activator.CreateInstance(type, true);
				o.m_Name = LastPart(path);
				s_Cache[key] = o;
			}
			return o;
		}

		static string LastPart(string path)
		{
			return path.Substring(path.LastIndexOf('/') + 1);
		}

		static TextAsset LoadText(string path)
		{
			string key = "TextAsset|" + path;
			Object o;
			if (s_Cache.TryGetValue(key, out o) && !Object.IsNull(o))
				return (TextAsset)o;
			foreach (string ext in new string[] { ".xml", ".txt" })
			{
				string file = FindFile(path + ext);
				if (file != null)
				{
					TextAsset t = new TextAsset();
					t.m_Text = File.ReadAllText(file);
					t.m_Name = LastPart(path);
					s_Cache[key] = t;
					return t;
				}
			}
			return null;
		}

		/// <summary>The file under Root at that path, matched without regard to case as on the game's platforms.</summary>
		static string FindFile(string path)
		{
			string file = Path.Combine(Root, path);
			if (File.Exists(file))
				return file;
			string current = Root;
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(current))
					return null;
				string match = null;
				foreach (string entry in i == parts.Length - 1 ? Directory.GetFiles(current) : Directory.GetDirectories(current))
				{
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						match = entry;
						break;
					}
				}
				if (match == null)
					return null;
				current = match;
			}
			return current;
		}

		static GameObject LoadObject(string path)
		{
			GameObject prefab;
			if (s_Prefabs.TryGetValue(path, out prefab) && !Object.IsNull(prefab))
				return prefab;
			string key = "GameObject|" + path;
			Object o;
			if (!s_Cache.TryGetValue(key, out o) || Object.IsNull(o))
			{
				o = Host.CreatePrefab(LastPart(path));
				s_Cache[key] = o;
			}
			return (GameObject)o;
		}

		/// <summary>Every live object of that type, assets and inactive objects included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Object o in Engine.s_All.ToArray())
			{
				if (!Object.IsNull(o) && type.IsInstanceOfType(o))
					list.Add(o);
			}
			return Engine.TypedArray(type, list);
		}

		/// <summary>Forgets the loaded asset, so that the next Load makes it again.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> kv in new List<KeyValuePair<string, Object>>(s_Cache))
			{
				if (ReferenceEquals(kv.Value, assetToUnload))
					s_Cache.Remove(kv.Key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_IsDone = true;
			op.m_Progress = 1f;
			return op;
		}
	}

	public class TextAsset : Object
	{
		internal string m_Text = "";

		public string text { get { return m_Text; } }

		public override string ToString()
		{
			return m_Text;
		}
	}

	public sealed class SystemInfo
	{
		/// <summary>A stable id made from the machine and user names.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				uint h = 2166136261;
				foreach (char c in Environment.MachineName + "/" + Environment.UserName)
					h = (h ^ c) * 16777619;
				return "standin" + h.ToString("x8");
			}
		}
	}

	/// <summary>A web request: none is sent. It is done at once, with an error unless Host.Online is true (then an empty answer).</summary>
	public sealed class WWW
	{
		string m_Error;
		Texture2D m_Texture;

		public WWW(string url)
		{
			if (!Host.Online)
				m_Error = "Could not resolve host: " + url;
		}

		public string error { get { return m_Error; } }

		public static string EscapeURL(string s)
		{
			return System.Net.WebUtility.UrlEncode(s);
		}

		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
					m_Texture = new Texture2D();
				return m_Texture;
			}
		}
	}
}
