/*
 * File names for locally saved data, one for each store: player data, campaign progress, level
 * result stats, master local data, achievements, tutorials, unlockables and transactions.
 */
namespace GameConst
{
	public static class FileNames
	{
		public const string PLAYER_DATA = "PersistentPlayerData.dat";
		public const string CAMPAIGN_DATA = "CampaignProgress.dat";
		public const string LEVEL_RESULTS_STATS = "_levelResultsStats.dat";
		public const string MASTER_LOCAL_DATA = "MasterLocalData.dat";
		public const string ACHIEVEMENT_DATA_FILENAME = "AchievementData.dat";
		public const string TUTORIAL_DATA_FILENAME = "TutorialData.dat";
		public const string UNLOCKABLES_DATA_FILENAME = "Unlockables.dat";
		public const string TRANSACTION_DATA_FILENAME = "Transactions.dat";
	}
}
