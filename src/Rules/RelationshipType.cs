/*
 * Relationship bit flags; ENEMY and ALLY are separate bits, so both can be set at once.
 */
using System;

namespace Rules
{
    [Flags]
    public enum RelationshipType 
	{ 
		NONE = 0x00000,
		ENEMY = 0x00001,
		ALLY = 0x00002
	}
}
