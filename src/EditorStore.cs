/*
 * Simulates a store inside the editor, with no real billing. Products are built from Wargear rules
 * that have a cash price, and product and purchase requests are answered by coroutines after a 2.5
 * second delay. Each purchase records an InProgress stored transaction at once and saves it. The
 * coroutine then reports success, or, when a debug flag is set, fails about half the time and
 * marks the transaction Failed. RevalidateTransaction must come before SetPurchaseCallback, which
 * re-buys the item it remembered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TalviNia;

using Rules;

public class EditorStore : StoreCallbacks
{
    /// <summary>
    /// Deadline in Time.time seconds shared by every pending FakeWait, so a second
    /// RequestProductInfo call also delays coroutines already waiting.
    /// </summary>
    float m_WaitTime = 0.0f;
    /// <summary>
    /// Deadline shared by every pending FakePurchase, in the same way as m_WaitTime.
    /// </summary>
    float m_purchaseTime = 0.0f;

    /// <summary>
    /// Set only by InitializeTransactionDataCallbacks, and called by RevalidateTransaction without
    /// a null check, so that initialisation has to happen first.
    /// </summary>
    SetupForRevalidationCallback setupForRevalidationCallback = null;
    RevalidationCompleteCallback revalidationCompleteCallback = null;

    /// <summary>
    /// Item id remembered by RevalidateTransaction and bought again by SetPurchaseCallback.
    /// </summary>
    string validatingItemId;

    public EditorStore() :
        base()
    { }

    //Events when the plugin is ready
    public override void Initialize()
    { }

    //Event to destroy the plugin
    public override void Destroy()
    { }

    //Event to tell if the player can make iap payments or not
    public override bool CanMakePayments()
    {
        return true;
    }

    public override bool HasProductInventory(string productID)
    {
        return false;
    }

    //Event to request a product
    public override void RequestProductInfo(string[] productIdentifiers, RequestProductInfoCallback callback)
    {
        List<Wargear> itemList = RulesManager.Instance().GetAllOfType<Wargear>();
        List<StoreManager.StoreProduct> productInfoList = new List<StoreManager.StoreProduct>();

        foreach (Wargear item in itemList)
        {
            // Only Wargear with a nonzero cashprice becomes a product; e.g. cashprice 4.99 gives
            // the lowercased name as identifier, cost 4.99 and price "$4.99".
            if (item.cashprice != 0.0f)
            {
                StoreManager.StoreProduct productInfo = new StoreManager.StoreProduct();

                productInfo.identifier = item.name.ToLower();
                productInfo.cost = item.cashprice;
                productInfo.price = "$" + item.cashprice.ToString();
                productInfo.currencyCode = "SIM";

                productInfoList.Add(productInfo);
            }
        }

        m_WaitTime = Time.time + 2.5f;

        StartCoroutine(FakeWait(callback, productInfoList));
    }

    public IEnumerator FakeWait(RequestProductInfoCallback callback, List<StoreManager.StoreProduct> products)
    {

        // Polls once per frame until the shared deadline has passed.
        while (Time.time < m_WaitTime)
        {
            yield return new WaitForEndOfFrame();
        }

        callback(products);

        yield return null;
    }

    //Event to request and buy a product
    public override void PurchaseProduct(string uniqueid, PurchaseProductCallback callback)
    {
        m_purchaseTime = Time.time + 2.5f;

        // The coroutine yields on its first step because the deadline is 2.5 s ahead, so the
        // transaction below is stored before any callback runs.
        StartCoroutine(FakePurchase(uniqueid, callback));

        StoredTransaction transaction = new StoredTransaction(uniqueid, string.Empty, uniqueid, string.Empty, StoredTransactionState.InProgress);
        GameManager.Instance.SavedData.StoredTransactionData.AddTransaction(transaction);
        GameManager.Instance.SavedData.StoredTransactionData.AttemptSave();
    }

    public IEnumerator FakePurchase(string uniqueid, PurchaseProductCallback callback)
    {
        while (Time.time < m_purchaseTime)
        {
            yield return new WaitForEndOfFrame();
        }

        bool purchaseHasFailed = false;
        // Only with the debug flag set can a purchase fail; Range(0, 1) > 0.5 makes that happen
        // about half the time.
        if (GameManager.Instance.m_debug.debugEditorStorePurchaseFail && UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f)
        {
            purchaseHasFailed = true;
        }

        if (purchaseHasFailed)
        {
            callback(uniqueid, StoreManager.PurchaseState.Failed);
            GameManager.Instance.SavedData.StoredTransactionData.UpdateTransaction(uniqueid, StoredTransactionState.Failed);
        }
        else
        {
            // On success the stored transaction is not updated here and keeps its InProgress
            // state.
            callback(uniqueid, StoreManager.PurchaseState.Successful);
        }

        GameManager.Instance.SavedData.StoredTransactionData.AttemptSave();

        yield return null;
    }

    //Event to consume a product
    public override void ConsumeProduct(string uniqueid, ConsumeProductCallback callback)
    {
        // Consumption succeeds immediately.
        callback(uniqueid, true);
    }

    //Event to request a previous transaction by a specific user.
    public override void RestoreAllPurchases(string[] productIdentifiers, PurchaseProductCallback callback, AllProductsRestoredCallback callback2)
    {
        // Reports a single success with an empty id; callback2 is not invoked.
        callback(string.Empty, StoreManager.PurchaseState.Successful);
    }

    public override string GetPaymentProvider()
    {
        return "UnityEditor";
    }

    public override void InitializeTransactionDataCallbacks(StoreTransactionDataCallback storeCallback, UpdateTransactionDataCallback updateCallback, SaveTransactionDataCallback saveCallback, SetupForRevalidationCallback revalidationCallback)
    {
        // Only the revalidation setup callback is kept; the other three are ignored.
        setupForRevalidationCallback = revalidationCallback;
    }

    public override void RevalidateTransaction(StoredTransaction trans, RevalidationCompleteCallback callback)
    {
        Debug.Log("Found an unfinished transaction! Revalidating...");

        validatingItemId = trans.itemId;
        setupForRevalidationCallback(trans.itemId);

        revalidationCompleteCallback = callback;
    }

    public override void SetPurchaseCallback(PurchaseProductCallback callback)
    {
        // Needs RevalidateTransaction to have set validatingItemId; the completion callback then
        // fires at once, before the 2.5 s purchase delay has run out.
        PurchaseProduct(validatingItemId, callback);

        if (revalidationCompleteCallback != null)
        {
            revalidationCompleteCallback();
        }
    }
}
