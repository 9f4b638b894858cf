// Stands in for the game server's player records: one account, its linked social IDs, save blobs, scores and friends.
using System.Collections.Generic;

namespace GameServer
{
	public class Account
	{
		public string PID;
		public string Shard = "1";
		public string SocialID;
		public int Token;
		public List<string> Aliases = new List<string>();
		public string Inventory = string.Empty;
		public string Tutorials = string.Empty;
		public string Achievements = string.Empty;
		public int Gear;
		public int CampaignLevel;
		public Dictionary<int, TrackScore> Scores = new Dictionary<int, TrackScore>();
		public Dictionary<string, bool> Friends = new Dictionary<string, bool>();
		public Dictionary<string, int[]> WinLoss = new Dictionary<string, int[]>();

		public void Reset()
		{
			Inventory = Tutorials = Achievements = string.Empty;
			Gear = CampaignLevel = 0;
			Scores.Clear();
		}
	}

	public class TrackScore
	{
		public float Time = float.MaxValue;
		public float Score;
		public int Stars;
		public string Ghost = string.Empty;
	}

	public class FriendChallenge
	{
		public int ChallengeID;
		public string Challenger;
		public string Challengee;
		public string Details;
		public float Time;
		public int Gear;
		public int MatchGear;
		public string Ghost;
		public bool Accepted;
	}

	public class GlobalChallenge
	{
		public int ChallengeID;
		public System.DateTime Start;
		public System.DateTime End;
		public Dictionary<string, object> Row;
		public List<Dictionary<string, object>> Rewards;
		public Dictionary<string, GlobalScore> Scores = new Dictionary<string, GlobalScore>();
	}

	public class GlobalScore
	{
		public string PID;
		public string Name;
		public float Time;
		public string Ghost;
		public System.DateTime Updated;
	}
}
