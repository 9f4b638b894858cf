namespace Rules
{
	/// <summary>
	/// A record the game looks up by name (RulesManager.GetByName) or by id (GetByID).
	/// </summary>
	public class NamedResource : GameData
	{
		public string name;
		public int id;
	}
}
