/*
 * Sells the Wargear entries that have a nonzero cash price through the store singleton, then
 * grants their rewards into the saved player data. Start loads every Wargear from the rules.
 * LoadStore registers their names as products and routes transaction records into saved data.
 * PurchaseItem records the item in m_curItem along with the caller's callback.
 * StorePurchaseCallback then shows a result popup, sends the item by its first slot name to the
 * gold, ticket, creds or special handling, refreshes the player bar and consumes consumables.
 * Restores reapply only the non-consumable grants.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;
using TalviNia;
using TalviNia.Utility;
using PelreTor;

public class BRADALINInAppPurchaseUtility : Singleton<BRADALINInAppPurchaseUtility>
{
    /// <summary>
    /// Ticket caps granted by tickets_max40 and tickets_max20; the Mathf.Max calls keep any higher
    /// cap the player already has.
    /// </summary>
    const int MAX_40_TICKET_COUNT = 40;
    const int MAX_20_TICKER_COUNT = 20;
    /// <summary>
    /// Amounts granted by season_opener and season_open_sale: wax boosts added, premium currency
    /// added, and a floor for both ticket count and ticket cap.
    /// </summary>
    const int SEASON_OPENER_WAXES = 50;
    const int SEASON_OPENER_PREMIUM_CURRENCY = 250;
    const int SEASON_OPENER_TICKET_COUNT = 15;

    /// <summary>
    /// Only NotLoaded lets LoadStore proceed; StoreSetupComplete moves to Loaded, or back to
    /// NotLoaded when no products came back.
    /// </summary>
    private enum BRADALINStoreStatus
    {
        NotLoaded,
        Loading,
        Loaded,
    }

    public delegate void InAppStoreEvent(BRADALINInAppPurchaseUtility inAppUtility);

    /// <summary>
    /// Filled in Start; GetProductsList reads it, so a LoadStore call before Start registers an
    /// empty product list.
    /// </summary>
    private List<Wargear> wargear = new List<Wargear>();
    /// <summary>
    /// Raised after every store setup result, whether or not products were found; listeners check
    /// isLoaded to tell which.
    /// </summary>
    public InAppStoreEvent onSetupComplete;
    private BRADALINStoreStatus m_loaded;

    private StoreManager m_storeManager;
    /// <summary>
    /// Callback for the purchase in progress; SetupForTransactionRevalidation clears it, so a
    /// revalidated result falls back to resetting the inventory item state.
    /// </summary>
    private StoreManager.PurchaseProductCallback m_purchaseCallback;
    private StoreCallbacks.AllProductsRestoredCallback m_purchasesRestoredCallback;
    /// <summary>
    /// Item being rewarded; StorePurchaseCallback reads its slot, name, numUses, loc ids and icon,
    /// so it must be set before any store result arrives. Starting a second purchase before the
    /// first returns replaces it.
    /// </summary>
    private Wargear m_curItem;

    public bool isLoaded { get { return m_loaded == BRADALINStoreStatus.Loaded; } }

    /// <summary>
    /// The wargear list is loaded before LoadStore so the product list has entries.
    /// </summary>
    public void Start()
    {
        wargear = RulesManager.Instance().GetAllOfType<Wargear>();
        LoadStore();
    }
    public void LoadStore()
    {
        // After a successful setup, repeated calls return here; a zero-product setup resets the
        // state so a later call retries.
        if (m_loaded != BRADALINStoreStatus.NotLoaded)
        {
            return;
        }

        string[] productNameList = GetProductsList();

        StoreCallbacks storeCallbackObj = null;

        m_storeManager = StoreManager.Instance;

        // An existing GoogleStore component on the StoreManager object is reused; only a newly
        // added one gets its public key set.
        storeCallbackObj = Singleton<StoreManager>.Instance.GetComponent<GoogleStore>();
        if (storeCallbackObj == null)
        {
            storeCallbackObj = Singleton<StoreManager>.Instance.gameObject.AddComponent<GoogleStore>();
            ((GoogleStore)storeCallbackObj).SetPublicKey("YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY");
        }

        // The product names are registered with StoreSetupComplete as the completion handler, then
        // four transaction callbacks route persistence into saved data.
        StoreManager.Instance.Initialize(storeCallbackObj, productNameList, StoreSetupComplete);
        Singleton<StoreManager>.Instance.InitializeTransactionDataCallbacks(StoreTransactionData, UpdateTransactionData, SaveTransactionData, SetupForTransactionRevalidation);
    }

    /// <summary>
    /// This and the next two callbacks forward the store's transaction records to the saved
    /// StoredTransactionData: add a record, change a record's state by id, and request a save.
    /// </summary>
    void StoreTransactionData(StoredTransaction trans)
    {
        GameManager.Instance.SavedData.StoredTransactionData.AddTransaction(trans);
    }

    void UpdateTransactionData(string transactionId, StoredTransactionState newState)
    {
        GameManager.Instance.SavedData.StoredTransactionData.UpdateTransaction(transactionId, newState);
    }

    void SaveTransactionData()
    {
        GameManager.Instance.SavedData.StoredTransactionData.AttemptSave();
    }

    /// <summary>
    /// Run by the store before revalidating a transaction for itemId. It searches every category of
    /// the StoreScreenContext on the "ScreenContext" object for a Wargear with that name and makes
    /// it both m_curItem and the inventory's current item. The object and component must exist.
    /// </summary>
    void SetupForTransactionRevalidation(string itemId)
    {
        GameObject containerObject = GameObject.Find("ScreenContext");
        StoreScreenContext storeScreenContext = containerObject.GetComponent<StoreScreenContext>();

        bool found = false;
        //search all categories
        for (int i = 0, iMax = storeScreenContext.categoryInfo.Length; i < iMax; ++i)
        {
            Singleton<CommonInventoryManager>.Instance.SetCategory(i);
            List<Wargear> categoryWargearList = Singleton<CommonInventoryManager>.Instance.GetCategoryWargearList();
            // Walks index jMax from 0 up to the category count; the first name match wins and also
            // stops the outer category loop.
            for (int j = categoryWargearList.Count, jMax = 0; jMax < j; ++jMax)
            {
                Wargear curWargear = categoryWargearList[jMax];
                if (curWargear.name == itemId)
                {
                    m_curItem = curWargear;
                    Singleton<CommonInventoryManager>.Instance.SetCurrentItem(jMax);
                    found = true;
                    break;
                }
            }
            if (found)
            {
                break;
            }
        }
        // The revalidated result goes to StorePurchaseCallback; with no caller callback, that
        // method ends by setting the current inventory item back to Purchaseable. With no match,
        // m_curItem keeps its previous item.
        m_storeManager.SetPurchaseCallback(StorePurchaseCallback);
        m_purchaseCallback = null;
    }

    public void PurchaseItem(Wargear item, StoreManager.PurchaseProductCallback callback)
    {

        m_purchaseCallback = callback;
        m_curItem = item;

        // A consumable the store already holds in inventory is granted as Successful without a new
        // payment. When payments are unavailable, nothing happens and the callback is not invoked.
        if ((item.consumable) && (m_storeManager.HasProductInventory(item.name)))
        {
            StorePurchaseCallback(item.name, StoreManager.PurchaseState.Successful);
        }
        else
        {
            if (m_storeManager.CanMakePayments())
            {
                m_storeManager.PurchaseProduct(item.name, StorePurchaseCallback);
            }
        }
    }

    public void PurchaseItem(int id, StoreManager.PurchaseProductCallback callback)
    {
        // An unknown id returns without purchasing or calling the callback; the name overload
        // below behaves the same way.
        Wargear wargearItem = RulesManager.instance.GetByID<Wargear>(id);
        if (wargearItem != null)
        {
            PurchaseItem(wargearItem, callback);
        }
    }

    public void PurchaseItem(string itemName, StoreManager.PurchaseProductCallback callback)
    {
        Wargear wargearItem = RulesManager.instance.GetByName<Wargear>(itemName, true);
        if (wargearItem != null)
        {
            PurchaseItem(wargearItem, callback);
        }
    }

    public void RestorePurchases(StoreCallbacks.AllProductsRestoredCallback callback)
    {
        m_purchasesRestoredCallback = callback;
        // The store calls RestorePurchaseCallback for each restored product, then
        // PurchasesRestored with the overall state, which is forwarded to the stored callback.
        m_storeManager.RestoreAllProductPurchases(GetProductsList(), RestorePurchaseCallback, PurchasesRestored);
    }

    void StoreSetupComplete(int numProductsFound)
    {
        // A store reporting zero products leaves the utility NotLoaded and logs an error, but
        // listeners are still notified.
        if (numProductsFound == 0)
        {
            Debug.LogError("No products were retrieved from store");
            m_loaded = BRADALINStoreStatus.NotLoaded;
        }
        else
        {
            m_loaded = BRADALINStoreStatus.Loaded;
        }

        if (onSetupComplete != null)
        {
            onSetupComplete(this);
        }
    }

    /// <summary>
    /// Handles every purchase result, whether live, from inventory or revalidated. Successful and
    /// AlreadyOwned both grant rewards; they differ only in the popup title. Any other state shows
    /// a failure popup.
    /// </summary>
    void StorePurchaseCallback(string uniqueid, StoreManager.PurchaseState response)
    {
        if (response == StoreManager.PurchaseState.Successful ||
            response == StoreManager.PurchaseState.AlreadyOwned)
        {
            if (response == StoreManager.PurchaseState.AlreadyOwned)
            {
                PurchaseResultsPopup(LocManager.Instance.GetLocString("already_owned_id"), m_curItem.locName.id, m_curItem.locDescription.id, m_curItem.icon);
            }
            else
            {
                PurchaseResultsPopup(LocManager.Instance.GetLocString("purchase_id"), m_curItem.locName.id, m_curItem.locDescription.id, m_curItem.icon);
            }

            // A nonempty id that differs from m_curItem's name, ignoring case, is only logged; the
            // rewards still follow m_curItem.
            if (!string.IsNullOrEmpty(uniqueid) && !string.Equals(m_curItem.name, uniqueid, System.StringComparison.OrdinalIgnoreCase))
            {
                Debug.LogError("User switched item mid-transaction - should prevent this");
            }

            // Generate stuff based on what we got back from the store
            StoreManager.StoreProduct product = StoreManager.Instance.GetProductInfo(uniqueid);

            // Only the first slot's name decides the purchase type.
            if (m_curItem.slots[0].slot.Equals("GoldPurchase"))
            {
                PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;

                // Gold purchases add the item's numUses to premium currency; for example, numUses
                // 500 adds 500.
                player.premiumCurrency += m_curItem.numUses;
                player.numPurchases++;

                if (product != null)
                {
                    int amount = Mathf.FloorToInt(product.cost * 100f);
                    BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, m_curItem.name, product.cost);
                }

            }
            else
            {
                if (m_curItem.slots[0].slot.Equals("TicketsPurchase"))
                {
                    HandleTicketPurchase(m_curItem.name);
                }
                else if (m_curItem.slots[0].slot.Equals("CredsPurchase"))
                {
                    HandleCredsPurchase(m_curItem.name);
                }
                else if (m_curItem.slots[0].slot.Equals("SpecialPurchase"))
                {
                    HandleSpecialPurchase(m_curItem.name);
                    
                    // The season opener ids also set the purchased flag, and they repopulate the
                    // store list from index 0 when a CommonInventoryManager exists.
                    if (m_curItem.name == "season_opener" || m_curItem.name == "season_open_sale")
                    {
                        PlayerData openerPlayer = GameManager.Instance.SavedData.PersistentPlayerData;
                        openerPlayer.hasPurchasedSeasonOpener = true;

                        if (CommonInventoryManager.Exists)
                        {
                            List<CommonInventoryManager.ItemStatus> itemStatuses = CommonInventoryManager.Instance.GetCategoryItemStatuses();
                            int itemIndex = 0;
                            GameObject containerObject = GameObject.Find("ScreenContext");
                            StoreScreenContext storeScreenContext = containerObject.GetComponent<StoreScreenContext>();
                            storeScreenContext.PopulateItems(itemStatuses, itemIndex);
                        }
                    }
                }

                // Every non-gold purchase is counted here, including one whose slot matched none
                // of the three types.
                PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;
                player.numPurchases++;
                if (product != null)
                {
                    int amount = Mathf.FloorToInt(product.cost * 100f);
                    BRADALINAnalytics.CurrencyPurchase(Localytics.Instance, m_curItem.name, product.cost);
                }

            }

            SendSwrvePurchaseEvent(m_curItem);

            PlayerBarModule playerBar = ((Component)ModuleContext.GetModule("PlayerBar", true)).GetComponent<PlayerBarModule>();
            playerBar.AutoPopulate();

            // Consume this thingy
            if (m_curItem.consumable)
            {
                // Consumables are consumed after their reward is granted.
                m_storeManager.ConsumeProduct(m_curItem.name, StoreConsumeCallback);
            }
        }
        else
        {
            PurchaseResultsPopup(LocManager.Instance.GetLocString("transaction_failed_id"), m_curItem.locName.id, m_curItem.locDescription.id, m_curItem.icon);
        }

        // The caller receives the raw id and state. Without a caller, the current inventory item
        // is reset to Purchaseable.
        if (m_purchaseCallback != null)
        {
            m_purchaseCallback(uniqueid, response);
        }
        else
        {
            Singleton<CommonInventoryManager>.Instance.SetCurrentItemState(CommonInventoryManager.InventoryStates.Purchaseable);
        }
    }

    private void SendSwrvePurchaseEvent(Wargear item)
    {
    }

    void StoreConsumeCallback(string uniqueid, bool consumed)
    {
    }

    private bool ProcessConsumableTicketPurchase(string id)
    {
        PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;

        bool purchased = false;
        switch (id)
        {
            case "tickets_refill":
                {
                    // A refill sets tickets to the current cap, so a 20 cap with 3 tickets gives
                    // 20.
                    player.ticketCount = player.maxTicketCount;
                    purchased = true;
                    break;
                }
            default:
                {
                    break;
                }
        }
        return purchased;
    }

    private bool ProcessNonConsumableTicketPurchase(string id)
    {
        PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;

        bool purchased = false;
        switch (id)
        {
            case "tickets_max20":
                {
                    // Caps only rise: buying max20 with a cap of 40 keeps 40, and tickets are
                    // still refilled to the cap.
                    player.maxTicketCount = Mathf.Max(MAX_20_TICKER_COUNT, player.maxTicketCount);
                    player.ticketCount = player.maxTicketCount;

                    purchased = true;
                    break;
                }
            case "tickets_max40":
                {
                    player.maxTicketCount = Mathf.Max(MAX_40_TICKET_COUNT, player.maxTicketCount);
                    player.ticketCount = player.maxTicketCount;

                    purchased = true;
                    break;
                }
            default:
                {
                    break;
                }
        }
        return purchased;
    }

    private void HandleTicketPurchase(string id)
    {
        // Consumable ids are tried first; the non-consumable processor runs only if that finds no
        // match.
        if (!ProcessConsumableTicketPurchase(id) && !ProcessNonConsumableTicketPurchase(id))
        {
            Debug.LogError("There was no purchaseable type found for : " + id);
        }

        PlayerBarModule playerBar = ((Component)ModuleContext.GetModule("PlayerBar", true)).GetComponent<PlayerBarModule>();
        playerBar.AutoPopulate();

    }

    private bool ProcessConsumableCredsPurchase(string id)
    {
        PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;

        bool purchased = false;
        switch (id)
        {
            case "cred_s":
            case "cred_m":
            case "cred_l":
            case "cred_xl":
            // All five cred sizes add m_curItem.numUses to loot, so the amount comes from item
            // data, not from the id.
            case "cred_xxl":
                {
                    player.loot += m_curItem.numUses;
                    purchased = true;
                    break;
                }
            default:
                {
                    break;
                }
        }
        return purchased;
    }

    private void HandleCredsPurchase(string id)
    {
        if (!ProcessConsumableCredsPurchase(id))
        {
            Debug.LogError("There was no purchaseable type found for : " + id);
        }

        PlayerBarModule playerBar = ((Component)ModuleContext.GetModule("PlayerBar", true)).GetComponent<PlayerBarModule>();
        playerBar.AutoPopulate();

    }

    private bool ProcessConsumableSpecialPurchase(string id)
    {
        PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;

        bool purchased = false;
        switch (id)
        {
            case "ullr_3_summons":
                {
                    player.ModifyUllrs(m_curItem.numUses);
                    purchased = true;
                    break;
                }
            case "season_open_sale":
            case "season_opener":
                {
                    // For example, 8 tickets become 15, and ProcessNonConsumableSpecialPurchase
                    // then raises a cap of 10 to 15.
                    player.boosts["w"].Num += SEASON_OPENER_WAXES;
                    player.premiumCurrency += SEASON_OPENER_PREMIUM_CURRENCY;
                    player.ticketCount = Mathf.Max(SEASON_OPENER_TICKET_COUNT, player.ticketCount);

                    purchased = true;
                    break;
                }
            default:
                {
                    break;
                }
        }
        return purchased;
    }

    private bool ProcessNonConsumableSpecialPurchase(string id)
    {
        PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;

        bool purchased = false;
        switch (id)
        {
            case "season_open_sale":
            case "season_opener":
                {
                    player.maxTicketCount = Mathf.Max(SEASON_OPENER_TICKET_COUNT, player.maxTicketCount);

                    purchased = true;
                    break;
                }
            case "freeride_prime":
                {
                    // Sets the fp boost to 1 rather than adding, so repeat grants do not stack.
                    player.boosts["fp"].Num = 1;
                    purchased = true;
                    break;
                }
            default:
                {
                    break;
                }
        }
        return purchased;
    }

    private void HandleSpecialPurchase(string id)
    {
        bool idProcessed = false;

        // Both processors run without short-circuiting, because the season opener ids carry both a
        // consumable and a non-consumable grant.
        if (ProcessConsumableSpecialPurchase(id))
        {
            idProcessed = true;
        }

        if (ProcessNonConsumableSpecialPurchase(id))
        {
            idProcessed = true;
        }
        
        if (!idProcessed)
        {
            Debug.Log("Is there a new special purchaseble type : " + id);
        }

        PlayerBarModule playerBar = ((Component)ModuleContext.GetModule("PlayerBar", true)).GetComponent<PlayerBarModule>();
        playerBar.AutoPopulate();
    }

    private void PurchaseResultsPopup(string title, string description, string extrainfo, string icon)
    {
        // The title arrives already localized, while description and extrainfo are loc ids
        // resolved here.
        string descriptionString = LocManager.Instance.GetLocString(description);
        string extraString = LocManager.Instance.GetLocString(extrainfo);

        PopupManager.PopupInfo newPopupInfo = new PopupManager.PopupInfo(
            "store_confirmation",
            title,                              // Popup Title
            descriptionString,
            extraString,
            string.Empty,                       // Localized Resolve Button Text
            string.Empty,                       // Localized Reject Button Text
            100,                               // Button Resolve Event Timeout
            100,                               // Button Reject Event Timeout
            false,                            // Should we show Cancel?
            false,
            false,
            3.0f,                              // Rollover Delay
            -1.0f,                              // Max Duration Before Timeout
            string.Empty,
            "loc_id",                           // Location Key ("loc_id" or "loc_path")
            PopupManager.ButtonsEnabled.NONE, icon, (Rules.Popup)null);

        TalviNia.PopupManager.Instance.RequestPopup(newPopupInfo);
    }


    void RestorePurchaseCallback(string uniqueid, StoreManager.PurchaseState response)
    {
        // Restores apply only the non-consumable ticket and special grants; an id that neither
        // recognizes leaves player data unchanged.
        ProcessNonConsumableTicketPurchase(uniqueid);
        ProcessNonConsumableSpecialPurchase(uniqueid);

        PlayerBarModule playerBar = ((Component)ModuleContext.GetModule("PlayerBar", true)).GetComponent<PlayerBarModule>();
        playerBar.AutoPopulate();

        Debug.LogError("What type of purchase are we trying to restore: " + uniqueid);
    }



    void PurchasesRestored(StoreManager.PurchaseState state)
    {
        m_purchasesRestoredCallback(state);
    }

    /// <summary>
    /// Product ids are the names of Wargear with a nonzero cashprice, in the rules' order.
    /// </summary>
    string[] GetProductsList()
    {
        List<string> productNameList = new List<string>();
        foreach (Wargear item in wargear)
        {
            if (item.cashprice != 0)
            {
                productNameList.Add(item.name);
            }
        }
        return productNameList.ToArray();
    }
}
