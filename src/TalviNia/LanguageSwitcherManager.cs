using System.Collections.Generic;
using UnityEngine;

namespace TalviNia
{
	/// <summary>
	/// The languages the player can choose, in the order of the options dialog; the saved
	/// "Language" preference is an index into them. Automatic follows the device's language.
	/// </summary>
	public class LanguageSwitcherManager
	{
		private static LanguageSwitcherManager m_instance = null;

		private static Dictionary<string, LanguageText> s_systemLanguages = new Dictionary<string, LanguageText>()
		{
			{ "English", LanguageText.English },
			{ "French", LanguageText.Français },
			{ "Italian", LanguageText.Italiano },
			{ "German", LanguageText.Deutsch },
			{ "Spanish", LanguageText.Español },
			{ "Russian", LanguageText.Pусский },
			{ "Japanese", LanguageText.日本人 },
			{ "Korean", LanguageText.한국의 },
			{ "Chinese", LanguageText.中国的 },
			{ "Portuguese", LanguageText.Português },
			{ "Polish", LanguageText.Polski },
			{ "Turkish", LanguageText.Türkçe },
		};

		public List<LanguageText> EnabledLanguages = new List<LanguageText>()
		{
			LanguageText.Automatic,
			LanguageText.English,
			LanguageText.Français,
			LanguageText.Italiano,
			LanguageText.Deutsch,
			LanguageText.Español,
			LanguageText.Pусский,
			LanguageText.日本人,
			LanguageText.한국의,
			LanguageText.中国的,
			LanguageText.Português,
			LanguageText.Polski,
			LanguageText.Türkçe,
		};

		public static LanguageSwitcherManager Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new LanguageSwitcherManager();
				}
				return m_instance;
			}
		}

		/// <summary>
		/// A language's LanguageCode has the same position as its LanguageText.
		/// </summary>
		public void OnSelectLanguage(LanguageText language)
		{
			if (language == LanguageText.Automatic)
			{
				OnSelectLanguage(Application.systemLanguage);
				return;
			}
			LocManager.Instance.SelectLanguage((LanguageCode)(int)language);
		}

		/// <summary>
		/// Applies the enabled language matching the device's, else English, and returns it.
		/// </summary>
		public LanguageText OnSelectLanguage(SystemLanguage systemLanguage)
		{
			LanguageText language;
			if (!s_systemLanguages.TryGetValue(systemLanguage.ToString(), out language) || !EnabledLanguages.Contains(language))
			{
				language = LanguageText.English;
			}
			OnSelectLanguage(language);
			return language;
		}
	}
}
