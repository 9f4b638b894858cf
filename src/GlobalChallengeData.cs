/*
 * Turns one server response for a global challenge into a typed object. The constructor takes a
 * list of string-keyed dictionaries: entry 0 holds the challenge header, and every later entry
 * becomes one nested GlobalChallengeReward. Each value goes through System.Convert, so a number
 * may arrive boxed as any convertible type or as a numeric string. Header fields are readonly
 * after construction, and the reward tiers are kept sorted by start position.
 */
using System.Collections.Generic;
using System.Linq;

public class GlobalChallengeData
{ 
    /// <summary>
    /// Key names for the header dictionary. They must match the server's keys exactly, because
    /// every lookup uses the indexer and a missing key throws KeyNotFoundException.
    /// </summary>
    public const string CHALLENGE_ID = "ChallengeID";
    public const string START_TIME = "StartTime";
    public const string END_TIME = "EndTime";
    public const string CHALLENGE_NAME = "Name";
    public const string TRACK_NAME = "TrackName";
    public const string PARTICIPATION_REWARD_ITEM_NAME = "ParticipationRewardItemName";
    public const string PARTICIPATION_REWARD_QUANTITY = "ParticipationRewardQuantity";
    public const string GEAR_LEVEL = "GearLevel";
    public const string STAT_SPEED = "StatSpeed";
    public const string STAT_TURN_SPEED = "StatTurnSpeed";
    public const string STAT_JUMP_SPEED = "StatJumpSpeed";
    public const string STAT_TURN_ASSIST = "StatTurnSpeed";
    public const string STAT_JUMP_ASSIST = "StatJumpSpeed";
    public const string COST_ITEM_NAME = "CostItemName";
    public const string COST_QUANTITY = "CostQuantity";

    public readonly int challengeID;
    public readonly string startTime;
    public readonly string endTime;
    public readonly string challengeName;
    public readonly string trackName;
    public readonly string participationRewardItemName;
    public readonly int participationRewardQuantity;
    public readonly int gearLevel;
    public readonly int statSpeed;
    public readonly int statTurnSpeed;
    public readonly int statJumpSpeed;
    public readonly int statTurnAssist;
    public readonly int statJumpAssist;
    public readonly string costItemName;
    public readonly int costQuantity;

    public readonly List<GlobalChallengeReward> rewards = null;

    /// <summary>
    /// Only code inside the class can build an instance this way; such an instance keeps every
    /// field at its default, with rewards left null.
    /// </summary>
    private GlobalChallengeData()
    {
    }

    public GlobalChallengeData(object rawData)
    {
        // Any other rawData type makes dictList null, and the next line throws; SessionData wraps
        // the server's dictionary array in a new List for this reason. An empty list throws
        // ArgumentOutOfRangeException at index 0.
        var dictList = rawData as List<Dictionary<string, object>>;
        
        var dict = dictList[0];
        challengeID = System.Convert.ToInt32(dict[CHALLENGE_ID]);
        startTime = System.Convert.ToString(dict[START_TIME]);
        endTime = System.Convert.ToString(dict[END_TIME]);
        challengeName = System.Convert.ToString(dict[CHALLENGE_NAME]);
        trackName = System.Convert.ToString(dict[TRACK_NAME]);
        participationRewardItemName = System.Convert.ToString(dict[PARTICIPATION_REWARD_ITEM_NAME]);
        participationRewardQuantity = System.Convert.ToInt32(dict[PARTICIPATION_REWARD_QUANTITY]);
        gearLevel = System.Convert.ToInt32(dict[GEAR_LEVEL]);
        statSpeed = System.Convert.ToInt32(dict[STAT_SPEED]);
        statTurnSpeed = System.Convert.ToInt32(dict[STAT_TURN_SPEED]);
        statJumpSpeed = System.Convert.ToInt32(dict[STAT_JUMP_SPEED]);
        statTurnAssist = System.Convert.ToInt32(dict[STAT_TURN_ASSIST]);
        statJumpAssist = System.Convert.ToInt32(dict[STAT_JUMP_ASSIST]);
        costItemName = System.Convert.ToString(dict[COST_ITEM_NAME]);
        costQuantity = System.Convert.ToInt32(dict[COST_QUANTITY]);

        List<GlobalChallengeReward> rewardList = new List<GlobalChallengeReward>();
        // Visits indexes 1 through Count - 1 and skips the header. For a list of 4 entries, i is 3
        // and n runs 1, 2, 3, giving three rewards; a list of one entry gives none, so rewards
        // ends up empty rather than null.
        for (int i = dictList.Count - 1, n = 1; n <= i; ++n)
        {
            var rewardDict = dictList[n];
            GlobalChallengeReward reward = new GlobalChallengeReward(rewardDict);
            rewardList.Add(reward);
        }

        // OrderBy is a stable ascending sort, so tiers that share a start position keep their
        // server order.
        rewards = rewardList.OrderBy(o => o.startPosition).ToList();
    }
				
	public class GlobalChallengeReward
	{
	    public const string START_POSITION = "StartPosition";
	    public const string END_POSITION = "EndPosition";
	    public const string ITEM_NAME = "RewardItemName";
	    public const string ITEM_QUANTITY = "RewardItemQuantity";

        public int startPosition;
        public int endPosition;
        public string itemName;
        public int itemQuantity;
        
        
        /// <summary>
        /// As with the parent, rawData that is not a string-keyed dictionary makes dict null and
        /// throws on the first lookup.
        /// </summary>
        public GlobalChallengeReward(object rawData)
        {
            var dict = rawData as Dictionary<string, object>;
            startPosition = System.Convert.ToInt32(dict[START_POSITION]);
            endPosition = System.Convert.ToInt32(dict[END_POSITION]);
            itemName = System.Convert.ToString(dict[ITEM_NAME]);
            itemQuantity = System.Convert.ToInt32(dict[ITEM_QUANTITY]);
        }
    }
}
