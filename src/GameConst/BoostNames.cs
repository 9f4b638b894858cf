namespace GameConst
{
	/// <summary>
	/// Constants for the Boost (Powerup) names.
	/// </summary>
	internal static class BoostNames
	{
		/// <summary>
		/// Display-style boost names; FREERIDE_PRIME has a key but no name here.
		/// </summary>
		public const string FLOW								= "Flow";
		public const string REWIND								= "Rewind";
		public const string RESTART								= "Restart";
		public const string WAX									= "Wax";
		public const string ULLR								= "Ullr";
	}
}
