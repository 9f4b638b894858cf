/// <summary>
/// One store purchase as kept in Transactions.dat.
/// </summary>
public class StoredTransaction
{
	/// <summary>
	/// StoreManager.PurchaseProduct sets this to the product id, the same key it later uses to
	/// report Failed or Succeeded.
	/// </summary>
	public string transactionId;
	/// <summary>
	/// Empty when StoreManager.PurchaseProduct first records the purchase as InProgress.
	/// </summary>
	public string receipt;
	public string itemId;
	public string provider;
	public StoredTransactionState state;

	public StoredTransaction(string transactionId, string receipt, string itemId, string provider, StoredTransactionState state)
	{
		this.transactionId = transactionId;
		this.receipt = receipt;
		this.itemId = itemId;
		this.provider = provider;
		this.state = state;
	}
}
