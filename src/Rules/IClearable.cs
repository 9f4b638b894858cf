namespace Rules
{
	/// <summary>
	/// Base of objects kept in an ObjectPoolManager; Clear resets them for reuse.
	/// </summary>
	public abstract class IClearable
	{
		public abstract void Clear();
	}
}
