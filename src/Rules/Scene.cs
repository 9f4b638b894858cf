using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A race track; data holds its extra rewards grouped by type ("perfectRewards", "ullrRewards").
	/// The racers' shaders fade into the fog colour ("r,g,b,a") from fogStart to fogEnd.
	/// </summary>
	[XmlRoot("scene")]
	public class Scene : NamedResource
	{
		public KeyValueData data = new KeyValueData();
		public float fogStart;
		public float fogEnd;
		public string fogColor;
	}
}
