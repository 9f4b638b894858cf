/*
 * Store product ids, grouped by kind: Ullr summons and season offers, freeride prime, a ticket
 * refill with two ticket cap upgrades, and five gold and five cred packs.
 */
namespace GameConst
{
	/// <summary>
	/// Constants for the Store items.  The values are all for IAPs.
	/// The keys should map to sku & display strings.
	/// </summary>
	internal static class PurchaseableItems
	{
		public const string ULLR_SUMMONS						= "ullr_3_summons";
		public const string SEASON_OPENER						= "season_opener";
		public const string SEASON_OPEN_SALE					= "season_open_sale";
		
		public const string FREERIDE_PRIME 						= "freeride_prime";

		public const string TICKET_REFILL 						= "tickets_refill";
		/// <summary>
		/// The value carries the new maximum, 20 or 40, while the constant name only says 1 or 2.
		/// </summary>
		public const string TICKET_MAX_UPGRADE_1 				= "tickets_max20";
		public const string TICKET_MAX_UPGRADE_2 				= "tickets_max40";
	
		/// <summary>
		/// Gold and cred pack ids use the same size suffixes, s, m, l, xl and xxl, in the order
		/// listed.
		/// </summary>
		public const string MAD_MONEY							= "gold_s";
		public const string CASE_SALE							= "gold_m";
		public const string TREASURE_CHEST						= "gold_l";
		public const string BANK_HEIST							= "gold_xl";
		public const string KING_ME								= "gold_xxl";
	
		public const string SPARE_CHANGE						= "cred_s";
		public const string PLAY_MONEY							= "cred_m";
		public const string FAT_STACK							= "cred_l";
		public const string TRUCK_LOAD							= "cred_xl";
		public const string FILL_THE_VAULT						= "cred_xxl";
	}
}
