using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// What a loot gives: the wargear named in rewards, and currency drops, each a KeyValueData of
	/// currency key ("Ticket", "Currency", "PremiumCurrency") and amount.
	/// </summary>
	[XmlRoot("loot")]
	public class Loot : NamedResource
	{
		[XmlElement("reward")]
		public List<string> rewards = new List<string>();

		[XmlElement("drop")]
		public List<KeyValueData> drops = new List<KeyValueData>();

		public void Execute(int level, Object target, out List<string> items, out List<ComplexLootResult> results, RuleContext context = null)
		{
			items = new List<string>(rewards);
			results = new List<ComplexLootResult>();
			foreach (KeyValueData drop in drops)
			{
				ComplexLootResult result = new ComplexLootResult();
				result.rewards = drop;
				results.Add(result);
			}
		}
	}
}
