/*
 * Timing grades for an animation: none, perfect, early or late.
 */
using Rules;
using RhinoInternal.MathInternal;

public enum AnimType
{
	NONE = 0,
	PERFECT = 1,
	EARLY = 2,
	LATE = 3,
}
