namespace TalviNia
{
	/// <summary>
	/// A localisation id with its English text, as the rules records and labels carry it. Its text
	/// reads in the chosen language, the English where the localisation has none.
	/// </summary>
	public class LocString
	{
		public string id = string.Empty;
		private string m_text = string.Empty;

		public string text
		{
			get
			{
				string localised = Rules.RulesManager.instance.callbacks.GetLocalizedStringByLocID(id);
				return localised.Length > 0 ? localised : m_text;
			}
			set
			{
				m_text = value;
			}
		}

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
