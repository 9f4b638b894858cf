/*
 * String names for four mission kinds: time and skill, each with a record variant.
 */
namespace GameConst
{
	public static class MissionTypes
	{
		public const string TIME                            = "Time";
		public const string SKILL                           = "Skill";
		public const string TIME_RECORD                     = "TimeRecord";
		public const string SKILL_RECORD                    = "SkillRecord";		
	}
}
