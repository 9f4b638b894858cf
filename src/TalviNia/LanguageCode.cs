/// <summary>
/// DO NOT REORDER, ADD AT THE END - These enum items line up with The second
/// column of locData
/// </summary>
namespace TalviNia
{
	/// <summary>
	/// Values are tied by position to a column in the localisation data, so only append new codes.
	/// </summary>
	public enum LanguageCode
	{
		None,
		EN,
		EN_CSV,
		FR,
		IT,
		DE,
		SP,
		RU,
		JA,
		KO,
		ZH, //Chinese
		HI, //Hindi
		PT, //Portuguese
		ID, //Indonesian
		PO, //Polish
		TU, //Turkish
	}
}
