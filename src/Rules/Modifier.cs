namespace Rules
{
	/// <summary>
	/// A stat change a status applies while it is active; RulesMixin.GetModifier sums them by type.
	/// </summary>
	public class Modifier
	{
		public ModifierType type;
		public float value;
	}
}
