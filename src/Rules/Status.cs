using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A state an object can be in: its modifiers and tags count while it is active, and its rules
	/// answer the events fired on the object. duration is in seconds, -1 for no end; every tickTime
	/// seconds (0 = never) its rules get a "tick" event. combine says what adding it again does.
	/// </summary>
	[XmlRoot("status")]
	public class Status : NamedResource
	{
		public float duration = -1.0f;
		public float tickTime;
		public float value;
		public StatusCombine combine;

		[XmlElement("tag")]
		public List<string> tags = new List<string>();

		[XmlElement("modifier")]
		public List<Modifier> modifierList = new List<Modifier>();

		[XmlElement("rule")]
		public List<Rule> ruleList = new List<Rule>();
	}
}
