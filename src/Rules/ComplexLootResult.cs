namespace Rules
{
	/// <summary>
	/// A currency drop of a Loot: currency key and amount.
	/// </summary>
	public class ComplexLootResult
	{
		public KeyValueData rewards;
	}
}
