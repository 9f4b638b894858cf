/*
 * Drives a gear inventory screen. Single-slot Wargear is grouped into the categories the caller
 * asks for, and a current category and item index are tracked, while display and per-item status
 * decisions are delegated to the CommonInventoryCallbacks given to Initialize. Initialize must run
 * first, and SetupInitialState then fills in categories, items and attributes. Selecting an item
 * briefly equips it on a proxy player to read attribute values with and without it, then restores
 * the gear. State changes update the shared owned-gear list and save it through the callbacks, and
 * UpdateInventoryStatuses advances deliveries whose end time has passed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Rules;

namespace TalviNia
{
    public class CommonInventoryManager : Singleton<CommonInventoryManager>
    {
        /// <summary>
        /// Values are used as indexes into m_itemStateInfo, so the callbacks must return NumStates
        /// (8) entries.
        /// </summary>
        public enum InventoryStates
        {
            Locked = 0,
            NewlyAvailable,
            Purchaseable,
            Rentable,
            InDelivery,
            NewlyDelivered,
            Owned,
            Equipped,

            NumStates
        }

        /// <summary>
        /// Ordered is an item on its way to the player, i.e. InDelivery.
        /// </summary>
        public enum ItemState
        {
            Ordered = InventoryStates.InDelivery
        }

        /// <summary>
        /// The states new gear is saved with: Construction is owned gear, Available the gear worn.
        /// </summary>
        public static class NetworkObjectState
        {
            public const int Construction = (int)InventoryStates.Owned;
            public const int Available = (int)InventoryStates.Equipped;
        }

        /// <summary>
        /// state holds an InventoryStates value as an int; delivery times are local DateTime.Now
        /// values.
        /// </summary>
        public class ItemStatus
        {
            public string name;
            public int state;
            public DateTime TimeToDeliverStart;
            public DateTime TimeToDeliverEnd;
            public int uses;

            public void Clone(ItemStatus original)
            {
                name = original.name;
                state = original.state;
                TimeToDeliverStart = original.TimeToDeliverStart;
                TimeToDeliverEnd = original.TimeToDeliverEnd;
                uses = original.uses;
            }

            public delegate void ItemStatusHandler(ItemStatus item);
        }

        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check;
        /// SetCurrentItemState raises it for each newly added owned entry.
        /// </summary>
        public ItemStatus.ItemStatusHandler OnItemObtained = delegate (ItemStatus a) { };

        public class Attribute
        {
            /// <summary>
            /// originalValue is the modifier with the proxy's current gear, adjustedValue the
            /// modifier with the selected item equipped.
            /// </summary>
            public ModifierType type;
            public float originalValue;
            public float adjustedValue;
        }


        public class ItemStateInfo
        {
            public InventoryStates name;
            public delegate void ItemStateHandler();
            public ItemStateHandler OnSelected = delegate () { };
            public ItemStateHandler OnInvoked = delegate () { };
        }

        /// <summary>
        /// Indexed by ItemStatus.state to find the handlers for an item's state.
        /// </summary>
        ItemStateInfo[] m_itemStateInfo;

        int m_currentCategory;

        List<ItemStatus> m_categoryItemStatuses;
        RulesMixin m_characterRules;

        CommonInventoryCallbacks m_inventoryCallbacks;

        List<ModifierType> m_gearModifiers;

        /// <summary>
        /// m_currentItem indexes both a list here and m_categoryItemStatuses, so the statuses
        /// returned by the callbacks are expected to follow the same order.
        /// </summary>
        Dictionary<string, List<Rules.Wargear>> m_categorizedGear = new Dictionary<string, List<Rules.Wargear>>();
        List<Attribute> m_characterAttributes;

        int m_currentItem;

        RulesHandle m_playerEquipmentProxy;
        WargearManager m_playerWargearManager;

        /// <summary>
        /// The list passed to Initialize; it is changed in place and handed back to
        /// SavePlayerOwnedGear.
        /// </summary>
        List<ItemStatus> m_playerOwnedGear;

        List<string> m_categories;

        public List<ItemStatus> GetCategoryItemStatuses()
        {
            return m_categoryItemStatuses;
        }

        public List<ItemStatus> PlayerOwnedGear
        {
            get { return m_playerOwnedGear; }
        }

        public Dictionary<string, List<Wargear>> CategorizedGear
        { get { return m_categorizedGear; } }

        public void Initialize(CommonInventoryCallbacks inventoryCallbacks, GameObject proxyPlayer, List<ItemStatus> playerGear, List<string> categories)
        {
            m_playerOwnedGear = playerGear;

            m_inventoryCallbacks = inventoryCallbacks;
            m_itemStateInfo = m_inventoryCallbacks.GetItemStateInfo();

            // A size mismatch is only logged, and initialisation goes on.
            if (m_itemStateInfo.Length != (int)InventoryStates.NumStates)
            {
                Debug.LogError("The screen context needs to provide state info for all inventory states, even if the particular game, doesn't use them");
            }

            VerifyCategories(categories);

            m_characterAttributes = new List<Attribute>();
            // m_characterAttributes must exist before SetupProxyPlayer adds to it.
            SetupProxyPlayer(proxyPlayer);
        }

        void SetupProxyPlayer(GameObject proxyPlayer)
        {
            m_playerEquipmentProxy = proxyPlayer.GetComponent<RulesHandle>();
            m_playerWargearManager = proxyPlayer.GetComponent<WargearManager>();

            m_gearModifiers = m_inventoryCallbacks.GetGearModifiers();
            // With no modifier list there are no attributes, and
            // GenerateAttributesAndModelForSelectedItem returns early.
            if (m_gearModifiers != null)
            {
                foreach (ModifierType type in m_gearModifiers)
                {
                    Attribute attribute = new Attribute();
                    attribute.type = type;
                    attribute.originalValue = m_playerEquipmentProxy.RulesMixin.GetModifier(type);
                    attribute.adjustedValue = 0.0f;
                    m_characterAttributes.Add(attribute);
                }
            }
        }

        public void SetupInitialState()
        {
            // m_currentCategory starts at 0 unless a SetCategory call has already run.
            m_inventoryCallbacks.PopulateCategories(m_categories, m_currentCategory);

            SetCategory(m_currentCategory);

            m_inventoryCallbacks.PopulateAttributes(m_characterAttributes);

        }

        void VerifyCategories(List<string> desiredCategories)
        {
            List<Wargear> gear = RulesManager.Instance().GetAllOfType<Wargear>();

            foreach (Wargear g in gear)
            {
				// Only gear with exactly one slot and at least one model data entry is grouped;
				// its category is that slot's name.
				if (g.slots.Count == 1 && g.modelDataList.Count > 0)
                {
                    string category = g.slots[0].slot;

                    if (desiredCategories.Contains(category))
                    {
                        if (!m_categorizedGear.ContainsKey(category))
                        {
                            m_categorizedGear.Add(category, new List<Wargear>());
                        }
                        m_categorizedGear[category].Add(g);
                    }
                }
            }

            // Only the counts are compared; a category with no gear is logged, and SetCategory
            // would then fail to find its key.
            if (m_categorizedGear.Count != desiredCategories.Count)
            {
                Debug.LogError("There was not wargear found for all desired categories");
            }

            m_categories = desiredCategories;
        }

        public List<Attribute> GetAttributes()
        {
            return m_characterAttributes;
        }

        public void SetCategory(int category)
        {
            m_currentCategory = category;

            List<Wargear> itemList = m_categorizedGear[m_categories[m_currentCategory]];
            m_categoryItemStatuses = m_inventoryCallbacks.DetermineItemStatuses(itemList, m_playerOwnedGear);

            // The callbacks choose which item starts selected; the overload below takes the index
            // from the caller instead.
            m_currentItem = m_inventoryCallbacks.DetermineCurrentItem(m_categoryItemStatuses);
            m_inventoryCallbacks.PopulateItems(m_categoryItemStatuses, m_currentItem);
        }

        public void SetCategory(int category, int index)
        {
            m_currentCategory = category;

            List<Wargear> itemList = m_categorizedGear[m_categories[m_currentCategory]];
            m_categoryItemStatuses = m_inventoryCallbacks.DetermineItemStatuses(itemList, m_playerOwnedGear);

            m_currentItem = index;
            m_inventoryCallbacks.PopulateItems(m_categoryItemStatuses, m_currentItem);
        }

        public int GetCategoryIndex(string categoryName)
        {
            int categoryCount = m_categories.Count;
            for (int i = 0; i < categoryCount; ++i)
            {
                if (m_categories[i].Equals(categoryName, System.StringComparison.Ordinal))
                {
                    return i;
                }
            }

            // An unknown name returns 0, the same as the first category.
            return 0;
        }

        float DetermineModifierValueOfGear(Wargear gear, ModifierType mt)
        {
            // Sums every modifier of type mt across the gear's statuses; e.g. modifiers of 2 and 3
            // give 5.
            float value = 0.0f;
            foreach (Status s in gear.statusList)
            {
                foreach (Modifier m in s.modifierList)
                {
                    if (m.type == mt)
                    {
                        value += m.value;
                    }
                }
            }

            return value;
        }


        public void SetCurrentItem(int item)
        {
            m_currentItem = item;

            // Attributes and the model are updated before the state's OnSelected handler runs.
            GenerateAttributesAndModelForSelectedItem();

            ItemStatus itemStatus = m_categoryItemStatuses[item];
            ItemStateInfo info = m_itemStateInfo[itemStatus.state];

            info.OnSelected();
        }

        public void SetCurrentItemState(InventoryStates state)
        {
            ItemStatus itemStatus = m_categoryItemStatuses[m_currentItem];
            itemStatus.state = (int)state;

            Wargear item = m_categorizedGear[m_categories[m_currentCategory]][m_currentItem];

            WargearManager wm = m_playerWargearManager;
            List<string> wornGear = new List<string>(wm.EquipmentModule.GetEquipmentList());


            ItemStatus ownedItemStatus = null;
            foreach (ItemStatus status in m_playerOwnedGear)
            {
                // Every entry with this name gets the new state; the last match becomes
                // ownedItemStatus.
                if (status.name.Equals(itemStatus.name))
                {
                    status.state = (int)state;
                    ownedItemStatus = status;
                }

                // Equipped entries that the proxy is not wearing drop back to Owned, including the
                // current item, so callers equip first, as UpdateInventoryStatuses does.
                if (status.state == (int)InventoryStates.Equipped && !wornGear.Contains(status.name))
                {
                    status.state = (int)InventoryStates.Owned;
                }
            }




            //This is a new item
            if (ownedItemStatus == null)
            {
                ItemStatus newItemStatus = new ItemStatus();
                newItemStatus.Clone(itemStatus);
                OnItemObtained(newItemStatus);

                m_playerOwnedGear.Add(newItemStatus);
                ownedItemStatus = newItemStatus;
            }

            // Times are set only for InDelivery with a positive delivery time; e.g. deliverytime
            // 60 ends 60 s from now. Otherwise the existing times stay.
            if (state == InventoryStates.InDelivery && item.deliverytime > 0)
            {
                ownedItemStatus.TimeToDeliverStart = DateTime.Now;
                ownedItemStatus.TimeToDeliverEnd = DateTime.Now.AddSeconds(item.deliverytime);
            }

            // Statuses are recomputed so the refresh and the save both see the new state.
            m_categoryItemStatuses = m_inventoryCallbacks.DetermineItemStatuses(m_categorizedGear[m_categories[m_currentCategory]], m_playerOwnedGear);
            m_inventoryCallbacks.RefreshItemStatuses();
            m_inventoryCallbacks.SavePlayerOwnedGear(m_playerOwnedGear);
        }

        public int GetCurrentCategory()
        {
            return m_currentCategory;
        }

        public int GetCurrentItemIndex()
        {
            return m_currentItem;
        }

        public Rules.Wargear GetCurrentItem()
        {
            return m_categorizedGear[m_categories[m_currentCategory]][m_currentItem];
        }

        public ItemStatus GetCurrentItemStatus()
        {
            return m_categoryItemStatuses[m_currentItem];
        }

        public List<Rules.Wargear> GetCategoryWargearList()
        {
            return m_categorizedGear[m_categories[m_currentCategory]];
        }

        /// <summary>
        /// Returns the name of the current category, not a gear list.
        /// </summary>
        public string GetCateogryWargearList()
        {
            return m_categories[m_currentCategory];
        }

        public void EquipCurrentItem()
        {
            Wargear item = m_categorizedGear[m_categories[m_currentCategory]][m_currentItem];

            WargearManager wm = m_playerWargearManager;
            wm.EquipmentModule.Equip(item.name);

            // Re-selecting recomputes the attributes with the item now worn and fires OnSelected
            // again.
            SetCurrentItem(m_currentItem);
        }

        public void RefreshCurrentItem()
        {
            SetCurrentItem(m_currentItem);
        }

        public void CurrentItemActivated()
        {
            ItemStatus itemStatus = m_categoryItemStatuses[m_currentItem];
            ItemStateInfo info = m_itemStateInfo[itemStatus.state];

            info.OnInvoked();
        }

        void GenerateAttributesAndModelForSelectedItem()
        {
            if (m_gearModifiers == null)
            {
                return;
            }

            // Attributes are matched to m_gearModifiers by position, the same order
            // SetupProxyPlayer created them in.
            Wargear item = m_categorizedGear[m_categories[m_currentCategory]][m_currentItem];

            WargearManager wm = m_playerWargearManager;

            int index = 0;
            foreach (ModifierType modifierType in m_gearModifiers)
            {
                Attribute attribute = m_characterAttributes[index];
                attribute.originalValue = m_playerEquipmentProxy.RulesMixin.GetModifier(modifierType);
                ++index;
            }

            // The current gear is cached so the preview can be undone after the values are read.
            wm.CacheCurrentWargear();
            wm.EquipmentModule.Equip(item.name);
            m_inventoryCallbacks.RefreshModel();

            index = 0;
            foreach (ModifierType modifierType in m_gearModifiers)
            {
                Attribute attribute = m_characterAttributes[index];
                attribute.adjustedValue = m_playerEquipmentProxy.RulesMixin.GetModifier(modifierType);
                ++index;
            }

            // Restores the cached gear, so only EquipCurrentItem leaves the item worn.
            wm.RestoreCachedWargear();
        }

        /// <summary>
        /// Returns the names of Equipped entries, in list order.
        /// </summary>
        public static List<string> ExtractListOfEquippedGear(List<ItemStatus> itemStatusses)
        {
            List<string> equippedGear = new List<string>();

            foreach (ItemStatus item in itemStatusses)
            {
                if (item.state == (int)InventoryStates.Equipped)
                {
                    equippedGear.Add(item.name);
                }
            }

            return equippedGear;
        }

        public void UpdateInventoryStatuses()
        {
            bool itemsNeedStatusUpdate = false;
            foreach (ItemStatus item in m_playerOwnedGear)
            {
                // An item moved to InDelivery with deliverytime 0 gets no new end time, so it is
                // due as soon as its existing end time has passed.
                if ((item.state == (int)InventoryStates.InDelivery) && (item.TimeToDeliverEnd <= DateTime.Now)
                    )
                {
                    itemsNeedStatusUpdate = true;

                    // The selected item with deliverytime 0 is equipped before being marked
                    // Equipped, so SetCurrentItemState does not downgrade it; other delivered
                    // items become Owned or NewlyDelivered.
                    if (m_categoryItemStatuses[m_currentItem].name.Equals(item.name))
                    {
                        if (GetCurrentItem().deliverytime == 0)
                        {
                            EquipCurrentItem();
                            SetCurrentItemState(InventoryStates.Equipped);
                        }
                        else
                        {
                            item.state = (int)InventoryStates.Owned;
                        }
                        RefreshCurrentItem();
                    }
                    else
                    {
                        item.state = (int)InventoryStates.NewlyDelivered;
                    }
                }
            }

            // Refreshes and saves only when at least one delivery completed.
            if (itemsNeedStatusUpdate)
            {
                m_inventoryCallbacks.RefreshItemStatuses();
                m_inventoryCallbacks.SavePlayerOwnedGear(m_playerOwnedGear);
            }
        }

    }
}
