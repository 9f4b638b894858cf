namespace GameConst
{
	/// <summary>
	/// Constants for the Global Challenge Items keys.  Each one of these will be part of a Leaderboard event
	/// for the Global Challenge event..
	/// </summary>
	internal static class GlobalChallengeItems
	{
		/// <summary>
		/// Item keys reported to leaderboard events for the global challenge; changing one splits
		/// the leaderboard data.
		/// </summary>
		public const string GOLD         						= "gold";
		public const string WAX         						= "wax";
		public const string TICKETS         					= "tickets";
		public const string CREDS         						= "creds";
		public const string ULLR        						= "ullr";
		public const string REWIND        						= "rewind";
		public const string FLOW                                = "flow";
		public const string RESTART                             = "restart";
	}
}
