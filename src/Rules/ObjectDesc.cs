using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// Rules attached to a UI object by name (RulesObject, RulesButton, UICounterDisplay).
	/// </summary>
	[XmlRoot("objectDesc")]
	public class ObjectDesc : NamedResource
	{
		[XmlElement("rule")]
		public List<Rule> ruleList = new List<Rule>();
	}
}
