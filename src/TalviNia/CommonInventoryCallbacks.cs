/*
 * Declares the abstract operations a ScreenContext subclass must supply for an inventory screen:
 * deciding item statuses from available and owned gear, giving state info and gear modifiers,
 * filling category, item and attribute lists, choosing the current item, refreshing statuses and
 * the model, and saving owned gear.
 */
using System.Collections.Generic;
using Rules;

namespace TalviNia
{
    public abstract class CommonInventoryCallbacks : ScreenContext
    {
        public abstract List<CommonInventoryManager.ItemStatus> DetermineItemStatuses(List<Wargear> availableGear, List<CommonInventoryManager.ItemStatus> playerOwnedGear);
        public abstract CommonInventoryManager.ItemStateInfo[] GetItemStateInfo();
        public abstract List<ModifierType> GetGearModifiers();

        public abstract void PopulateCategories(List<string> categories, int currentCategory);
        public abstract int DetermineCurrentItem(List<CommonInventoryManager.ItemStatus> items);
        public abstract void PopulateItems(List<CommonInventoryManager.ItemStatus> items, int currentItem);

        public abstract void PopulateAttributes(List<CommonInventoryManager.Attribute> attributes);
        public abstract void RefreshItemStatuses();

        public abstract void SavePlayerOwnedGear(List<CommonInventoryManager.ItemStatus> playerGear);
        public abstract void RefreshModel();
    }
}
