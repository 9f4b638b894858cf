using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// One step of a tutorial branch; its rules hear the tutorial's events while the step is active.
	/// </summary>
	[XmlRoot("tutorialStep")]
	public class TutorialStepDesc : NamedResource
	{
		public string branch;

		[XmlElement("rule")]
		public List<Rule> ruleList = new List<Rule>();
	}
}
