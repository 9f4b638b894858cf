namespace Rules
{
	/// <summary>
	/// The timing window of a race action: range is its length along the track, and the
	/// TuningRanges of the subclass split it by how well the player timed the action.
	/// </summary>
	public class BaseTuning
	{
		public float range;
	}
}
