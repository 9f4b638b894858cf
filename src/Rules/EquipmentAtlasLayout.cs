namespace Rules
{
	/// <summary>
	/// Where the texture of the gear worn in equipmentSlot goes in a character's texture atlas, as
	/// fractions of the atlas size.
	/// </summary>
	public class EquipmentAtlasLayout
	{
		public string equipmentSlot;
		public float x;
		public float y;
		public float width;
		public float height;
	}
}
