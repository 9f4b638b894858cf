using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A music playlist to switch to.
	/// </summary>
	[XmlRoot("musicTrigger")]
	public class MusicTrigger : NamedResource
	{
		public string playList;
	}
}
