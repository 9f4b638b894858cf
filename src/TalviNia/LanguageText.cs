/// <summary>
/// DO NOT REORDER, ADD AT THE END - These enum items line up with The toggle Buttons on languagescreen
/// </summary>
namespace TalviNia
{
	/// <summary>
	/// Values are tied by position to the language screen toggles and must line up with
	/// LanguageCode.
	/// </summary>
	public enum LanguageText
	{
		None,
		English,
		English_csv,
		Français,
		Italiano,
		Deutsch,
		Español,
		Pусский,
		日本人,
		한국의,
		中国的,
		Hindi,
		Português,
		Bahasa_indonesia,
		Polski,
		Türkçe, 
		Automatic,
	}
}
