using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// Holds the records read from the rules XML, indexed by type (and every base type), by name and
	/// by id, nested records included. The root record types are the classes carrying [XmlRoot].
	/// </summary>
	public class RulesManager
	{
		public static string RULES_DATA_DIRECTORY = "Data/";

		/// <summary>
		/// Set true to log every Trace line.
		/// </summary>
		public static bool traceEnabled = false;

		public static RulesManager instance = new RulesManager();

		public IGameCallbacks callbacks;

		public Dictionary<string, IConditionCallback> conditionCallbacks = new Dictionary<string, IConditionCallback>(StringComparer.Ordinal);

		private static ClassList<XmlRootAttribute> s_rootTypes = new ClassList<XmlRootAttribute>();

		private Dictionary<Type, List<object>> m_recordsByType = new Dictionary<Type, List<object>>();
		private Dictionary<Type, Dictionary<string, object>> m_recordsByName = new Dictionary<Type, Dictionary<string, object>>();
		private Dictionary<Type, Dictionary<int, object>> m_recordsByID = new Dictionary<Type, Dictionary<int, object>>();

		public static RulesManager Instance()
		{
			return instance;
		}

		public static void Trace(string s)
		{
			if (traceEnabled)
			{
				instance.callbacks.Log(s);
			}
		}

		public static RulesMixin GetRulesMixin(object target)
		{
			return instance.callbacks.GetRulesMixin(target);
		}

		public Type[] GetRootTypes()
		{
			return new List<Type>(s_rootTypes.GetTypeList()).ToArray();
		}

		/// <summary>
		/// Reads the file and its includes at once and adds their records.
		/// </summary>
		public void ReadXMLFile(string filename)
		{
			XMLReader reader = new XMLReader();
			reader.ReadXMLSynchronous(filename, GetRootTypes());
			AddRecords(reader.GetResults());
		}

		/// <summary>
		/// The same read spread over frames: each step of the returned coroutine reads one file, and
		/// reader.GetPercentComplete() tells how far it is. The records are added at the end.
		/// </summary>
		public IEnumerator ReadXMLFileCoroutine(string filename, XMLReader reader)
		{
			IEnumerator read = reader.ReadXMLCoroutine(filename, GetRootTypes());
			while (read.MoveNext())
			{
				yield return read.Current;
			}
			AddRecords(reader.GetResults());
		}

		public void AddRecords(List<object> records)
		{
			foreach (object record in records)
			{
				AddRecord(record);
			}
		}

		/// <summary>
		/// Indexes the record, then the records held in its fields and lists.
		/// </summary>
		private void AddRecord(object record)
		{
			GameData gd = record as GameData;
			if (gd == null)
			{
				return;
			}

			NamedResource nr = record as NamedResource;
			for (Type t = record.GetType(); t != typeof(object); t = t.BaseType)
			{
				GetOrAdd(m_recordsByType, t).Add(record);
				if (nr != null && !string.IsNullOrEmpty(nr.name))
				{
					GetOrAdd(m_recordsByName, t)[nr.name] = record;
				}
				if (nr != null && nr.id != 0)
				{
					GetOrAdd(m_recordsByID, t)[nr.id] = record;
				}
			}

			foreach (ReflectionCache.MemberEntry me in ReflectionCache.Instance.GetTypeEntry(record.GetType()).members)
			{
				object value = me.GetValue(record);
				if (value is GameData)
				{
					AddRecord(value);
				}
				else if (value is IList)
				{
					foreach (object item in (IList)value)
					{
						AddRecord(item);
					}
				}
			}
		}

		private static V GetOrAdd<V>(Dictionary<Type, V> table, Type t) where V : new()
		{
			V v;
			if (!table.TryGetValue(t, out v))
			{
				v = new V();
				table[t] = v;
			}
			return v;
		}

		public T GetByName<T>(string name) where T : class
		{
			return GetByName<T>(name, true);
		}

		/// <summary>
		/// Null when there is no such record; required makes that an error.
		/// </summary>
		public T GetByName<T>(string name, bool required) where T : class
		{
			Dictionary<string, object> byName;
			object record = null;
			if (name != null && m_recordsByName.TryGetValue(typeof(T), out byName))
			{
				byName.TryGetValue(name, out record);
			}
			if (record == null && required)
			{
				callbacks.Error("RulesManager: no " + typeof(T).Name + " named " + name);
			}
			return record as T;
		}

		public T GetByID<T>(int id) where T : class
		{
			Dictionary<int, object> byID;
			object record = null;
			if (m_recordsByID.TryGetValue(typeof(T), out byID))
			{
				byID.TryGetValue(id, out record);
			}
			if (record == null)
			{
				callbacks.Error("RulesManager: no " + typeof(T).Name + " with id " + id);
			}
			return record as T;
		}

		public List<T> GetAllOfType<T>()
		{
			List<T> all = new List<T>();
			List<object> records;
			if (m_recordsByType.TryGetValue(typeof(T), out records))
			{
				foreach (object record in records)
				{
					all.Add((T)record);
				}
			}
			return all;
		}
	}
}
