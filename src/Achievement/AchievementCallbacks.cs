/*
 * Keeps achievement progress in a local file and on the server, and merges the server's copy into
 * the live instances. OnInitialize must run first, since it subscribes to the login and user-data
 * events that start each merge. Export rebuilds the saved form from the live instances, writes it,
 * and sends the same bytes as text. Reconciling loads the server text with the same loader as the
 * file, raises local progress, then asks the manager to export on its next frame, so the merged
 * result goes back to disk and server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JsonFx.Json;
using TalviNia;
using UnityEngine;

namespace Achievement
{
	/// <summary>
	/// Keeps the achievement progress in AchievementData.dat and on the server, and merges the
	/// server's copy after a login, keeping the higher progress of each achievement.
	/// </summary>
	public class AchievementCallbacks : IAchievementCallbacks
	{
		/// <summary>
		/// The saved form: the progress of each achievement by name.
		/// </summary>
		public class AchievementPersistentData : PersistenceManager.IPersistentDataObject
		{
			public float versionNumber;
			public Dictionary<string, AchievementInstance.InstanceData> achievements = new Dictionary<string, AchievementInstance.InstanceData>();

			public AchievementPersistentData()
			{
				versionNumber = DataObjectVersions.AchievementDataVersion;
			}

			/// <summary>
			/// data is the parsed tree; anything but a dictionary leaves the achievements empty. A
			/// version mismatch throws OldVersionException, and an entry lacking "progress" or
			/// "viewed" throws from the indexer.
			/// </summary>
			public void OnLoadPersistentData(object data, int version)
			{
				Dictionary<string, object> dict = data as Dictionary<string, object>;
				if (dict == null)
				{
					return;
				}

				// A missing version reads as -1 and goes through the same exact comparison as any
				// other value.
				float found = dict.ContainsKey("versionNumber") ? Convert.ToSingle(dict["versionNumber"]) : -1;
				if (found != DataObjectVersions.AchievementDataVersion)
				{
					throw new PersistenceManager.OldVersionException(found, DataObjectVersions.AchievementDataVersion);
				}

				Dictionary<string, object> saved = dict.ContainsKey("achievements") ? dict["achievements"] as Dictionary<string, object> : null;
				if (saved != null)
				{
					foreach (KeyValuePair<string, object> kvp in saved)
					{
						Dictionary<string, object> entry = kvp.Value as Dictionary<string, object>;
						// Entries that are not dictionaries are skipped rather than failing the
						// whole load.
						if (entry != null)
						{
							AchievementInstance.InstanceData instanceData = new AchievementInstance.InstanceData();
							instanceData.progress = Convert.ToInt32(entry["progress"]);
							instanceData.viewed = Convert.ToBoolean(entry["viewed"]);
							achievements[kvp.Key] = instanceData;
						}
					}
				}
			}
		}

		private AchievementPersistentData m_persistentData = new AchievementPersistentData();

		private string FilePath
		{
			get { return PersistenceManager.Instance.GetPath() + GameConst.FileNames.ACHIEVEMENT_DATA_FILENAME; }
		}

		public void OnInitialize()
		{
			Singleton<OnlineManager>.Instance.loginSucceededEvent += OnOnlineNetworkLogin;
			BRADALINOnlineManager.BRADALINInstance.UserDataRetrieved += OnUserDataRetrieved;
		}

		public void OnAchiveAchievement(AchievementInstance achievementInstance)
		{
			Debug.Log("Achievement completed : " + achievementInstance.description.name);
			if (!achievementInstance.description.invisible)
			{
				Singleton<OnlineManager>.Instance.ReportAchievementProgress(achievementInstance);
			}
		}

		public void OnProgressAchievement(AchievementInstance achievementInstance)
		{
		}

		public Dictionary<string, AchievementInstance.InstanceData> ImportAchievements()
		{
			// A fresh object is used, so entries from an earlier import can't survive this one.
			m_persistentData = new AchievementPersistentData();
			if (!PersistenceManager.Instance.LoadObject(FilePath, m_persistentData))
			{
				// Replaced again on failure, because a load that fails partway may have filled
				// some entries. An empty dictionary comes back, and every achievement keeps
				// progress 0.
				m_persistentData = new AchievementPersistentData();
			}
			return m_persistentData.achievements;
		}

		/// <summary>
		/// Saves to disk and sends the same text to the server.
		/// </summary>
		public void ExportAchievements(Dictionary<string, AchievementInstance> m_achievementInstances)
		{
			// The InstanceData objects are shared with the live instances, so later grants change
			// these entries too until the next export rebuilds them.
			m_persistentData.achievements = new Dictionary<string, AchievementInstance.InstanceData>();
			foreach (KeyValuePair<string, AchievementInstance> kvp in m_achievementInstances)
			{
				m_persistentData.achievements[kvp.Key] = kvp.Value.instanceData;
			}

			byte[] bytes = PersistenceManager.Instance.SaveObject(FilePath, m_persistentData);
			BRADALINOnlineManager.BRADALINInstance.SaveAchievements(System.Text.Encoding.Default.GetString(bytes));
		}

		private void OnUserDataRetrieved(SocialWrapper.ISocialNetwork network)
		{
			ReconcileWithOnlineData();
		}

		private void OnOnlineNetworkLogin(object response, int error)
		{
			ReconcileWithOnlineData();
		}

		/// <summary>
		/// Takes the higher progress of each achievement from the server's copy; one seen on either
		/// side counts as seen. A copy that doesn't parse is ignored.
		/// </summary>
		private void ReconcileWithOnlineData()
		{
			// Offline, nothing is merged and no export is requested.
			if (Singleton<OnlineManager>.Instance.State != SocialWrapper.OnlineState.ONLINE)
			{
				return;
			}

			string raw = BRADALINOnlineManager.BRADALINInstance.GetAchievementRawData();
			if (string.IsNullOrEmpty(raw))
			{
				return;
			}

			try
			{
				JsonReader reader = new JsonReader(new StringReader(raw));
				Dictionary<string, object> assetData = reader.Deserialize() as Dictionary<string, object>;
				// A missing "versionInfo", "version" or "saveObject" key, or text that is not a
				// JSON object, throws here and lands in the catch below.
				Dictionary<string, object> versionInfo = assetData["versionInfo"] as Dictionary<string, object>;

				AchievementPersistentData online = new AchievementPersistentData();
				online.OnLoadPersistentData(assetData["saveObject"], Convert.ToInt32(versionInfo["version"]));

				Dictionary<string, AchievementInstance> instances = Singleton<AchievementManager>.Instance.AchievementInstances;
				foreach (KeyValuePair<string, AchievementInstance.InstanceData> kvp in online.achievements)
				{
					AchievementInstance instance;
					// Server entries for achievements not in the rules are ignored.
					if (instances.TryGetValue(kvp.Key, out instance))
					{
						// Local progress 3 and server progress 5 give 5; local 5 and server 3 keep
						// 5. Progress never goes down through a merge.
						instance.instanceData.progress = Math.Max(instance.instanceData.progress, kvp.Value.progress);
						instance.instanceData.viewed = instance.instanceData.viewed || kvp.Value.viewed;
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}

			// Runs even after a parse error, so the local progress is still saved and sent on the
			// manager's next frame.
			Singleton<AchievementManager>.Instance.SetExportAchievements();
		}
	}
}
