using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A sound effect to play: sfx is the audio id; parent attaches it to the target.
	/// </summary>
	[XmlRoot("sfxTrigger")]
	public class SFXTrigger : NamedResource
	{
		public string sfx;
		public bool parent;

		[XmlElement("tag")]
		public List<string> tags = new List<string>();
	}
}
