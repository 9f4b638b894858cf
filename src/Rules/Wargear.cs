using System.Collections.Generic;
using System.Xml.Serialization;
using TalviNia;

namespace Rules
{
	/// <summary>
	/// An item the player can own: gear worn in a slot, a boost, or a currency pack. Its stats are the
	/// modifiers of its statuses. Prices: cashprice in real money, lootprice in creds, premiumprice in
	/// gold; deliverytime in seconds (0 = at once).
	/// </summary>
	[XmlRoot("wargear")]
	public class Wargear : NamedResource
	{
		public int level;
		public int numUses;
		public float cashprice;
		public int lootprice;
		public int premiumprice;
		public bool consumable;
		public int deliverytime;
		public string icon;
		public LocString locName;
		public LocString locDescription;

		[XmlElement("modelData")]
		public List<ModelData> modelDataList = new List<ModelData>();

		[XmlElement("slot")]
		public List<EquipmentSlot> slots = new List<EquipmentSlot>();

		[XmlElement("status")]
		public List<Status> statusList = new List<Status>();
	}
}
