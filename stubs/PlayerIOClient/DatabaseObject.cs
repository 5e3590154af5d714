// Stand-in for Player.IO's DatabaseObject and DatabaseArray (BigDB values); kept in memory by the BigDB stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PlayerIOClient
{
	/// <summary>
	/// A set of named values. An object loaded from a table saves back to it with Save, which writes only the properties
	/// set since it was loaded or last saved. The typed getters answer the type's default value when the property is missing.
	/// </summary>
	public class DatabaseObject
	{
		internal string m_Table;
		private string m_Key;
		private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();
		private readonly HashSet<string> m_Changed = new HashSet<string>();

		public string Key
		{
			get { return m_Key; }
		}

		public object this[string property]
		{
			get { return GetValue(property); }
			set { Put(property, value); }
		}

		public bool Contains(string property)
		{
			return m_Values.ContainsKey(property);
		}

		public object GetValue(string property)
		{
			object value;
			m_Values.TryGetValue(property, out value);
			return value;
		}

		public bool GetBool(string property)
		{
			object v = GetValue(property);
			return v == null ? false : Convert.ToBoolean(v, CultureInfo.InvariantCulture);
		}

		public DateTime GetDateTime(string property)
		{
			object v = GetValue(property);
			return v == null ? default(DateTime) : Convert.ToDateTime(v, CultureInfo.InvariantCulture);
		}

		public float GetFloat(string property)
		{
			object v = GetValue(property);
			return v == null ? 0f : Convert.ToSingle(v, CultureInfo.InvariantCulture);
		}

		public int GetInt(string property)
		{
			object v = GetValue(property);
			return v == null ? 0 : Convert.ToInt32(v, CultureInfo.InvariantCulture);
		}

		public string GetString(string property)
		{
			object v = GetValue(property);
			return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		public void Set(string property, DatabaseArray value)
		{
			Put(property, value);
		}

		public void Set(string property, DatabaseObject value)
		{
			Put(property, value);
		}

		public void Set(string property, DateTime value)
		{
			Put(property, value);
		}

		public void Set(string property, bool value)
		{
			Put(property, value);
		}

		public void Set(string property, float value)
		{
			Put(property, value);
		}

		public void Set(string property, int value)
		{
			Put(property, value);
		}

		public void Set(string property, string value)
		{
			Put(property, value);
		}

		private void Put(string property, object value)
		{
			m_Values[property] = value;
			m_Changed.Add(property);
		}

		/// <summary>Writes the properties set since the load over the stored object; an object not loaded from a table has nowhere to go.</summary>
		public void Save()
		{
			if (m_Table != null)
			{
				DatabaseObject stored = BigDB.Stored(this) ?? this;
				foreach (string property in m_Changed)
				{
					stored.m_Values[property] = CopyValue(m_Values[property]);
				}
				m_Changed.Clear();
				BigDB.Store(stored);
			}
		}

		/// <summary>A deep copy, placed in table under key.</summary>
		internal DatabaseObject Copy(string table, string key)
		{
			DatabaseObject copy = new DatabaseObject();
			copy.m_Table = table;
			copy.m_Key = key;
			foreach (KeyValuePair<string, object> pair in m_Values)
			{
				copy.m_Values[pair.Key] = CopyValue(pair.Value);
			}
			return copy;
		}

		internal static object CopyValue(object value)
		{
			if (value is DatabaseObject)
			{
				return ((DatabaseObject)value).Copy(null, null);
			}
			if (value is DatabaseArray)
			{
				return ((DatabaseArray)value).Copy();
			}
			return value;
		}
	}

	/// <summary>An ordered list of BigDB values.</summary>
	public class DatabaseArray
	{
		private readonly List<object> m_Values = new List<object>();

		public int Count
		{
			get { return m_Values.Count; }
		}

		public void Add(DatabaseObject value)
		{
			m_Values.Add(value);
		}

		public void Add(string value)
		{
			m_Values.Add(value);
		}

		public DatabaseObject GetObject(int index)
		{
			return m_Values[index] as DatabaseObject;
		}

		internal DatabaseArray Copy()
		{
			DatabaseArray copy = new DatabaseArray();
			foreach (object value in m_Values)
			{
				copy.m_Values.Add(DatabaseObject.CopyValue(value));
			}
			return copy;
		}
	}
}
