using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A change to the sounds carrying affectedTags, made by the SoundAlterInstance class named type;
	/// the higher priority wins.
	/// </summary>
	[XmlRoot("soundAlter")]
	public class SoundAlter : NamedResource
	{
		public string type;
		public int priority;

		[XmlElement("tag")]
		public List<string> tags = new List<string>();

		[XmlElement("affectedTag")]
		public List<string> affectedTags = new List<string>();
	}
}
