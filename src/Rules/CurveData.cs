namespace Rules
{
	/// <summary>
	/// One span of a swerve: it eases to magnitudePercentage over timePercentage of the swerve's time.
	/// </summary>
	public class CurveData
	{
		public float magnitudePercentage;
		public float timePercentage;
		public EaseType easeType;
	}
}
