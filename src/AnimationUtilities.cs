using UnityEngine;

/// <summary>
/// IMMEDIATE is 0, which makes it the default.
/// </summary>
public enum AnimvarTiming
{
	IMMEDIATE = 0,
	ON_ENTER_NEXT_STATE,
	ON_EXIT_NEXT_STATE,
}

//used to map editor vars
struct ABCDStruct
{
	public uint A;
	public uint B;
	public uint C;
	public uint D;
}
