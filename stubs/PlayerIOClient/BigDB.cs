// Stand-in for Player.IO's BigDB (the game's server database): tables kept in memory for the whole process; nothing is sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayerIOClient
{
	/// <summary>
	/// The database. Tables live in static memory, so they survive reconnects. Loads answer copies; Save writes the changed
	/// properties back. An index orders by the object property of the same name, except "Matchmaking" (RankedSkill, highest first);
	/// objects without the property are not in the index. Each request is done, and answered, in order through
	/// PlayerIO.Post (on the next frame once PlayerIO.UnityInit was called).
	/// </summary>
	public class BigDB
	{
		private static readonly Dictionary<string, Dictionary<string, DatabaseObject>> s_Tables = new Dictionary<string, Dictionary<string, DatabaseObject>>();
		private static int s_NextKey;

		/// <summary>Empties every table (for tests).</summary>
		public static void ResetAll()
		{
			s_Tables.Clear();
			s_NextKey = 0;
		}

		private static Dictionary<string, DatabaseObject> Table(string table)
		{
			Dictionary<string, DatabaseObject> rows;
			if (!s_Tables.TryGetValue(table, out rows))
			{
				rows = new Dictionary<string, DatabaseObject>();
				s_Tables[table] = rows;
			}
			return rows;
		}

		internal static void Store(DatabaseObject obj)
		{
			Table(obj.m_Table)[obj.Key] = obj.Copy(obj.m_Table, obj.Key);
		}

		internal static DatabaseObject Stored(DatabaseObject obj)
		{
			DatabaseObject row;
			Table(obj.m_Table).TryGetValue(obj.Key, out row);
			return row;
		}

		public void Load(string table, string key, Action<DatabaseObject> successCallback)
		{
			Load(table, key, successCallback, null);
		}

		public void Load(string table, string key, Action<DatabaseObject> successCallback, Action<PlayerIOError> errorCallback)
		{
			PlayerIO.Post(delegate { LoadNow(table, key, successCallback, errorCallback); });
		}

		public void LoadOrCreate(string table, string key, Action<DatabaseObject> successCallback)
		{
			PlayerIO.Post(delegate { LoadOrCreateNow(table, key, successCallback); });
		}

		public void CreateObject(string table, string key, DatabaseObject obj, Action<DatabaseObject> successCallback)
		{
			PlayerIO.Post(delegate { CreateObjectNow(table, key, obj, successCallback); });
		}

		public void LoadRange(string table, string index, object[] path, object start, object stop, int limit, Action<DatabaseObject[]> successCallback)
		{
			PlayerIO.Post(delegate { LoadRangeNow(table, index, path, start, stop, limit, successCallback); });
		}

		public void LoadSingle(string table, string index, object[] path, Action<DatabaseObject> successCallback, Action<PlayerIOError> errorCallback)
		{
			PlayerIO.Post(delegate { LoadSingleNow(table, index, path, successCallback, errorCallback); });
		}

		public void DeleteRange(string table, string index, object[] path, object start, object stop, Action successCallback)
		{
			PlayerIO.Post(delegate { DeleteRangeNow(table, index, path, start, stop, successCallback); });
		}

		/// <summary>Answers the object, or a PlayerIOError to the error callback when the key is missing (null to the success callback when none is given).</summary>
		private static void LoadNow(string table, string key, Action<DatabaseObject> successCallback, Action<PlayerIOError> errorCallback)
		{
			DatabaseObject row;
			if (key != null && Table(table).TryGetValue(key, out row))
			{
				successCallback(row.Copy(table, key));
			}
			else if (errorCallback != null)
			{
				errorCallback(new PlayerIOError("No object with key '" + key + "' in table " + table));
			}
			else
			{
				successCallback(null);
			}
		}

		/// <summary>Answers the object, creating (and storing) an empty one when the key is missing.</summary>
		private static void LoadOrCreateNow(string table, string key, Action<DatabaseObject> successCallback)
		{
			if (!Table(table).ContainsKey(key))
			{
				Store(new DatabaseObject().Copy(table, key));
			}
			LoadNow(table, key, successCallback, null);
		}

		/// <summary>Stores obj under key (a new key when null) and answers the stored object.</summary>
		private static void CreateObjectNow(string table, string key, DatabaseObject obj, Action<DatabaseObject> successCallback)
		{
			if (key == null)
			{
				s_NextKey++;
				key = "obj" + s_NextKey;
			}
			if (Table(table).ContainsKey(key))
			{
				Debug.LogError("BigDB: object '" + key + "' already exists in table " + table);
				return;
			}
			Store((obj ?? new DatabaseObject()).Copy(table, key));
			LoadNow(table, key, successCallback, null);
		}

		/// <summary>The objects of the index range, ordered by the index, at most limit of them.</summary>
		private static void LoadRangeNow(string table, string index, object[] path, object start, object stop, int limit, Action<DatabaseObject[]> successCallback)
		{
			List<DatabaseObject> rows = Select(table, index, path, start, stop);
			if (rows.Count > limit)
			{
				rows.RemoveRange(limit, rows.Count - limit);
			}
			successCallback(rows.ToArray());
		}

		/// <summary>The first object of the index whose value is path[0], or null.</summary>
		private static void LoadSingleNow(string table, string index, object[] path, Action<DatabaseObject> successCallback, Action<PlayerIOError> errorCallback)
		{
			List<DatabaseObject> rows = Select(table, index, path, null, null);
			successCallback(rows.Count > 0 ? rows[0] : null);
		}

		private static void DeleteRangeNow(string table, string index, object[] path, object start, object stop, Action successCallback)
		{
			foreach (DatabaseObject row in Select(table, index, path, start, stop))
			{
				Table(table).Remove(row.Key);
			}
			successCallback();
		}

		/// <summary>
		/// The matchmaking of the game's server: among the "PlayerLevel" rows of other players that hold a base
		/// (Buildings), are not shielded (isShielded with a ShieldEndTime still to come) and not under attack
		/// (isBeingAttacked within the last 3 minutes), the key of the one closest in RankedSkill; null when none.
		/// </summary>
		internal static string FindOpponent(string userId, int rankedSkill)
		{
			string best = null;
			int bestGap = int.MaxValue;
			foreach (KeyValuePair<string, DatabaseObject> pair in Table("PlayerLevel"))
			{
				DatabaseObject row = pair.Value;
				bool shielded = row.GetBool("isShielded") && row.GetDateTime("ShieldEndTime") > DateTime.UtcNow;
				bool attacked = row.GetBool("isBeingAttacked") && row.GetDateTime("AttackTimeStart") > DateTime.UtcNow.AddMinutes(-3);
				if (pair.Key == userId || !(row.GetValue("Buildings") is DatabaseArray) || shielded || attacked)
				{
					continue;
				}
				int gap = Math.Abs(row.GetInt("RankedSkill") - rankedSkill);
				if (gap < bestGap || (gap == bestGap && string.CompareOrdinal(pair.Key, best) < 0))
				{
					best = pair.Key;
					bestGap = gap;
				}
			}
			return best;
		}

		private static List<DatabaseObject> Select(string table, string index, object[] path, object start, object stop)
		{
			string property = index;
			bool descending = false;
			if (index == "Matchmaking")
			{
				property = "RankedSkill";
				descending = true;
			}
			List<DatabaseObject> rows = new List<DatabaseObject>();
			foreach (KeyValuePair<string, DatabaseObject> pair in Table(table))
			{
				object value = pair.Value.GetValue(property);
				if (value == null)
				{
					continue;
				}
				if (path != null && path.Length > 0 && Compare(value, path[0]) != 0)
				{
					continue;
				}
				if ((start != null && Compare(value, start) < 0) || (stop != null && Compare(value, stop) > 0))
				{
					continue;
				}
				rows.Add(pair.Value.Copy(table, pair.Key));
			}
			rows.Sort(delegate(DatabaseObject a, DatabaseObject b)
			{
				int c = Compare(a.GetValue(property), b.GetValue(property));
				if (c == 0)
				{
					c = string.CompareOrdinal(a.Key, b.Key);
				}
				return descending ? -c : c;
			});
			return rows;
		}

		private static int Compare(object a, object b)
		{
			if (a == null || b == null)
			{
				return a == b ? 0 : (a == null ? -1 : 1);
			}
			if (IsNumber(a) && IsNumber(b))
			{
				return Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			}
			if (a.GetType() == b.GetType() && a is IComparable)
			{
				return a is string ? string.CompareOrdinal((string)a, (string)b) : ((IComparable)a).CompareTo(b);
			}
			return string.CompareOrdinal(Convert.ToString(a), Convert.ToString(b));
		}

		private static bool IsNumber(object o)
		{
			return o is int || o is float || o is double || o is long || o is uint || o is short;
		}
	}
}
