using UnityEngine;

/// <summary>
/// Attach to any collider in order to randomly equip items when it's clicked.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick()
	{
		if (equipment == null) return;
		// Only the first database is used.
		var items = InvDatabase.list[0].items;
		if (items.Count == 0) return;
		var maxQuality = 12;
		var index = Random.Range(0, items.Count);
		var itemInfo = items[index];
		// The list index is passed as the item ID.
		var gi = new InvGameItem(index, itemInfo);
		// Quality is 0–11, since the integer maximum is excluded.
		gi.quality = (InvGameItem.Quality)Random.Range(0, maxQuality);
		gi.itemLevel = NGUITools.RandomRange(itemInfo.minItemLevel, itemInfo.maxItemLevel);
		equipment.Equip(gi);
	}
}
