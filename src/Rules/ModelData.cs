namespace Rules
{
	/// <summary>
	/// The model and texture a piece of gear shows on the character.
	/// </summary>
	public class ModelData
	{
		public string model;
		public string texture;
	}
}
