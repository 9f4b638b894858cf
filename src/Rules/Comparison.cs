/*
 * Comparison operators, from greater-than to less-or-equal, with NONE first and RNG last.
 */
namespace Rules
{
    public enum Comparison
    {
		NONE,
        GT,
        LT,
        EQ,
        NE,
		GTE,
		LTE,
		RNG
    }
}
