/*
 * Short string keys for recorded level events and stats; each is mostly the initials of its
 * constant name, as JPE for JUMP_PREP_ERROR, and all 24 values are distinct.
 */
namespace GameConst
{
	/// <summary>
	/// Level event key constants
	/// </summary>
	internal static class LevelEventKeys
	{
		public const string JUMP_PREP_ERROR			= "JPE";
		public const string JUMP_SCORE				= "JS";
		public const string TURN_ERROR				= "TE";
		public const string TURN_ENTRY_SCORE		= "TES";
		public const string TURN_AVERAGE_SCORE		= "TAS";
		public const string START_SCORE				= "SS";
		public const string LUNGE_PREP_ERROR		= "LPE";
		public const string LUNGE_SCORE				= "LS";
		public const string START_BOOST_PREP_ERROR	= "SBPE";
		public const string START_BOOST_SCORE		= "SBS";
		public const string INPUT_EVENT				= "IE";
		public const string SPEED_MODEL_CURRENT_SPEED = "SMCS";
		public const string CURRENT_SPLINE_PERCENTAGE = "CSP";
		public const string START_EVENT_TIME		= "SET";
		/// <summary>
		/// Checkpoint keys use CK, which keeps CKT apart from CT for CURRENT_TIME; CHECKPOINT_SPEED
		/// is just CS, so the CK prefix does not mark every checkpoint key.
		/// </summary>
		public const string CHECKPOINT_TIME			= "CKT";
		public const string CHECKPOINT_SPLINE_PERCENTAGE = "CKSP";
		public const string CHECKPOINT_SPEED		= "CS";
		public const string FINISH_EVENT_TIME		= "FET";
		public const string CURRENT_TIME			= "CT";
		public const string ON_TAP_FOR_ACTION		= "OTFA";
		public const string ON_RELEASE_FOR_ACTION	= "ORFA";
		/// <summary>
		/// TAKS splits ALLKEYS into two initials.
		/// </summary>
		public const string TOTAL_ALLKEYS_STATS		= "TAKS";
		public const string PRO_JUMP_ENTRY_SCORE	= "PJES";
		public const string PRO_JUMP_AVERAGE_SCORE	= "PJAS";
	}
}
