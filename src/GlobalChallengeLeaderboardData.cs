/*
 * Parses one leaderboard row from a string-keyed dictionary. PID, Time and Name are required, and
 * a missing one throws KeyNotFoundException. TimeUpdated, Ghost and Position are read only when
 * present; otherwise they stay null, null and 0. Any other rawData type makes dict null and throws
 * on the first lookup.
 */
using System.Collections.Generic;

public class GlobalChallengeLeaderboardData
{
    public const string PLAYER_ID = "PID";
    public const string TIME = "Time";
    public const string GHOST = "Ghost";
    public const string TIME_UPDATED = "TimeUpdated";
    public const string NAME = "Name";
    public const string POSITION = "Position";
    
    public readonly string playerID;
    public readonly float time;
    public readonly string ghostData;
    public readonly string timeUpdated;
    public readonly string name;
    public readonly int position;

    private GlobalChallengeLeaderboardData()
    {        
    }
    
    public GlobalChallengeLeaderboardData(object rawData)
    {
        var dict = rawData as Dictionary<string, object>;
        playerID = System.Convert.ToString(dict[PLAYER_ID]);
        time = System.Convert.ToSingle(dict[TIME]);               
        name = System.Convert.ToString(dict[NAME]);

        object result;
        if (dict.TryGetValue(TIME_UPDATED, out result))
            timeUpdated = System.Convert.ToString(result);

        if (dict.TryGetValue(GHOST, out result))
            ghostData = System.Convert.ToString(result);

        if (dict.TryGetValue(POSITION, out result))
            position = System.Convert.ToInt32(result);
    }
}
