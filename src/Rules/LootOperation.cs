/*
 * Loot modes: give every item, or choose.
 */
namespace Rules
{
	public enum LootOperation
	{
		GIVE_ALL,
		CHOOSE
	}
}
