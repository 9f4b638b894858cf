/// <summary>
/// Stored transaction states: in progress, succeeded, failed or restored.
/// </summary>
public enum StoredTransactionState
{
	InProgress,
	Succeeded,
	Failed,
	Restored
}
