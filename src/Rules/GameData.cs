namespace Rules
{
	/// <summary>
	/// Base of the records read from the rules XML. The reader calls OnLoadComplete on each top-level
	/// record when its file ends.
	/// </summary>
	public class GameData
	{
		public int copyChangeCount;

		public virtual void OnLoadComplete(string fileName)
		{
		}
	}
}
