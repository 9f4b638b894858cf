using System;
using System.Collections.Generic;
using SocialWrapper;

/// <summary>
/// One friend challenge, read from a server row (getchallenges, login). The details field ("cd")
/// carries the challenge track's id; the challenger's ghost comes with it.
/// </summary>
public class ChallengeData
{
	public int challengeID;
	public ChallengeStatus status;
	public int challengeTrackID;
	public string otherSocialID;
	public int challengeGear;
	public float challengeTime;
	public bool matchedGear;
	public string ghostData;

	public ChallengeData(Dictionary<string, object> row)
	{
		challengeID = Convert.ToInt32(row["ChallengeID"]);
		status = (ChallengeStatus)Enum.Parse(typeof(ChallengeStatus), Convert.ToString(row["Status"]));
		challengeTrackID = Convert.ToInt32(row["Details"]);
		otherSocialID = Convert.ToString(row["OtherSocialID"]);
		challengeGear = Convert.ToInt32(row["Gear"]);
		challengeTime = Convert.ToSingle(row["Time"]);
		matchedGear = Convert.ToInt32(row["MatchGear"]) == 1;
		ghostData = Convert.ToString(row["Ghost"]);
	}

	public static string SerializeChallengeDetails(int trackDataId)
	{
		return trackDataId.ToString();
	}
}
