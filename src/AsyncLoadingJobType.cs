/*
 * Kinds of asynchronous loading job; NumTypes holds the count of kinds.
 */
using RhinoInternal.ThreadingInternal;

public enum AsyncLoadingJobType
{
	XMLReader = 0,
	
	NumTypes = 1
}
