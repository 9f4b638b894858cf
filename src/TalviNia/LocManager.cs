using System.Collections.Generic;
using UnityEngine;

namespace TalviNia
{
	/// <summary>
	/// The localised text of every id, from Resources/locData: one line an id, tab-separated, the
	/// id first and then one column per LanguageCode from EN on. An empty or missing column shows
	/// the English text. "\n" in a text is a line break.
	/// </summary>
	public class LocManager
	{
		public delegate void OnUpdateDelegate();

		private const string LOC_DATA = "locData";

		private static LocManager m_instance = null;

		private Dictionary<string, string[]> m_texts = new Dictionary<string, string[]>();
		private LanguageCode m_language = LanguageCode.EN;
		private List<OnUpdateDelegate> m_updateDelegates = new List<OnUpdateDelegate>();

		public static bool Exists
		{
			get
			{
				return m_instance != null;
			}
		}

		public static LocManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					Debug.LogError("<!> No LocManager was created! Please call LocManager.Create()");
				}
				return m_instance;
			}
		}

		public static void Create()
		{
			if (m_instance == null)
			{
				m_instance = new LocManager();
			}
		}

		public void Initialize()
		{
			m_texts.Clear();
			TextAsset table = Resources.Load(LOC_DATA) as TextAsset;
			if (table == null)
			{
				Debug.LogError("<!> Localisation table " + LOC_DATA + " not found");
				return;
			}
			foreach (string line in table.text.Split('\n'))
			{
				string[] columns = line.TrimEnd('\r').Split('\t');
				if (columns[0].Length == 0)
				{
					continue;
				}
				for (int i = 1; i < columns.Length; i++)
				{
					columns[i] = columns[i].Replace("\\n", "\n");
				}
				m_texts[columns[0]] = columns;
			}
		}

		/// <summary>
		/// Every registered label is localised again in the new language.
		/// </summary>
		public void SelectLanguage(LanguageCode language)
		{
			m_language = language;
			foreach (OnUpdateDelegate updateDelegate in m_updateDelegates.ToArray())
			{
				updateDelegate();
			}
		}

		public bool IsRegistered(string id)
		{
			return id != null && m_texts.ContainsKey(id);
		}

		public void RegisterEnglish(LocString locString)
		{
			if (!IsRegistered(locString.id))
			{
				m_texts.Add(locString.id, new string[] { locString.id, locString.text });
			}
		}

		/// <summary>
		/// Returns an empty string for an unknown id.
		/// </summary>
		public string GetLocString(string id)
		{
			string[] columns;
			if (id == null || !m_texts.TryGetValue(id, out columns))
			{
				return string.Empty;
			}
			int column = (int)m_language;
			if (column < columns.Length && columns[column].Length > 0)
			{
				return columns[column];
			}
			return columns.Length > (int)LanguageCode.EN ? columns[(int)LanguageCode.EN] : string.Empty;
		}

		public string GetSubstitutedLocString(string id, string[] keys, string[] values)
		{
			string text = GetLocString(id);
			for (int i = 0; i < keys.Length && i < values.Length; i++)
			{
				text = text.Replace(keys[i], values[i]);
			}
			return text;
		}

		public void RegisterOnUpdateDelegate(OnUpdateDelegate updateDelegate)
		{
			m_updateDelegates.Add(updateDelegate);
		}

		public void DeregisterOnUpdateDelegate(OnUpdateDelegate updateDelegate)
		{
			m_updateDelegates.Remove(updateDelegate);
		}
	}
}
