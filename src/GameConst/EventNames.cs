/*
 * String names for gameplay, tutorial, UI, audio, social and purchase events; each constant is
 * only a label, so code that raises an event and code that listens for it must use the same value.
 * Values are compared as exact text, and the set mixes snake_case with a few camelCase values, so
 * an event keeps its meaning only while its exact string is kept.
 */
namespace GameConst
{
	public static class EventNames
	{
		public const string CHARACTER_ACTION 					= "character_action";
		public const string CHARACTER_ACTION_END 				= "character_action_end";
		public const string TAP_START 							= "tap_start";
		/// <summary>
		/// camelCase value, unlike most entries; rewriting it in snake_case changes the event name
		/// that listeners match on.
		/// </summary>
		public const string JUMP_LAUNCH 						= "jumpLaunch";
		public const string MISSED_JUMP 						= "missed_jump";
		public const string MISSED_TURN                         = "missed_turn";
		/// <summary>
		/// The value ends in landing while the constant name ends in LAND, so the two are not
		/// spelled alike.
		/// </summary>
		public const string MISSED_PRO_JUMP_LAND				= "missed_pro_jump_landing";
		/// <summary>
		/// This and START_TURN use camelCase values, exitTurn and startTurn.
		/// </summary>
		public const string EXIT_TURN 							= "exitTurn";
		public const string START_TURN 							= "startTurn";
		public const string PERFORM_LUNGE						= "perform_lunge";
		public const string MISSED_LUNGE	                    = "missed_lunge";
		public const string PERFORM_START_BOOST					= "perform_start_boost";
		public const string MISSED_START_BOOST	                = "missed_start_boost";
		public const string PAUSE_PROGRESS	                    = "pause_progress";
		public const string SLOW_DOWN_ACTIVATED                 = "slowdown_activated";
		public const string REWIND_ACTIVATED                    = "rewind_activated";
		public const string TUCK                                = "tuck";
		public const string RESTORE_PROGRESS	                = "restore_progress";
		public const string STOPPED                             = "stopped";
		public const string LEVEL_START							= "level_start";
		public const string TAP_ACTION							= "tap_action";
		public const string TAP_ACTION_LEFT						= "tap_action_left";
		public const string TAP_ACTION_RIGHT					= "tap_action_right";
		public const string RELEASE_ACTION						= "release_action";
		public const string LANDING								= "landing";
		public const string PLAY_SCREEN_MUSIC					= "play_screen_music";
		public const string ON_WIN								= "on_win";
		public const string ON_LOSE								= "on_lose";
		public const string STOP_SCREEN_MUSIC					= "stop_screen_music";
		public const string TIMER_COMPLETE						= "timer_complete";
		public const string HUD_ACTIVE							= "hud_active";
		/// <summary>
		/// Turn-side events, also camelCase; left and right are separate names rather than one
		/// event with a side argument.
		/// </summary>
		public const string IN_LEFT_TURN						= "inLeftTurn";
		public const string IN_RIGHT_TURN						= "inRightTurn";
		public const string TUTORIAL_START						= "tutorial_start";
		public const string ENTER_SCENE							= "enter_scene";
		public const string EXIT_SCENE							= "exit_scene";
		/// <summary>
		/// There is one name per medal tier, so a listener for any medal win has to handle all
		/// three.
		/// </summary>
		public const string WIN_BRONZE							= "win_bronze";
		public const string WIN_SILVER							= "win_silver";
		public const string WIN_GOLD							= "win_gold";
		public const string NEW_GEAR_AVAILABLE					= "new_gear_available";
		public const string ITEM_OBTAINED						= "item_obtained";
		public const string OPEN_GATE 							= "open_gate";
		/// <summary>
		/// The value spells uller, while SUMMON_ULLR below uses ullr; the two are different
		/// strings.
		/// </summary>
		public const string ULLER_ACTIVATED						= "uller_activated";
		/// <summary>
		/// The value is past tense, challenged_friend, unlike the constant name; the unique-friend
		/// variant follows the same pattern.
		/// </summary>
		public const string CHALLENGE_FRIEND					= "challenged_friend";
		public const string CHALLENGE_UNIQUE_FRIEND				= "challenged_unique_friend";
		public const string WON_CHALLENGE						= "won_challenge";
		public const string CHALLENGE_COMPLETE					= "challenge_complete";
		public const string SUMMON_ULLR							= "summon_ullr";
		/// <summary>
		/// Audio toggles are separate on and off events rather than one event carrying a flag.
		/// </summary>
		public const string SFX_ON								= "sfx_on";
		public const string SFX_OFF								= "sfx_off";
		public const string MUSIC_ON							= "music_on";
		public const string MUSIC_OFF							= "music_off";
		public const string ITEM_BOUGHT							= "item_bought";
		public const string TUTORIAL_PROGRESSED					= "tutorial_progressed";
		public const string REMOVE								= "remove";
		public const string TRANSITIONING_SCENE					= "transitioning_scene";
		public const string MEDAL_SEQUENCE						= "medal_sequence";
		public const string MEDAL_SEQUENCE_COMPLETE				= "medal_sequence_complete";
		public const string PRIZE_SEQUENCE_COMPLETE				= "prize_sequence_complete";
		public const string TIME_TO_BEAT_SEQUENCE				= "time_to_beat_sequence";
		public const string INVOKE								= "invoke";
		public const string ENTER_PRO_JUMP						= "enter_pro_jump";
		public const string EXIT_PRO_JUMP						= "exit_pro_jump";
		public const string PRO_JUMP_LAND						= "pro_jump_land";
		/// <summary>
		/// Success and failure are separate names, so a listener for purchase outcomes handles
		/// both.
		/// </summary>
		public const string PURCHASE_SUCCEEDED					= "purchase_succeeded";
		public const string PURCHASE_FAILED						= "purchase_failed";
	}
}
