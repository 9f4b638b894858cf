using System.Xml.Serialization;

namespace Achievement
{
	/// <summary>
	/// An achievement as the rules describe it: how many grants finish it, and whether it is kept
	/// from the social networks' lists.
	/// </summary>
	[XmlRoot("achievement")]
	public class AchievementDesc : Rules.NamedResource
	{
		public int goal = 1;
		public bool invisible;
	}
}
