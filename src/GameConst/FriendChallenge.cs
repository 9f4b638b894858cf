namespace GameConst
{
	// named class to avoid any conflicts.
	public static class FriendChallenge 
	{
		/// <summary>
		/// Caps on invites per challenge and on float values in a friend challenge.
		/// </summary>
		public const int      MAX_INVITES                         = 3;
		public const float    MAX_FLOAT_VALUE                     = 999.999f;
	}
}
