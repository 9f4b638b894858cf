/*
 * Scene name strings for the game's screens and its gameplay level; the values mix snake_case with
 * LandingScreen, and the gameplay scene is named prototype_level.
 */
namespace GameConst
{
	public static class SceneNames
	{
		public const string FRIEND_CHALLENGES_SCREEN			= "friend_challenges";
		public const string CREATE_CHALLENGE_SCREEN             = "create_challenge_screen";
		public const string LAST_CHANCE_SCREEN                  = "last_chance_screen";
		public const string CAMPAIGN_SCREEN						= "campaign_screen";
		public const string LEVEL_RESULTS_SCREEN				= "level_results_screen";
		public const string PRE_RACE_SCREEN  					= "pre_race_screen";
		public const string INVENTORY_SCREEN					= "inventory_screen";
		public const string GAMEPLAY_SCREEN						= "prototype_level";
		public const string STORE_SCENE                         = "store_screen";
		public const string LANDING_SCREEN  					= "LandingScreen";
		public const string AD 			  					    = "ad";
		/// <summary>
		/// Global races have their own pre-race and results scenes, separate from PRE_RACE_SCREEN
		/// and LEVEL_RESULTS_SCREEN.
		/// </summary>
		public const string GLOBAL_PRE_RACE_SCREEN				= "global_pre_race_screen";
		public const string GLOBAL_RACE_RESULTS_SCREEN			= "global_race_results_screen";
	}
}
