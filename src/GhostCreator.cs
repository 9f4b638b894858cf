using System;
using System.Collections.Generic;
using TalviNia;

/// <summary>
/// A race's ghost: the input events to replay, the gear worn and the boosts used ("w" wax,
/// "u" Ullr). It is saved as the persistence manager's JSON, to its file (none for an empty path)
/// and as the bytes returned, which are sent online as text.
/// </summary>
public class GhostCreator : PersistenceManager.IPersistentDataObject
{
	public List<string> GhostGear;
	public List<LevelEvent> GhostEvents = new List<LevelEvent>();
	public List<string> GhostBoosts;
	public float versionNumber = DataObjectVersions.GhostDataVersion;

	private string m_filePath;

	public GhostCreator(string filePath)
	{
		m_filePath = filePath;
	}

	public void SetInputEvents(List<LevelEvent> inputEvents)
	{
		GhostEvents = inputEvents;
	}

	public List<LevelEvent> GetInputEvents()
	{
		return GhostEvents;
	}

	public void SetGear(List<string> gear)
	{
		GhostGear = gear;
	}

	public List<string> GetGear()
	{
		return GhostGear;
	}

	public void SetBoosts(List<string> boosts)
	{
		GhostBoosts = boosts;
	}

	public List<string> GetBoosts()
	{
		return GhostBoosts;
	}

	public byte[] SaveGhost()
	{
		return PersistenceManager.Instance.SaveObject(m_filePath, this);
	}

	public void LoadGhost()
	{
		PersistenceManager.Instance.LoadObject(m_filePath, this);
	}

	public void RestoreGhost(object saveObject, int version)
	{
		OnLoadPersistentData(saveObject, version);
	}

	/// <summary>
	/// Data of another version throws OldVersionException.
	/// </summary>
	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> loadedData = data as Dictionary<string, object>;
		if (loadedData == null)
			return;

		float loadedVersion = loadedData.ContainsKey("versionNumber") ? Convert.ToSingle(loadedData["versionNumber"]) : -1f;
		if (loadedVersion != DataObjectVersions.GhostDataVersion)
			throw new PersistenceManager.OldVersionException(loadedVersion, DataObjectVersions.GhostDataVersion);

		GhostGear = ToStringList(loadedData, "GhostGear");
		GhostBoosts = ToStringList(loadedData, "GhostBoosts");
		GhostEvents = new List<LevelEvent>();
		if (loadedData.ContainsKey("GhostEvents") && loadedData["GhostEvents"] is Array)
		{
			foreach (object item in (Array)loadedData["GhostEvents"])
			{
				Dictionary<string, object> eventData = (Dictionary<string, object>)item;
				GhostEvents.Add(new LevelEvent(Convert.ToString(eventData["ID"]), Convert.ToSingle(eventData["Progress"]), Convert.ToInt32(eventData["Index"]), eventData["MetaData"] as Dictionary<string, object>));
			}
		}
	}

	private static List<string> ToStringList(Dictionary<string, object> data, string key)
	{
		if (!data.ContainsKey(key) || !(data[key] is Array))
			return null;

		List<string> list = new List<string>();
		foreach (object item in (Array)data[key])
			list.Add(Convert.ToString(item));
		return list;
	}
}
