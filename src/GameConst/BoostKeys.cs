namespace GameConst
{
	/// <summary>
	/// Constants for the Boost (Powerup) keys.
	/// </summary>
	internal static class BoostKeys
	{
		/// <summary>
		/// Short boost keys; they differ from BoostNames, so never pass one in place of the other.
		/// </summary>
		public const string WAX									= "w";
		public const string ULLR								= "u";
		public const string REWIND								= "rw";
		public const string RESTART								= "rs";
		public const string FLOW								= "f";
		public const string FREERIDE_PRIME						= "fp";
	}
}
