using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
	/// <summary>
	/// A place on the campaign map: what racing there costs, its missions (one per medal, in medal
	/// order) and the conditions that open it. location names the map object ("Node1").
	/// </summary>
	public class Node : NamedResource
	{
		public string location;
		public LocString locName;
		public KeyValueData costs = new KeyValueData();
		public ConditionList conditions = new ConditionList();

		[XmlElement("mission")]
		public List<Mission> missionList = new List<Mission>();
	}
}
