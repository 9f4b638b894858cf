namespace GameConst
{
	public static class PersistentData
	{
		/// <summary>
		/// Byte caps for ghost and player data buffers.
		/// </summary>
		public const int MAX_GHOST_SIZE						= 15000;
		/// <summary>
		/// To avoid allocating additional space we will just simulate a cap on our PlayerData file as it's ~35k at most
		/// </summary>
		public const int MAX_PLAYERDATA_SIZE				= 50000;
	}
}
