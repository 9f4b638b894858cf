/*
 * Holds the saved campaign state. The setters mark it dirty only on a real change. AttemptSave
 * writes only when it is dirty or when the progress differs from the last value written or loaded.
 * Loading merges the file into the dictionaries.
 */
using System;
using System.Collections.Generic;
using TalviNia;

/// <summary>
/// Saved campaign state: the player's campaign level, values the rules store by name, and the
/// campaign level of each friend seen online. AttemptSave writes it only when something changed.
/// </summary>
public class CampaignData : PersistenceManager.IPersistentDataObject
{
	public float versionNumber;
	public int myCampaignProgress;
	public Dictionary<string, string> progressionValues = new Dictionary<string, string>();
	public Dictionary<string, int> friendCampaignLevels = new Dictionary<string, int>();
	/// <summary>
	/// Set by the setters and cleared by AttemptSave; code that changes the dictionaries directly
	/// must set it itself.
	/// </summary>
	public bool dirty;

	/// <summary>
	/// The progress last written, so a progress set directly is saved too.
	/// </summary>
	private int m_savedCampaignProgress;

	public CampaignData()
	{
		versionNumber = DataObjectVersions.CampaignDataVersion;
	}

	public void SetProgressionValue(string key, string value)
	{
		progressionValues[key] = value;
		dirty = true;
	}

	public void SetFriendData(string socialID, int campaignLevel)
	{
		// Seeing a friend again at the same level, say 3 and then 3, leaves dirty unchanged and
		// causes no write.
		int known;
		if (!friendCampaignLevels.TryGetValue(socialID, out known) || known != campaignLevel)
		{
			friendCampaignLevels[socialID] = campaignLevel;
			dirty = true;
		}
	}

	public void AttemptSave()
	{
		// If 4 was loaded and the progress is now set to 5, it is saved even with dirty false.
		// After the write both values are 5.
		if (dirty || myCampaignProgress != m_savedCampaignProgress)
		{
			dirty = false;
			m_savedCampaignProgress = myCampaignProgress;
			PersistenceManager.Instance.SaveObject(PersistenceManager.Instance.GetPath() + GameConst.FileNames.CAMPAIGN_DATA, this);
		}
	}

	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> loadedData = data as Dictionary<string, object>;
		if (loadedData == null)
		{
			return;
		}

		float loadedVersion = loadedData.ContainsKey("versionNumber") ? Convert.ToSingle(loadedData["versionNumber"]) : -1;
		if (loadedVersion != DataObjectVersions.CampaignDataVersion)
		{
			// Any version other than the current one is rejected as a whole; no field is read.
			throw new PersistenceManager.OldVersionException(loadedVersion, DataObjectVersions.CampaignDataVersion);
		}

		if (loadedData.ContainsKey("myCampaignProgress"))
		{
			myCampaignProgress = Convert.ToInt32(loadedData["myCampaignProgress"]);
			// A loaded value counts as saved, so loading alone does not cause a write.
			m_savedCampaignProgress = myCampaignProgress;
		}

		Dictionary<string, object> values = loadedData.ContainsKey("progressionValues") ? loadedData["progressionValues"] as Dictionary<string, object> : null;
		if (values != null)
		{
			foreach (KeyValuePair<string, object> kvp in values)
			{
				// Values are stored as text. Keys already in memory but absent from the file are
				// kept.
				progressionValues[kvp.Key] = Convert.ToString(kvp.Value);
			}
		}

		Dictionary<string, object> friends = loadedData.ContainsKey("friendCampaignLevels") ? loadedData["friendCampaignLevels"] as Dictionary<string, object> : null;
		if (friends != null)
		{
			foreach (KeyValuePair<string, object> kvp in friends)
			{
				friendCampaignLevels[kvp.Key] = Convert.ToInt32(kvp.Value);
			}
		}
	}
}
