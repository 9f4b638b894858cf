using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A goal of a node: type "Time" beats value (seconds) on the Scene named content, "TimeRecord"
	/// beats the ghost. rewards are paid by currency key.
	/// </summary>
	public class Mission : NamedResource
	{
		public string type;
		public float value;
		public string content;
		public bool repeatable;
		public bool enableClickOnCooldown;
		public KeyValueData rewards = new KeyValueData();
		public ConditionList conditions = new ConditionList();
		public ConditionList showConditions = new ConditionList();

		[XmlElement("tag")]
		public List<string> tags = new List<string>();
	}
}
