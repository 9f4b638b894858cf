using System;
using System.Collections.Generic;
using TalviNia;

/// <summary>
/// The store purchases of this device, saved to Transactions.dat whenever one changes.
/// </summary>
public class TransactionData : PersistenceManager.IPersistentDataObject
{
	public List<StoredTransaction> transactions = new List<StoredTransaction>();

	bool m_dirty = false;

	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> dict = data as Dictionary<string, object>;
		if (dict != null && dict.ContainsKey("transactions"))
		{
			foreach (object o in (object[])dict["transactions"])
			{
				Dictionary<string, object> t = (Dictionary<string, object>)o;
				StoredTransactionState state = (StoredTransactionState)Enum.Parse(typeof(StoredTransactionState), Convert.ToString(t["state"]));
				transactions.Add(new StoredTransaction(t["transactionId"] as string, t["receipt"] as string, t["itemId"] as string, t["provider"] as string, state));
			}
		}
	}

	public void AddTransaction(StoredTransaction transaction)
	{
		transactions.Add(transaction);
		m_dirty = true;
	}

	/// <summary>
	/// Changes the latest record of that id; an id can repeat when an item is bought again.
	/// </summary>
	public void UpdateTransaction(string transactionId, StoredTransactionState state)
	{
		StoredTransaction transaction = transactions.FindLast(t => t.transactionId == transactionId);
		if (transaction != null)
		{
			transaction.state = state;
			m_dirty = true;
		}
	}

	public void AttemptSave()
	{
		if (m_dirty)
		{
			PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + "Transactions.dat", this);
			m_dirty = false;
		}
	}

	/// <summary>
	/// A purchase still in progress here was cut short (the game stopped before the store
	/// answered). Nothing was granted for it and it is not bought again: it is marked Failed, so
	/// the caller's loop ends, and handed to the store to check; onDone follows.
	/// </summary>
	public bool CheckForUnfinishedTransactions(StoreCallbacks.RevalidationCompleteCallback onDone)
	{
		StoredTransaction transaction = transactions.Find(t => t.state == StoredTransactionState.InProgress);
		if (transaction == null)
		{
			return false;
		}
		transaction.state = StoredTransactionState.Failed;
		m_dirty = true;
		AttemptSave();
		StoreManager.Instance.RevalidateTransaction(transaction, onDone);
		return true;
	}
}
