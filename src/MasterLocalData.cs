using System;
using System.Collections.Generic;
using TalviNia;

/// <summary>
/// The version stamp of all local saves. A save from another version fails to load, and SavedData
/// then wipes every local file before writing this one again.
/// </summary>
public class MasterLocalData : PersistenceManager.IPersistentDataObject
{
	public float versionNumber;

	public MasterLocalData()
	{
		versionNumber = DataObjectVersions.MasterLocalDataVersion;
	}

	public void OnLoadPersistentData(object data, int version)
	{
		Dictionary<string, object> loadedData = data as Dictionary<string, object>;
		float loadedVersion = (loadedData != null && loadedData.ContainsKey("versionNumber")) ? Convert.ToSingle(loadedData["versionNumber"]) : -1;
		if (loadedVersion != DataObjectVersions.MasterLocalDataVersion)
		{
			throw new PersistenceManager.OldVersionException(loadedVersion, DataObjectVersions.MasterLocalDataVersion);
		}
	}
}
