using System.Collections.Generic;
using System.Xml.Serialization;

namespace Rules
{
	/// <summary>
	/// The definition of a world object (a character): how it moves, its combat values, the statuses
	/// it starts with and how its equipment textures are laid out. -1 for penetration or distance
	/// means no limit.
	/// </summary>
	[XmlRoot("object")]
	public class Object : NamedResource
	{
		public string gameObjectName;
		public string model;
		public float health;
		public float healthLevel;
		public float expForLevel;
		public float expLevelModifier;
		public float expRewardValueRatio;
		public int level;
		public int penetration = -1;
		public bool resetOnDeath;
		public MovementType movementType;
		public CharacterControllerCollider collider;
		public bool groundCheck;
		public bool lockXRotation;
		public bool lockYRotation;
		public bool lockZRotation;
		public float weight;
		public float speed;
		public float distance = -1.0f;
		public int equipmentTextureAtlasSize;

		[XmlElement("status")]
		public List<Status> statusList = new List<Status>();

		[XmlElement("equipmentAtlasLayout")]
		public List<EquipmentAtlasLayout> EquipmentAtlasLayouts = new List<EquipmentAtlasLayout>();
	}
}
