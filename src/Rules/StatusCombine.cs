/*
 * Ways to merge status values: max, replace, min or sum.
 */
namespace Rules
{
	public enum StatusCombine
	{
		NONE,
		MAX,
		REPLACE,
		MIN,
		SUM,
	}
}
