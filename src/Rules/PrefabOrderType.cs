namespace Rules
{
	/// <summary>
	/// By Default we use the fixed order we create them if
	/// else we will be using a random index each time
	/// </summary>
	public enum PrefabOrderType
	{
		/// <summary>
		/// FIXED uses the order of creation and RANDOM picks a random index each time.
		/// </summary>
		FIXED,
		RANDOM
	}
}
