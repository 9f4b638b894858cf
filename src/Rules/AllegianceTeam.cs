/*
 * Team bit flags; each team is one bit, FreeForAll has no bits and Neutral sets every bit.
 */
using System;

namespace Rules
{
    [Flags]
    public enum AllegianceTeam : uint 
	{ 
		Neutral = 0xffffffff,
		FreeForAll = 0x00000000,
		Team1 = 0x00000001,
		Team2 = 0x00000002,
		Team3 = 0x00000004,
		Team4 = 0x00000008,
		Team5 = 0x00000010,
		Team6 = 0x00000020,
		Team7 = 0x00000040,
		Team8 = 0x00000080
	}
}
