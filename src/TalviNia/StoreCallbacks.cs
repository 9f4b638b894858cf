using System.Collections.Generic;
using UnityEngine;

namespace TalviNia
{
	/// <summary>
	/// A platform store behind StoreManager. Answers come back through the delegates, on a later
	/// frame when the platform answers later.
	/// </summary>
	public abstract class StoreCallbacks : MonoBehaviour
	{
		public delegate void RequestProductInfoCallback(List<StoreManager.StoreProduct> products);
		public delegate void PurchaseProductCallback(string uniqueid, StoreManager.PurchaseState state);
		public delegate void ConsumeProductCallback(string uniqueid, bool consumed);
		public delegate void AllProductsRestoredCallback(StoreManager.PurchaseState state);
		public delegate void SetupForRevalidationCallback(string itemId);
		public delegate void RevalidationCompleteCallback();
		public delegate void StoreTransactionDataCallback(StoredTransaction transaction);
		public delegate void UpdateTransactionDataCallback(string transactionId, StoredTransactionState state);
		public delegate void SaveTransactionDataCallback();

		public abstract void Initialize();
		public abstract void Destroy();
		public abstract bool CanMakePayments();
		public abstract bool HasProductInventory(string productID);
		public abstract void RequestProductInfo(string[] productIdentifiers, RequestProductInfoCallback callback);
		public abstract void PurchaseProduct(string uniqueid, PurchaseProductCallback callback);
		public abstract void ConsumeProduct(string uniqueid, ConsumeProductCallback callback);
		public abstract void RestoreAllPurchases(string[] productIdentifiers, PurchaseProductCallback callback, AllProductsRestoredCallback callback2);
		public abstract string GetPaymentProvider();

		/// <summary>
		/// The plugin goes with its object.
		/// </summary>
		void OnDestroy()
		{
			Destroy();
		}

		public virtual void InitializeTransactionDataCallbacks(StoreTransactionDataCallback storeCallback, UpdateTransactionDataCallback updateCallback, SaveTransactionDataCallback saveCallback, SetupForRevalidationCallback revalidationCallback)
		{
		}

		/// <summary>
		/// A store that keeps no receipts has nothing to check again, so it is done at once.
		/// </summary>
		public virtual void RevalidateTransaction(StoredTransaction trans, RevalidationCompleteCallback callback)
		{
			callback();
		}

		public virtual void SetPurchaseCallback(PurchaseProductCallback callback)
		{
		}
	}
}
