// Stands in for Prime31 Google In-App Billing: billing answers unpaid; only a test may arm one purchase to succeed.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class GoogleIAB
{
	static string s_armedProductId;

	// For tests only: the next purchase of this product succeeds, once.
	public static void armTestPurchase(string productId)
	{
		s_armedProductId = productId;
	}

	public static void init(string publicKey)
	{
		// The key is ignored and billing is always reported as supported, whereas the plugin
		// connects to Google Play billing and may report it unsupported.
		GoogleIABManager.Raise(delegate { GoogleIABManager.billingSupported(); });
	}

	/// <summary>
	/// This does nothing here, whereas in the plugin it switches the check of purchase signatures
	/// on or off.
	/// </summary>
	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	// The products asked for that the game's store listing has (Prime31/products.csv beside the binaries: id, price);
	// only what a test bought is owned.
	public static void queryInventory(string[] skus)
	{
		List<GooglePurchase> owned = new List<GooglePurchase>(GoogleIABManager.s_owned);
		List<GoogleSkuInfo> listed = new List<GoogleSkuInfo>();
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Prime31", "products.csv")))
		{
			string[] fields = line.Split(',');
			if (Array.IndexOf(skus, fields[0]) >= 0)
			{
				GoogleSkuInfo info = new GoogleSkuInfo();
				info.productId = fields[0];
				info.price = fields[1];
				listed.Add(info);
			}
		}
		GoogleIABManager.Raise(delegate { GoogleIABManager.queryInventorySucceeded(owned, listed); });
	}

	public static void purchaseProduct(string sku)
	{
		if (s_armedProductId == null || !string.Equals(s_armedProductId, sku, StringComparison.OrdinalIgnoreCase))
		{
			Debug.Log("GoogleIAB: purchase of " + sku + " refused");
			GoogleIABManager.Raise(delegate { GoogleIABManager.purchaseFailed("unavailable", -1); });
			return;
		}
		s_armedProductId = null;
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		purchase.purchaseToken = "test-" + sku;
		GoogleIABManager.s_owned.Add(purchase);
		string json = "{\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + purchase.purchaseToken + "\"}";
		GoogleIABManager.Raise(delegate
		{
			GoogleIABManager.purchaseCompleteAwaitingVerification(json, "");
			GoogleIABManager.purchaseSucceeded(purchase);
		});
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = GoogleIABManager.s_owned.Find(delegate(GooglePurchase p) { return p.productId == sku; });
		if (purchase == null)
		{
			GoogleIABManager.Raise(delegate { GoogleIABManager.consumePurchaseFailed(sku + " is not owned"); });
			return;
		}
		GoogleIABManager.s_owned.Remove(purchase);
		GoogleIABManager.Raise(delegate { GoogleIABManager.consumePurchaseSucceeded(purchase); });
	}
}

public class GooglePurchase
{
	public string productId;
	public string purchaseToken;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;

	public override string ToString()
	{
		return "<GoogleSkuInfo> productId: " + productId + ", price: " + price;
	}
}
