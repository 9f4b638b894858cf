using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// Puts a racer in a level: at the spawn node tagged spawner, the character keyed player in the
	/// session's characterData, with its statuses and event triggers.
	/// </summary>
	[XmlRoot("playerSpawn")]
	public class PlayerSpawn : NamedResource
	{
		public string spawner;
		public string player;

		[XmlElement("status")]
		public List<Status> statusList = new List<Status>();

		[XmlElement("eventTrigger")]
		public List<EventTriggerAgent> eventTriggerList;
	}
}
