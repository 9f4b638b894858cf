namespace Rules
{
	/// <summary>
	/// The result of an action timed between minPercent and maxPercent of its window (100 =
	/// perfect): the speed lost, the score, the popup and hint shown (Popup names), the animation,
	/// the state the player goes to next, and for turns the stick angle allowed on leaving.
	/// </summary>
	public class TuningRange
	{
		public float minPercent;
		public float maxPercent;
		public float speedPenalty;
		public float score;
		public string popup;
		public string hint;
		public AnimType animType;
		public string postActionState;
		public float minAnalogAngleLeavingTurn;
		public float maxAnalogAngleLeavingTurn;
	}
}
