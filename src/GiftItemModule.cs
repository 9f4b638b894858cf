/*
 * Fills a gift panel's title, description, item labels and icons, either from ready text or from
 * localisation IDs, and holds one reward to grant when Next is pressed. Populate takes the
 * ready-text path through SetItemData. SetRewards stores the reward, and NextButtonPressed grants
 * it and clears it.
 */
using Rule = Rules.Rule;
using Rules.Bonus;

public class GiftItemModule : ModuleContext
{
    /// <summary>
    /// Null until SetRewards is called; only NextButtonPressed reads it.
    /// </summary>
    private Rules.KeyValueData m_rewardReference;

    public void Populate(OnlineGiftData data)
    {
        SetModuleTitle(data.title);
        SetModuleDescription(data.description);
        SetItemData(data.itemName, data.itemIconName, data.itemDescription, data.itemBrand, data.itemQuantity);
    }

    public void SetRewards(Rules.KeyValueData rewards)
    {
        m_rewardReference = rewards;
    }

    public void SetModuleTitleLocID(string locID)
    {
        SetAndLocaliseLabel("TITLE", locID);
        // The title and its drop shadow always get the same text.
        SetAndLocaliseLabel("TITLE_DROP_SHADOW", locID);
    }

    public void SetModuleTitle(string text)
    {
        GetElement<UILabel>("TITLE").text = text;
        FormatLocaliseLabel("TITLE");
        GetElement<UILabel>("TITLE_DROP_SHADOW").text = text;
        FormatLocaliseLabel("TITLE_DROP_SHADOW");
    }

    public void SetModuleDescriptionLocID(string locID)
    {
        SetAndLocaliseLabel("DESCRIPTION", locID);
    }

    public void SetModuleDescription(string text)
    {
        GetElement<UILabel>("DESCRIPTION").text = text;
        FormatLocaliseLabel("DESCRIPTION");
    }

    public void SetItemDataLocalized(string itemNameLocID, string itemIconName, string itemDescriptionLocID, string itemBrandLocID, int quantity)
    {
        // The item name is localised first; then its text and the quantity replace ${itemName} and
        // ${quantity} in the quantity_item_id string.
        GetElement<UILabel>("ITEM_TITLE_NAME").text = TalviNia.LocManager.Instance.GetSubstitutedLocString("quantity_item_id", new string[] { "${quantity}", "${itemName}" }, new string[] { quantity.ToString(), TalviNia.LocManager.Instance.GetLocString(itemNameLocID) });
        GetSpriteController("ITEM_TITLE_ICON").SetSprite(itemIconName);
        GetSpriteController("ITEM_MAIN_ICON").SetSprite(itemIconName);
        SetAndLocaliseLabel("ITEM_BRAND", itemBrandLocID);
        SetAndLocaliseLabel("ITEM_DESCRIPTION", itemDescriptionLocID);
    }

    public void SetItemData(string itemNameText, string itemIconName, string itemDescriptionText, string itemBrandText, int quantity)
    {
        GetElement<UILabel>("ITEM_TITLE_NAME").text = TalviNia.LocManager.Instance.GetSubstitutedLocString("quantity_item_id", new string[] { "${quantity}", "${itemName}" }, new string[] { quantity.ToString(), itemNameText });
        // Unlike SetItemDataLocalized, this ready-text path runs FormatLocaliseLabel on each label
        // it writes.
        FormatLocaliseLabel("ITEM_TITLE_NAME");
        GetSpriteController("ITEM_TITLE_ICON").SetSprite(itemIconName);
        GetSpriteController("ITEM_MAIN_ICON").SetSprite(itemIconName);
        GetElement<UILabel>("ITEM_BRAND").text = itemBrandText;
        FormatLocaliseLabel("ITEM_BRAND");
        GetElement<UILabel>("ITEM_DESCRIPTION").text = itemDescriptionText;
        FormatLocaliseLabel("ITEM_DESCRIPTION");
    }

    public void NextButtonPressed(UnityEngine.GameObject sourceObject)
    {
        if (m_rewardReference != null)
        {
            GameLogicFunctions.GiveRewards(m_rewardReference, false);
            // Cleared after granting, so a second press grants nothing until SetRewards is called
            // again.
            m_rewardReference = null;
        }
    }
}
