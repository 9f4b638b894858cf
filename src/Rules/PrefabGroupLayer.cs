namespace Rules
{
	/// <summary>
	/// Denotes which layer to place our encounter prefabs we generate
	/// </summary>
	public enum PrefabGroupLayer
	{
		/// <summary>
		/// The layer that generated encounter prefabs are placed in.
		/// </summary>
		DEFAULT,
		BACKGROUND,
        GAMEPLAY,
        NONE
	}
}
