namespace Rules
{
    /// <summary>
    /// Sort order for results; NONE keeps the order found.
    /// </summary>
    public enum SortComparison
    {
       NONE, //no sorting
	   GT,		//greatest first
       LT		//least first
    }
}
