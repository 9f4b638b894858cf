using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A campaign map: its nodes in the order the player meets them.
	/// </summary>
	[XmlRoot("campaign")]
	public class Campaign : NamedResource
	{
		[XmlElement("node")]
		public List<Node> nodeList = new List<Node>();
	}
}
