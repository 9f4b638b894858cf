/*
 * Who receives loot: self or the target.
 */
namespace Rules
{
	public enum LootTargetType
	{
		SELF,
		TARGET
	}
}
