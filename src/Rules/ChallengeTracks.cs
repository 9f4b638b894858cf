using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// The tracks friends can challenge each other on, found by id (RulesManager.GetByID).
	/// </summary>
	public class ChallengeTracks : GameData
	{
		public class TrackData : NamedResource
		{
			public string scene;
			public string lootID;
			public string locNameID;
		}

		[XmlElement("track")]
		public List<TrackData> tracks = new List<TrackData>();
	}
}
