using System.Collections.Generic;
using UnityEngine;

namespace TalviNia
{
	/// <summary>
	/// Front of the platform store. It caches the product list and records every purchase it
	/// passes on (in progress, then finished) through the transaction callbacks.
	/// </summary>
	public class StoreManager : Singleton<StoreManager>
	{
		public delegate void PurchaseProductCallback(string uniqueid, PurchaseState state);
		public delegate void ProductsInitializedCallback(int numProductsFound);

		/// <summary>
		/// The stores report Successful; Purchased is the same state under the name the screens
		/// test.
		/// </summary>
		public enum PurchaseState
		{
			Successful,
			AlreadyOwned,
			Failed,
			Purchased = Successful,
		}

		public class StoreProduct
		{
			public string identifier;
			/// <summary>
			/// The price as the store displays it, e.g. "$0.99".
			/// </summary>
			public string price;
			public float cost;
			public string currencyCode;
		}

		StoreCallbacks m_store;
		List<StoreProduct> m_products = new List<StoreProduct>();

		StoreCallbacks.StoreTransactionDataCallback m_storeTransaction;
		StoreCallbacks.UpdateTransactionDataCallback m_updateTransaction;
		StoreCallbacks.SaveTransactionDataCallback m_saveTransactions;

		public void Initialize(StoreCallbacks store, string[] productIds, ProductsInitializedCallback callback)
		{
			m_store = store;
			m_store.Initialize();
			m_store.RequestProductInfo(productIds, delegate(List<StoreProduct> products)
			{
				if (products != null)
				{
					m_products = products;
				}
				callback(products == null ? 0 : products.Count);
			});
		}

		public void InitializeTransactionDataCallbacks(StoreCallbacks.StoreTransactionDataCallback storeCallback, StoreCallbacks.UpdateTransactionDataCallback updateCallback, StoreCallbacks.SaveTransactionDataCallback saveCallback, StoreCallbacks.SetupForRevalidationCallback revalidationCallback)
		{
			m_storeTransaction = storeCallback;
			m_updateTransaction = updateCallback;
			m_saveTransactions = saveCallback;
			m_store.InitializeTransactionDataCallbacks(storeCallback, updateCallback, saveCallback, revalidationCallback);
		}

		public bool CanMakePayments()
		{
			return m_store.CanMakePayments();
		}

		public bool HasProductInventory(string productId)
		{
			return m_store.HasProductInventory(productId);
		}

		/// <summary>
		/// The purchase is saved as in progress before the store is asked, so one cut short is
		/// found by TransactionData.CheckForUnfinishedTransactions on the next visit.
		/// </summary>
		public void PurchaseProduct(string productId, PurchaseProductCallback callback)
		{
			m_storeTransaction(new StoredTransaction(productId, string.Empty, productId, m_store.GetPaymentProvider(), StoredTransactionState.InProgress));
			m_saveTransactions();

			m_store.PurchaseProduct(productId, delegate(string uniqueid, PurchaseState state)
			{
				m_updateTransaction(productId, state == PurchaseState.Failed ? StoredTransactionState.Failed : StoredTransactionState.Succeeded);
				m_saveTransactions();
				callback(uniqueid, state);
			});
		}

		public void ConsumeProduct(string productId, StoreCallbacks.ConsumeProductCallback callback)
		{
			m_store.ConsumeProduct(productId, callback);
		}

		public void RestoreAllProductPurchases(string[] productIds, PurchaseProductCallback callback, StoreCallbacks.AllProductsRestoredCallback allRestoredCallback)
		{
			m_store.RestoreAllPurchases(productIds, delegate(string uniqueid, PurchaseState state) { callback(uniqueid, state); }, allRestoredCallback);
		}

		public void SetPurchaseCallback(PurchaseProductCallback callback)
		{
			m_store.SetPurchaseCallback(delegate(string uniqueid, PurchaseState state) { callback(uniqueid, state); });
		}

		public void RevalidateTransaction(StoredTransaction transaction, StoreCallbacks.RevalidationCompleteCallback callback)
		{
			m_store.RevalidateTransaction(transaction, callback);
		}

		/// <summary>
		/// Stores list their ids in lower case, so the lookup ignores case. Null when the store
		/// did not return the product.
		/// </summary>
		public StoreProduct GetProductInfo(string productId)
		{
			return m_products.Find(p => string.Equals(p.identifier, productId, System.StringComparison.OrdinalIgnoreCase));
		}
	}
}
