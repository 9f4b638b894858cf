/*
 * Which part of a status to use: duration, value or first modifier.
 */
namespace Rules
{
	public enum StatusField
	{
		NONE,
		DURATION,
		VALUE,
		FIRST_MODIFIER,
	}
}
