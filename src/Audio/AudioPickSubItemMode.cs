using System;

namespace Audio
{
	/// <summary>
	/// How to select which subitems to play on an audioitem with multiple subitems
	/// </summary>
	public enum AudioPickSubItemMode
	{	
		/// <summary>
		/// disabled (no subitems will be chosen)
		/// </summary>
		Disabled = 0,
		
		/// <summary>
		/// pick a random subitem
		/// </summary>
		Random = 1,
		
		/// <summary>
		/// pick a random subitem but don't let the same clip play twice
		/// </summary>
		RandomNotSameTwice = 2,
		
		/// <summary>
		/// pick the subitems in sequence
		/// </summary>
		Sequence = 3,
		
		/// <summary>
		/// pick the sub items in sequence but chosen a random start point
		/// </summary>
		SequenceWithRandomStart = 4,
		
		/// <summary>
		/// play all subitems simultaneously
		/// </summary>
		AllSimultaneously = 5,
		
		/// <summary>
		/// play multiple subitems simultaneously, both being picked randomly
		/// </summary>
		TwoSimultaneously = 6,
	}
}
