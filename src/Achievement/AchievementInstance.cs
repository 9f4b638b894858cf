namespace Achievement
{
	/// <summary>
	/// One achievement of the rules with the player's progress toward it. The progress is what is
	/// saved; the description comes from the rules at every start.
	/// </summary>
	public class AchievementInstance
	{
		public class InstanceData
		{
			public int progress;
			public bool viewed;
		}

		public AchievementDesc description;
		public InstanceData instanceData = new InstanceData();

		public AchievementInstance(AchievementDesc description)
		{
			this.description = description;
		}

		/// <summary>
		/// Complete once the progress reaches the goal; a goal of 1 is reached by one grant.
		/// </summary>
		public bool Completed()
		{
			return instanceData.progress >= description.goal;
		}
	}
}
