/*
 * Ways to combine a list of conditions: AND, OR, or their negations.
 */
namespace Rules
{
    public enum ConditionListType
    {
		AND,
        OR,
		NAND,
		NOR,
    }
}
