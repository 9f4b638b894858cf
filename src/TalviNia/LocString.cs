namespace TalviNia
{
	/// <summary>
	/// A localisation id with its English text, as the rules records and labels carry it.
	/// </summary>
	public class LocString
	{
		public string id = string.Empty;
		public string text = string.Empty;

		public LocString()
		{
		}

		public LocString(string id, string text)
		{
			this.id = id;
			this.text = text;
		}
	}
}
