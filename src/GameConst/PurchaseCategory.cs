/*
 * Purchase category names; boost categories use the plain boost names, while the gold, creds,
 * tickets and special categories end in Purchase, as in GoldPurchase.
 */
namespace GameConst
{
	/// <summary>
	/// Constants for the Purchase Categories. 
	/// </summary>
	internal static class PurchaseCategory
	{
		public const string WAX 								= "Wax";
		public const string REWIND 								= "Rewind";
		public const string FLOW								= "Flow";
		public const string RESTART								= "Restart";
		public const string GOLD 								= "GoldPurchase";
		public const string CREDS								= "CredsPurchase";
		public const string TICKETS								= "TicketsPurchase";
		public const string SPECIAL	        					= "SpecialPurchase";
	}
}
