namespace Rules
{
	/// <summary>
	/// Counts the copy-change operations applied to records; the reader charges the count to the
	/// file being read.
	/// </summary>
	public class CopyChange
	{
		public static int count;
	}
}
