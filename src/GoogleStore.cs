/*
 * Connects a Google Play billing plugin to the StoreCallbacks interface. Initialize creates the
 * plugin manager when the scene has none and, only if SetPublicKey gave a key, subscribes to the
 * plugin's events and starts billing. Each public request stores its caller's callback in a field
 * and calls the plugin, and the event handlers later invoke that stored callback, so one pending
 * callback per kind is kept. The inventory is queried once, and its cached purchases and sku infos
 * answer later product and restore requests directly. Purchases the client reports are sent to the
 * online server, whose reply decides the result passed to the purchase callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using TalviNia;

public class GoogleStore : StoreCallbacks
{

    /// <summary>
    /// Stored by RequestProductInfo and called by both inventory query handlers; a newer request
    /// replaces it.
    /// </summary>
    RequestProductInfoCallback productInfoCallback;
    PurchaseProductCallback purchaseProductCallback;
    ConsumeProductCallback consumeProductCallback;
    AllProductsRestoredCallback allProductsRestoredCallback;

    /// <summary>
    /// Product id of the latest purchase the client reported, read again when the server
    /// confirmation arrives.
    /// </summary>
    string mProductIdCache;

    /// <summary>
    /// Set true only by billingSupportedCallback; once true, SetPublicKey no longer changes the
    /// key.
    /// </summary>
    bool m_bBillingIsSupported = false;
    string m_publicKey = null;
    /// <summary>
    /// Null until the first successful inventory query; HasProductInventory and consumeSucceeded
    /// read it without a null check.
    /// </summary>
    private List<GooglePurchase> m_purchases;
    private List<GoogleSkuInfo> m_skuInfos;

    private List<StoreManager.StoreProduct> m_products;

    public GoogleStore() :
        base()
    { }

    //Events when the plugin is ready
    private void RegisterCallbacks()
    {
        // Listen for all possible events
        GoogleIABManager.billingSupportedEvent += billingSupportedCallback;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedCallback;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededCallback;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedCallback;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseSucceededAccordingToClient;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += purchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += consumeSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent += consumeFailed;
    }

    private void RemoveCallbacks()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedCallback;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedCallback;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededCallback;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedCallback;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseSucceededAccordingToClient;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumeSucceeded;
        GoogleIABManager.consumePurchaseFailedEvent -= consumeFailed;
    }


    public override void Initialize()
    {
        //Check if the IABManager is in the scene, if not, add it, and initialize prime 31 comms
        if (GameObject.FindObjectOfType(typeof(GoogleIABManager)) == null)
        {
            Prime31.AbstractManager.initialize(typeof(GoogleIABManager));

            // Without a key from SetPublicKey, no events are subscribed and billing never starts,
            // so CanMakePayments stays false.
            if (m_publicKey != null)
            {
                RegisterCallbacks();

                GoogleIAB.init(m_publicKey);
                // Purchase signatures are not verified by the plugin; the purchase data is sent to
                // the online server in purchaseSucceededAccordingToClient.
                GoogleIAB.setAutoVerifySignatures(false);
            }
        }
    }

    //Event to destroy the plugin
    public override void Destroy()
    {
        // Removing a handler that was never added to a C# event has no effect, so this is harmless
        // even if Initialize skipped subscribing.
        RemoveCallbacks();
    }

    //Event to tell if the player can make iap payments or not
    public override bool CanMakePayments()
    {
        return m_bBillingIsSupported;
    }

    //Event to request a product
    public override void RequestProductInfo(string[] productIdentifiers, RequestProductInfoCallback callback)
    {
        productInfoCallback = callback;

        // With a cached inventory the answer is given synchronously; otherwise it arrives through
        // queryInventorySucceededCallback or queryInventoryFailedCallback.
        if (!queryInventory(productIdentifiers))
        {
            // A new product list is built each time, so currency and cost changes that the server
            // confirmation wrote into m_products are not in it.
            productInfoCallback(skuInfoToProductInfo(m_skuInfos));
        }
    }

    //Event to request and buy a product
    public override void PurchaseProduct(string uniqueid, PurchaseProductCallback callback)
    {
        purchaseProductCallback = callback;
        // Lowercased, like the ids in queryInventory and HasProductInventory.
        GoogleIAB.purchaseProduct(uniqueid.ToLower());
    }

    //Event to consume a product
    public override void ConsumeProduct(string uniqueid, ConsumeProductCallback callback)
    {
        consumeProductCallback = callback;
        GoogleIAB.consumeProduct(uniqueid.ToLower());
    }

    //Event to request a previous transaction by a specific user.
    public override void RestoreAllPurchases(string[] productIdentifiers, PurchaseProductCallback callback, AllProductsRestoredCallback allProductsRestoredCB)
    {
        purchaseProductCallback = callback;
        allProductsRestoredCallback = allProductsRestoredCB;
        // On the cached path success is reported at once; if a query starts, its result goes to
        // productInfoCallback and not to allProductsRestoredCallback.
        if (!queryInventory(productIdentifiers))
        {
            allProductsRestoredCallback(StoreManager.PurchaseState.Successful);
        }
    }

    public override string GetPaymentProvider()
    {
        return "GoogleStore";
    }

    public override bool HasProductInventory(string productId)
    {
        productId = productId.ToLower();

        // Compares the lowercased id exactly against each cached purchase, scanning from the end.
        for (int i = m_purchases.Count - 1; i > -1; --i)
        {
            if (m_purchases[i].productId == productId)
            {
                return true;
            }
        }

        return false;
    }

    //Public function to set the google public key
    public void SetPublicKey(string publicKey)
    {
        if (!m_bBillingIsSupported)
        {
            m_publicKey = publicKey;
        }
    }

    private bool queryInventory(string[] productIdentifiers)
    {
        // Returns false when both lists are already cached, meaning no query was started.
        if (m_purchases != null && m_skuInfos != null)
        {
            return false;
        }

        for (int i = productIdentifiers.Length - 1; i > -1; --i)
        {
            // Lowercases the ids in place, so the caller's array is changed too.
            productIdentifiers[i] = productIdentifiers[i].ToLower();
        }

        GoogleIAB.queryInventory(productIdentifiers);

        return true;
    }

    // Called when the billing has been verified as working
    private void billingSupportedCallback()
    {
        m_bBillingIsSupported = true;

        Singleton<BRADALINInAppPurchaseUtility>.Instance.LoadStore();
    }

    // Called when billing is not supported
    private void billingNotSupportedCallback(string reason)
    {
    }

    private void queryInventorySucceededCallback(List<GooglePurchase> purchases, List<GoogleSkuInfo> skuInfos)
    {
        m_purchases = purchases;

        m_skuInfos = skuInfos;
        // Kept so that handleServerPurchaseConfirmation can update currency and cost for a product
        // once it has been bought.
        m_products = skuInfoToProductInfo(m_skuInfos);
        productInfoCallback(m_products);
    }

    private void queryInventoryFailedCallback(string reason)
    {
        // Reports null on failure, so callers have to handle a null product list.
        productInfoCallback(null);
    }

    private void purchaseSucceeded(GooglePurchase purchase)
    {
    }

    private void purchaseSucceededAccordingToClient(string purchaseDataJson, string signature)
    {
        Dictionary<string, string> purchaseData = Prime31.Json.decode<Dictionary<string, string>>(purchaseDataJson);
        // The dictionary indexer throws KeyNotFoundException if "productId" or "purchaseToken" is
        // missing from the JSON.
        mProductIdCache = purchaseData["productId"];
        string token = purchaseData["purchaseToken"];
        Singleton<OnlineManager>.Instance.ConfirmGooglePurchase(mProductIdCache, token, handleServerPurchaseConfirmation);
    }

    private void handleServerPurchaseConfirmation(object response, int error)
    {
        // The error code is not examined; a null response invokes no purchase callback at all.
        Dictionary<string, object> purchaseResponse = (Dictionary<string, object>) response;
        
        if (purchaseResponse != null)
        {
            // Requires m_products from a successful query; every matching entry is updated, since
            // the loop does not stop at the first match.
            if (purchaseResponse.ContainsKey("CurrencyCode") && purchaseResponse.ContainsKey("CurrencyValue"))
            {
                // Find the cached product which was looked up in the store, and update it with info from the purchase
                for (int i = m_products.Count - 1; i > -1; --i)
                {
                    if (m_products[i].identifier == mProductIdCache)
                    {
                        m_products[i].currencyCode = (string)purchaseResponse["CurrencyCode"];
                        m_products[i].cost = Convert.ToSingle(purchaseResponse["CurrencyValue"]);
                    }
                }
            }

            // Success only when "result" converts to 1; e.g. a result of 0 or a missing key
            // reports Failed.
            if (purchaseResponse.ContainsKey("result") && Convert.ToInt32(purchaseResponse["result"]) == 1)
            {
                purchaseProductCallback(mProductIdCache, StoreManager.PurchaseState.Successful);
            }
            else
            {
                purchaseProductCallback(mProductIdCache, StoreManager.PurchaseState.Failed);
            }
        }
    }


    private void purchaseFailed(string reason, int errorCode)
    {
        // Decided by a substring of the plugin's reason text; both outcomes pass an empty product
        // id.
        if (reason.Contains("Item Already Owned"))
        {
            purchaseProductCallback(string.Empty, StoreManager.PurchaseState.AlreadyOwned);
        }
        else
        {
            purchaseProductCallback(string.Empty, StoreManager.PurchaseState.Failed);
        }
    }

    private void consumeSucceeded(GooglePurchase purchase)
    {
        // The callback runs before the cache changes; only the last matching purchase is removed,
        // one per event.
        consumeProductCallback(purchase.productId, true);

        for (int i = m_purchases.Count - 1; i > -1; --i)
        {
            if (m_purchases[i].productId == purchase.productId )
            {
                m_purchases.RemoveAt(i);
                break;
            }
        }
    }

    private void consumeFailed(string reason)
    {
        consumeProductCallback(string.Empty, false);
    }

    private List<StoreManager.StoreProduct> skuInfoToProductInfo(List<GoogleSkuInfo> skuInfos)
    {
        List<StoreManager.StoreProduct> products = new List<StoreManager.StoreProduct>();

        foreach (GoogleSkuInfo skuInfo in skuInfos)
        {
            Debug.Log(skuInfo.ToString() + "\n");

            StoreManager.StoreProduct product = new StoreManager.StoreProduct();

            product.identifier = skuInfo.productId;
            product.price = skuInfo.price;
            product.cost = parsePriceToFloat(skuInfo.price);
            // The currency code is fixed, whatever currency the sku's price string shows.
            product.currencyCode = "USD";

            products.Add(product);
        }

        return products;
    }

	/// <summary>
	/// Turns a localised price string into a float; e.g. "$4.99" becomes 4.99, "4,99 €" becomes
	/// "4,99" and then 4.99, and "1,234" keeps its comma and parses as 1234, because the comma is
	/// read as a group separator.
	/// </summary>
	private float parsePriceToFloat(string price)
	{
		// Filter out all non number and '.'/',' characters
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("[^\\d\\.\\,]");
		// Removes everything except digits, '.' and ',', such as currency symbols and spaces.
		string priceNumber = regex.Replace(price, string.Empty);

		// Filter commas into '.'
		int lastComma = priceNumber.LastIndexOf(',');
		if (lastComma != -1)
		{
			int length = priceNumber.Length - 1 - lastComma;
			// A last comma followed by exactly two digits is taken as the decimal separator.
			if (length == 2)
			{
				char [] charArray = priceNumber.ToCharArray();
				charArray[lastComma] = '.';
				priceNumber = new string(charArray);
			}
		}

		// The invariant culture makes '.' the decimal point whatever the device locale is.
		return float.Parse(priceNumber, System.Globalization.CultureInfo.InvariantCulture);
	}
}
