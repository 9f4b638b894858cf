/*
 * Save keys for the player's character id, level, experience and equipment; each value is spelled
 * exactly like its constant name.
 */
namespace GameConst
{
	public static class SaveKey
	{
		public const string PLAYER_CHARACTER_ID                 = "PLAYER_CHARACTER_ID";
		public const string PLAYER_LEVEL                        = "PLAYER_LEVEL";
		public const string PLAYER_EXP                          = "PLAYER_EXP";
		public const string PLAYER_EQUIPMENT                    = "PLAYER_EQUIPMENT";
	}
}
