namespace Rules
{
	/// <summary>
	/// Fires eventName on a racer distance ahead of each event node tagged tag.
	/// </summary>
	public class EventTriggerAgent
	{
		public string tag;
		public string eventName;
		public float distance;
	}
}
