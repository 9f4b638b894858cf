namespace Rules
{
	/// <summary>
	/// Economy tuning: tickets (a player starts with initialTicketCount and gets
	/// ticketRegenerationCount back every ticketRegenerationTick seconds), Ullrs per race, the level
	/// gear unlocks at, how often the last-call offer shows, the wax speed boost, and the seconds of
	/// delivery one gold buys.
	/// </summary>
	public class GameplayData
	{
		public int initialTicketCount;
		public int ticketRegenerationTick;
		public int ticketRegenerationCount;
		public int numUllrsPerRace;
		public int firstGearUnlockLevel;
		public int lastCallFrequency;
		public float waxBoostVal;
		public float deliverNowTimePerPremiumUnit;
	}
}
