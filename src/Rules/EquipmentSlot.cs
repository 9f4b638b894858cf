namespace Rules
{
	/// <summary>
	/// Where a piece of gear is worn (an inventory category), or the kind of a purchase
	/// ("GoldPurchase", "Wax", ...).
	/// </summary>
	public class EquipmentSlot
	{
		public string slot;
	}
}
