/*
 * Builds readonly gift fields from a raw Dictionary<string, object> keyed by the constants below,
 * keeping each field's default when its key is absent. For title, description, item name, brand
 * and item description, the LocID key is read after the plain key. So when both are present, the
 * localised string from LocManager replaces the plain text.
 */
using System;
using System.Collections.Generic;

public class OnlineGiftData
{
	public const string ITEM_ID = "ItemID";
	
	public const string TITLE = "Title";
	public const string TITLE_LOC_ID = "TitleLocID";
    public const string DESCRIPTION = "Description";
    public const string DESCRIPTION_LOC_ID = "DescriptionLocID";
	
	public const string ITEM_NAME = "ItemName";
	public const string ITEM_NAME_LOC_ID = "ItemNameLocID";
	public const string ITEM_BRAND = "ItemBrand";
	public const string ITEM_BRAND_LOC_ID = "ItemBrandLocID";
	public const string ITEM_DESCRIPTION = "ItemDescription";
	public const string ITEM_DESCRIPTION_LOC_ID = "ItemDescriptionLocID";
	public const string ITEM_ICON_NAME = "ItemIconName";
	public const string ITEM_QUANTITY = "ItemQuantity";
	
	public readonly string itemID = string.Empty;
	
	public readonly string title = string.Empty;
	public readonly string description = string.Empty;
	
	public readonly string itemName = string.Empty;
	public readonly string itemBrand = string.Empty;
	public readonly string itemDescription = string.Empty;
	public readonly string itemIconName = string.Empty;
	
	/// <summary>
	/// Stays 1 when ItemQuantity is absent.
	/// </summary>
	public readonly int itemQuantity = 1;
	
    /// <summary>
    /// The private constructor leaves raw data as the only way to build an instance.
    /// </summary>
    private OnlineGiftData()
    {
    }
	
	public OnlineGiftData(object rawData)
	{
		// rawData must be a Dictionary<string, object>; any other type makes data null, and the
		// first TryGetValue then throws.
		Dictionary<string, object> data = rawData as Dictionary<string, object>;
		object dataObject = null;
		
		// itemID has no LocID variant.
		itemID = data.TryGetValue(ITEM_ID, out dataObject) ? Convert.ToString(dataObject) : itemID;
		
		title = data.TryGetValue(TITLE, out dataObject) ? Convert.ToString(dataObject) : title;
		// With both Title "Hi" and TitleLocID set, title ends up as the localised string.
		title = data.TryGetValue(TITLE_LOC_ID, out dataObject) ? TalviNia.LocManager.Instance.GetLocString(Convert.ToString(dataObject)) : title;
        description = data.TryGetValue(DESCRIPTION, out dataObject) ? Convert.ToString(dataObject) : description;
        description = data.TryGetValue(DESCRIPTION_LOC_ID, out dataObject) ? TalviNia.LocManager.Instance.GetLocString(Convert.ToString(dataObject)) : description;
		
		itemName = data.TryGetValue(ITEM_NAME, out dataObject) ? Convert.ToString(dataObject) : itemName;
		itemName = data.TryGetValue(ITEM_NAME_LOC_ID, out dataObject) ? TalviNia.LocManager.Instance.GetLocString(Convert.ToString(dataObject)) : itemName;
		itemBrand = data.TryGetValue(ITEM_BRAND, out dataObject) ? Convert.ToString(dataObject) : itemBrand;
		itemBrand = data.TryGetValue(ITEM_BRAND_LOC_ID, out dataObject) ? TalviNia.LocManager.Instance.GetLocString(Convert.ToString(dataObject)) : itemBrand;
		itemDescription = data.TryGetValue(ITEM_DESCRIPTION, out dataObject) ? Convert.ToString(dataObject) : itemDescription;
		itemDescription = data.TryGetValue(ITEM_DESCRIPTION_LOC_ID, out dataObject) ? TalviNia.LocManager.Instance.GetLocString(Convert.ToString(dataObject)) : itemDescription;
		itemIconName = data.TryGetValue(ITEM_ICON_NAME, out dataObject) ? Convert.ToString(dataObject) : itemIconName;
		// Convert.ToInt32 gives 3 for both a boxed long 3 and the string "3".
		itemQuantity = data.TryGetValue(ITEM_QUANTITY, out dataObject) ? Convert.ToInt32(dataObject) : itemQuantity;
	}
}
