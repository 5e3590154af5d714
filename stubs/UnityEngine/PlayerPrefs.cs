// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not rebuilt here): ints and strings kept in memory, Save writes them to PlayerPrefs.txt under Application.persistentDataPath, read back on first use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Values live in a dictionary that is loaded on first use from a tab-separated file of kind,
	/// escaped key and value. Nothing reaches the file until Save is called, unlike Unity, which
	/// also writes preferences when the application quits.
	/// </summary>
	public sealed class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;

		internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values == null)
				{
					s_Values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
					{
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] p = line.Split('\t');
							if (p.Length != 3)
								continue;
							string key = Uri.UnescapeDataString(p[1]);
							if (p[0] == "i")
								s_Values[key] = int.Parse(p[2]);
							else
								s_Values[key] = Uri.UnescapeDataString(p[2]);
						}
					}
				}
				return s_Values;
			}
		}

		/// <summary>Empties memory and deletes the file (Host.Reset).</summary>
		internal static void Clear()
		{
			s_Values = new Dictionary<string, object>();
			if (File.Exists(FilePath))
				File.Delete(FilePath);
		}

		/// <summary>Forgets the memory copy so the next use reads the file again (Host.PersistentDataPath).</summary>
		internal static void Unload()
		{
			s_Values = null;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string kind = kv.Value is int ? "i" : "s";
				string value = kv.Value is int ? kv.Value.ToString() : Uri.EscapeDataString((string)kv.Value);
				sb.Append(kind).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(value).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}
	}
}
