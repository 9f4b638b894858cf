/*
 * Keeps one challenge's leaderboard in a single file under the persistence path: Save replaces the
 * held entries with the given items and writes them, and LoadObject reads them back into a fresh
 * instance through OnLoadPersistentData.
 */
using System;
using System.Collections.Generic;
using TalviNia;

/// <summary>
/// The last global challenge leaderboard the server sent, kept on disk so that the final hour,
/// when the board is no longer refreshed, can still show it.
/// </summary>
public class GlobalChallengeLeaderboardPersistentData : PersistenceManager.IPersistentDataObject
{
	private const string FILE_NAME = "GlobalChallengeLeaderboard.dat";

	public class LeaderboardEntryData
	{
		public string Name;
		public int Rank;
		public float Time;
	}

	public int challengeID = -1;
	public List<LeaderboardEntryData> leaderboardData = new List<LeaderboardEntryData>();

	public static GlobalChallengeLeaderboardPersistentData LoadObject()
	{
		// If OnLoadPersistentData is never called, the result keeps its defaults: challengeID -1
		// and no entries.
		GlobalChallengeLeaderboardPersistentData data = new GlobalChallengeLeaderboardPersistentData();
		PersistenceManager.Instance.LoadObject(PersistenceManager.Instance.GetPath() + FILE_NAME, data);
		return data;
	}

	public void Save(List<LeaderboardManager.LeaderboardItem> items, int challengeID)
	{
		this.challengeID = challengeID;
		// Earlier entries are dropped, so the file holds only the latest board; position becomes
		// Rank and score becomes Time.
		leaderboardData.Clear();
		foreach (LeaderboardManager.LeaderboardItem item in items)
		{
			LeaderboardEntryData entry = new LeaderboardEntryData();
			entry.Name = item.name;
			entry.Rank = item.position;
			entry.Time = item.score;
			leaderboardData.Add(entry);
		}
		PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + FILE_NAME, this);
	}

	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> persistedData = data as Dictionary<string, object>;
		if (persistedData == null)
			return;

		// The version is not checked; a missing challengeID key throws, while a leaderboardData
		// that is not an object array leaves the list empty.
		challengeID = Convert.ToInt32(persistedData["challengeID"]);
		leaderboardData.Clear();
		object[] entries = persistedData["leaderboardData"] as object[];
		if (entries != null)
		{
			foreach (Dictionary<string, object> row in entries)
			{
				LeaderboardEntryData entry = new LeaderboardEntryData();
				entry.Name = Convert.ToString(row["Name"]);
				entry.Rank = Convert.ToInt32(row["Rank"]);
				entry.Time = Convert.ToSingle(row["Time"]);
				leaderboardData.Add(entry);
			}
		}
	}
}
