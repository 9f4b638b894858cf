/*
 * Holds two reference UIFonts and two UIFonts per language group. Clear resets the character info
 * cached on the dynamic font behind each assigned one.
 */
using UnityEngine;

public class LanguageFontInfo : MonoBehaviour 
{
	public UIFont referenceLatoBlack140;
	public UIFont referenceLatoBold64;

	public	UIFont	    efigs140;
	public	UIFont	    efigs64;

	public	UIFont	    russian140;
	public	UIFont	    russian64;

	public	UIFont	    japanese140;
	public	UIFont	    japanese64;

	public	UIFont	    korean140;
	public	UIFont	    korean64;

	public	UIFont	    chinese140;
	public	UIFont	    chinese64;

	public void Clear()
	{
		// The reference fonts are checked only for being assigned, so an assigned reference font
		// must have a dynamic font.
		if (referenceLatoBlack140 != null)
		{
			referenceLatoBlack140.dynamicFont.characterInfo = null;
		}
		if (referenceLatoBold64 != null)
		{
			referenceLatoBold64.dynamicFont.characterInfo = null;
		}

		// Language fonts are skipped when unassigned or when they have no dynamic font, so any of
		// them may be left empty.
		if (efigs140 != null && efigs140.dynamicFont != null)
		{
			efigs140.dynamicFont.characterInfo = null;
		}
		if (efigs64 != null && efigs64.dynamicFont != null)
		{
			efigs64.dynamicFont.characterInfo = null;
		}

		if (russian140 != null && russian140.dynamicFont != null)
		{
			russian140.dynamicFont.characterInfo = null;
		}
		if (russian64 != null && russian64.dynamicFont != null)
		{
			russian64.dynamicFont.characterInfo = null;
		}

		if (japanese140 != null && japanese140.dynamicFont != null)
		{
			japanese140.dynamicFont.characterInfo = null;
		}
		if (japanese64 != null && japanese64.dynamicFont != null)
		{
			japanese64.dynamicFont.characterInfo = null;
		}

		if (korean140 != null && korean140.dynamicFont != null)
		{
			korean140.dynamicFont.characterInfo = null;
		}
		if (korean64 != null && korean64.dynamicFont != null)
		{
			korean64.dynamicFont.characterInfo = null;
		}

		if (chinese140 != null && chinese140.dynamicFont != null)
		{
			chinese140.dynamicFont.characterInfo = null;
		}
		if (chinese64 != null && chinese64.dynamicFont != null)
		{
			chinese64.dynamicFont.characterInfo = null;
		}
	}
}
