/*
 * Product keys for instant purchases; several values equal PurchaseableItems entries, such as
 * gold_m, cred_m, tickets_refill, ullr_3_summons and both season offers.
 */
namespace GameConst
{
	/// <summary>
	/// Constants for the InstantBuyItems keys. 
	/// </summary>
	internal static class InstantBuyItems
	{
		public const string GOLD         						= "gold_m";
		
		public const string TICKETS         					= "tickets_refill";
		public const string SEASON_OPENER   					= "season_opener";
		public const string SEASON_OPEN_SALE					= "season_open_sale";
		
		public const string CREDS         						= "cred_m";
		
		public const string ULLR        						= "ullr_3_summons";
	}
}
