/*
 * Holds one level's saved record: best time, best skill, mission rating and the perfectUllr flag.
 * It is restored from a string-keyed dictionary, and data whose version differs from the current
 * LevelResultStatsVersion is rejected with OldVersionException.
 */
using System;
using System.Collections.Generic;
using TalviNia;
using Random = UnityEngine.Random;

public class LevelResultsStats : PersistenceManager.IPersistentDataObject
{
	/// <summary>
	/// float.MaxValue means no time has been recorded yet, so any real time beats it.
	/// </summary>
	public float bestTime = float.MaxValue;
	public float bestSkill;
	public int ratingAchieved;
	public bool perfectUllr;
	public float versionNumber = 1.0f;

	public LevelResultsStats()
	{
		versionNumber = DataObjectVersions.LevelResultStatsVersion;
	}

	/// <summary>
	/// Data that is not a dictionary is ignored. A missing versionNumber is reported as version -1,
	/// and fields absent from the dictionary keep their defaults.
	/// </summary>
	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> loadedData;
		loadedData = data as Dictionary<string, object>;
		if (loadedData != null)
		{
			if (loadedData.ContainsKey("versionNumber"))
			{
				float loadedVersion = Convert.ToSingle(loadedData["versionNumber"]);
				if (loadedVersion != DataObjectVersions.LevelResultStatsVersion)
					throw new PersistenceManager.OldVersionException(loadedVersion, DataObjectVersions.LevelResultStatsVersion);
				if (loadedData.ContainsKey("bestTime"))
					bestTime = Convert.ToSingle(loadedData["bestTime"]);
				if (loadedData.ContainsKey("bestSkill"))
					bestSkill = Convert.ToSingle(loadedData["bestSkill"]);
				if (loadedData.ContainsKey("ratingAchieved"))
					ratingAchieved = Convert.ToInt32(loadedData["ratingAchieved"]);
				if (loadedData.ContainsKey("perfectUllr"))
					perfectUllr = Convert.ToBoolean(loadedData["perfectUllr"]);
			}
			else
			{
				throw new PersistenceManager.OldVersionException(-1, DataObjectVersions.LevelResultStatsVersion);
			}

		}
	}





}
