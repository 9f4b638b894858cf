/*
 * String identifiers for the three currency kinds: tickets, premium currency and plain currency.
 */
namespace GameConst
{
	public static class CurrencyTypes
	{
		public const string TICKET                              = "Ticket";
		public const string PREMIUM_CURRENCY                    = "PremiumCurrency";
		public const string CURRENCY                            = "Currency";
	}
}
