/*
 * Chooses and applies the UI language. Start reads the saved index from the Language preference,
 * or else finds English's position in EnabledLanguages, and passes it to SetLanguage. SetLanguage
 * stores the index, tells LanguageSwitcherManager and the optional settings controller, and then
 * swaps the font replacements for that language's script. The left and right toggles step through
 * EnabledLanguages and wrap at both ends. The saved value is a position in that list, not a
 * language, so it depends on the list's order.
 */
using UnityEngine;
using TalviNia;

public class LanguageSettingsModule : ModuleContext {

	public SettingsController settingsController;
	
	public LanguageFontInfo languageFontInfo;
	
	/// <summary>
	/// Index into LanguageSwitcherManager.Instance.EnabledLanguages, not a LanguageText value.
	/// </summary>
	private int currentLanguageID;
	
	

	public LanguageSettingsModule()
	{
		
	}
	
	public void Start()
	{
		
		// Stays 0, the first enabled language, when there is no saved preference and English is
		// not in the list.
		int savedLanguageID = 0;
		
		if(PlayerPrefs.HasKey("Language"))
		{
			savedLanguageID = PlayerPrefs.GetInt("Language");
		}
		else
		{
			// Default to English
			for(int i=0; i< LanguageSwitcherManager.Instance.EnabledLanguages.Count; i++)
			{
				if(LanguageSwitcherManager.Instance.EnabledLanguages[i]==LanguageText.English)
				{
					savedLanguageID = i;
					break;
				}
			}
		}
		
		SetLanguage(savedLanguageID);
	}
	
	/// <summary>
	/// Points each reference font at a new font only when the new font tests true, so a missing
	/// font leaves the previous replacement in place.
	/// </summary>
	public static void SetReferenceFonts(UIFont referenceFont140, UIFont referenceFont64, UIFont newFont140, UIFont newFont64)
	{
		if (newFont140) referenceFont140.replacement = newFont140;
		if (newFont64) referenceFont64.replacement = newFont64;
	}
	
	/// <summary>
	/// Reads currentLanguageID, which SetLanguage sets just before calling this, and does nothing
	/// while languageFontInfo is unassigned. Pусский, 日本人, 한국의 and 中国的 get their own font pairs,
	/// the eight other listed languages share the efigs pair, and any other value logs an error and
	/// leaves the fonts unchanged.
	/// </summary>
	void SetLanguageFont(int languageID)
	{
		if (languageFontInfo)
		{
			LanguageText text = LanguageSwitcherManager.Instance.EnabledLanguages[currentLanguageID];
			switch(text)
			{
				case LanguageText.English:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
					break;
				case LanguageText.Français:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
					break;
				case LanguageText.Italiano:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
				break;
				case LanguageText.Deutsch:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
				break;
				case LanguageText.Español:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
				break;
				case LanguageText.Pусский:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.russian140,
														languageFontInfo.russian64);
				break;
				
				case LanguageText.Português:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
				break;
				
				case LanguageText.Polski:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
				break;
				
				case LanguageText.Türkçe:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.efigs140,
														languageFontInfo.efigs64);
				break;
				
				case LanguageText.日本人:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.japanese140,
														languageFontInfo.japanese64);
				break;
				
				case LanguageText.한국의:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.korean140,
														languageFontInfo.korean64);
				break;
				
				case LanguageText.中国的:
					SetReferenceFonts(languageFontInfo.referenceLatoBlack140,
														languageFontInfo.referenceLatoBold64,
														languageFontInfo.chinese140,
														languageFontInfo.chinese64);
				break;
				
				default:
					Debug.LogError("Unsupported language "+text);
					break;
			}
		}
	}
	
	/// <summary>
	/// Saves the index with PlayerPrefs.SetInt and notifies listeners before the fonts are swapped.
	/// </summary>
	private void SetLanguage(int languageID)
	{
		currentLanguageID = languageID;

		LanguageText languageText = LanguageSwitcherManager.Instance.EnabledLanguages[currentLanguageID];
		PlayerPrefs.SetInt("Language", currentLanguageID);
		LanguageSwitcherManager.Instance.OnSelectLanguage(languageText);
		
		if(settingsController != null)
		{
			settingsController.OnSetLanguage();
		}
		
		SetLanguageFont(languageID);
	}
	
	
	public void LeftButtonToggle()
	{
		// Wraps from the first entry to the last. For example, with 5 languages, index 0 becomes
		// -1 and is reset to 4.
		currentLanguageID -= 1;
		if(currentLanguageID < 0)
		{
			currentLanguageID = LanguageSwitcherManager.Instance.EnabledLanguages.Count-1;
		}
		SetLanguage(currentLanguageID);
	}
	
	public void RightButtonToggle()
	{
		// Wraps from the last entry to the first. For example, with 5 languages, index 4 becomes
		// 5, which is not below 5, so it is reset to 0.
		currentLanguageID += 1;
		if(currentLanguageID >= LanguageSwitcherManager.Instance.EnabledLanguages.Count)
		{
			currentLanguageID = 0;
		}
		SetLanguage(currentLanguageID);
	}
	
	
	
	
}
