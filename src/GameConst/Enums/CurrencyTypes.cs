namespace GameConst.Enums
{
	/// <summary>
	/// The currency an item is priced in, for its price icon.
	/// </summary>
	public enum CurrencyTypes
	{
		None,
		Currency,
		PremiumCurrency
	}
}
