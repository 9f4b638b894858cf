using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// A race track; data holds its extra rewards grouped by type ("perfectRewards", "ullrRewards").
	/// </summary>
	[XmlRoot("scene")]
	public class Scene : NamedResource
	{
		public KeyValueData data = new KeyValueData();
	}
}
