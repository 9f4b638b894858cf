/*
 * Keeps the player's saved state (master local data, player data, per-track level results,
 * campaign progress, transactions and the global leaderboard record), loads it from files under
 * the persistence path, and reconciles it with the online service when a login or user-data event
 * arrives. Initialize must run first: it stores the persistence manager, subscribes both online
 * events, loads or wipes local files, then builds each data object in turn. On reconciliation,
 * per-track results are merged field by field with the online scores, keeping the lower time and
 * the higher skill and stars, and tracks that differ are re-saved locally and reported online.
 * Player data is replaced by the online copy only when that copy's saveNumber is higher, and
 * SavePlayerData increments saveNumber only on saves that also upload. Ghost retrieval keeps the
 * caller's object and callback in fields until the reply arrives, and each RetrieveGhost call
 * replaces that pair.
 */
using UnityEngine;
using System.Collections.Generic;
using Rules;
using JsonFx.Json;
using System.IO;
using Achievement;
using Tutorial;
using TalviNia;

public class SavedData {
	/// <summary>
	/// Keyed by campaign node id, which is also the track id used in file names and online scores;
	/// the merge code treats a bestTime of float.MaxValue as a track with no local result.
	/// </summary>
	public Dictionary<int, LevelResultsStats> LevelResults = new Dictionary<int, LevelResultsStats>();
	private PersistenceManager m_persistenceManager;
	public PlayerData PersistentPlayerData;
	public CampaignData CampaignData;
	private MasterLocalData m_masterLocalData;
	public TutorialPersistentData TutorialData;
	public TransactionData StoredTransactionData;
	public GlobalChallengeLeaderboardPersistentData globalLeaderboardData;
	/// <summary>
	/// Set only in OnUserDataRetrieved and OnlineManagerInitialize; SaveLevelResults with an online
	/// save and both Resolve methods call through it, so one of those must have run first.
	/// </summary>
	private BRADALINOnlineManager m_onlineManager;

	/// <summary>
	/// Records which side of a merge lost for a track: OnlineNeedsUpdating when local is better or
	/// online has no entry, LocalNeedsUpdating when the online score is better.
	/// </summary>
	private enum ResultResolveTypes {
		OnlineNeedsUpdating,
		LocalNeedsUpdating
	};

	/// <summary>
	/// The handlers are subscribed before any loading so that a login finishing later still reaches
	/// this object; InitializeLevelResults needs SessionData.selectedCampaign to be set before this
	/// runs.
	/// </summary>
	public void Initialize() {
		m_persistenceManager = TalviNia.PersistenceManager.Instance;

		BRADALINOnlineManager.BRADALINInstance.UserDataRetrieved += OnUserDataRetrieved;
		Singleton<OnlineManager>.Instance.loginSucceededEvent += OnOnlineLoginSucceeded;

		m_masterLocalData = new MasterLocalData();
		bool loaded = m_persistenceManager.LoadObject(TalviNia.PersistenceManager.Instance.GetPath() + "MasterLocalData.dat", m_masterLocalData);

		// A failed master load deletes every file in persistentDataPath before anything else is
		// read, so player data, level results, campaign and transactions all start fresh; the
		// master file is written back in both cases.
		if (!loaded) {
			ClearPlayerSavedData();
		}

		m_persistenceManager.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "MasterLocalData.dat", m_masterLocalData);

		InitializePlayerData();
		InitializeLevelResults();
		InitializeCampaignData();
		InitializeTransactionData();

		// The leaderboard record uses its own static loader instead of the persistence manager
		// calls used above.
		globalLeaderboardData = GlobalChallengeLeaderboardPersistentData.LoadObject();

		SavePlayerRating();
	}

	/// <summary>
	/// The response and error arguments are ignored; any successful login starts the full
	/// reconciliation.
	/// </summary>
	private void OnOnlineLoginSucceeded(object response, int error) {
		OnlineManagerInitialize();
	}

	void OnSocialNetworkLogin(string identifier, bool success)
	{
	}
	
	void OnSocialNetworkLogout(string identifier, bool success)
	{
	}

	/// <summary>
	/// Merges online scores into LevelResults, queues tracks that differed, adopts newer online
	/// player data, then saves and notifies; it duplicates the merge in
	/// ResolveOnlineResultsWithLocalResults but handles the queue differently.
	/// </summary>
	private void OnUserDataRetrieved(SocialWrapper.ISocialNetwork network) {

		m_onlineManager = BRADALINOnlineManager.BRADALINInstance;

		List<Dictionary<string, object>> scores = m_onlineManager.GetScoresOnLogin();

		Dictionary<int, ResultResolveTypes> updateQueue = new Dictionary<int, ResultResolveTypes>();
		Dictionary<int, object> index = new Dictionary<int, object>();
		// Only tracks with a recorded local time start in the index, with a null value; each
		// online score then adds or overwrites its track's entry, so a value still null afterwards
		// means the server has no record for that track.
		foreach(KeyValuePair<int, LevelResultsStats> kvp in LevelResults) {
			if (kvp.Value.bestTime < float.MaxValue) {
				index.Add(kvp.Key, null);
			}
		}
		if (scores != null) {
			foreach(Dictionary<string, object> scoreData in scores) {
				int trackID = System.Convert.ToInt32(scoreData["TrackID"]);
				if (!index.ContainsKey(trackID)) { // local version doesn't report to a value
					index.Add(trackID, scoreData);
				} else {
					index[trackID] = scoreData; // replace local entry
				}
			}
		}
		foreach(KeyValuePair<int, object> kvp in index) {
			LevelResultsStats lrs = null;
			int trackID = kvp.Key;

			if (LevelResults.ContainsKey(trackID)) {
				lrs = LevelResults[trackID];	
			} else {
				lrs = new LevelResultsStats();
			}

			Dictionary<string, object> onlineData = kvp.Value as Dictionary<string, object>;
			if (onlineData == null) { // there's no entry online
				updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
			} else {
				float bestTime = System.Convert.ToSingle(onlineData["Time"]);
				float bestSkill = System.Convert.ToSingle(onlineData["Score"]);
				int stars = System.Convert.ToInt32(onlineData["Stars"]);

				// Time decides first (lower wins), and skill and stars are compared only when the
				// times are equal, so one field sets the direction. Example: online Time 42.5
				// against local 40.0 queues OnlineNeedsUpdating and skips the skill and star
				// checks, yet the Min and Max lines below still take the best of each field.
				if (bestTime > lrs.bestTime) {
					updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
				} else if (bestTime < lrs.bestTime) {
					updateQueue.Add(trackID, ResultResolveTypes.LocalNeedsUpdating);
				}
				lrs.bestTime = Mathf.Min(bestTime, lrs.bestTime);

				if (!updateQueue.ContainsKey(trackID)) {
					if (bestSkill < lrs.bestSkill) {
						updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
					} else if (bestSkill > lrs.bestSkill) {
						updateQueue.Add(trackID, ResultResolveTypes.LocalNeedsUpdating);
					}
				}
				lrs.bestSkill = Mathf.Max(bestSkill, lrs.bestSkill);

				if (!updateQueue.ContainsKey(trackID)) {
					if (stars < lrs.ratingAchieved) {
						updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
					} else if (stars > lrs.ratingAchieved) {
						updateQueue.Add(trackID, ResultResolveTypes.LocalNeedsUpdating);
					}
				}
				lrs.ratingAchieved = Mathf.Max(stars, lrs.ratingAchieved);
			}
		}

		if (updateQueue.Count > 0) {
			// notify the player data to be resolved
			Singleton<GameManager>.Instance.SessionData.onlineCampaignDataDiscrepancy = true;

			// Here every queued track, whatever its ResultResolveTypes value, is re-saved from the
			// local ghost file and reported online.
			foreach(KeyValuePair<int, ResultResolveTypes> kvp in updateQueue) {
				GhostCreator gc = new GhostCreator(TalviNia.PersistenceManager.Instance.GetPath() + kvp.Key);
				gc.LoadGhost();

				SaveLevelResults(kvp.Key, gc, false);
			}
		}

		//////// player data resolve
		try {
			// The inventory string is JSON with versionInfo.version and saveObject; any exception
			// is only logged, leaving PersistentPlayerData as it was.
			string rawSaveData = BRADALINOnlineManager.BRADALINInstance.GetInventoryRawData();

			JsonReader reader = new JsonReader(rawSaveData);
			var data = reader.Deserialize() as Dictionary<string, object>;
			
			if (data != null) {
				var pd = new PlayerData();
				var versionInfoData = data["versionInfo"] as Dictionary<string, object>;
				pd.OnLoadPersistentData(data["saveObject"], System.Convert.ToInt32(versionInfoData["version"]));
				
				if (pd.saveNumber > PersistentPlayerData.saveNumber) {
					PlayerData oldData = PersistentPlayerData;
					PersistentPlayerData = pd;

					// A lastRacedGlobalChallengeID of -1 means none, so an online copy without one
					// keeps the local challenge id.
					if (oldData.lastRacedGlobalChallengeID != -1 && pd.lastRacedGlobalChallengeID == -1) {
						// we want to preserve the latest raced challenge as we just completed
						PersistentPlayerData.lastRacedGlobalChallengeID = oldData.lastRacedGlobalChallengeID;
					}
				}
			}
		} catch (System.Exception e) {
			Debug.LogError("There was a problem deserializing player data " + e.ToString()); 
		}

		// The rating is recomputed from the merged data before friend challenges are reported and
		// the merged player data is saved and uploaded below.
		SavePlayerRating();

		if (Singleton<OnlineManager>.Instance.State == SocialWrapper.OnlineState.ONLINE) {
			foreach(ChallengeData cd in BRADALINOnlineManager.BRADALINInstance.FriendChallenges) {
				if (cd.status == SocialWrapper.ChallengeStatus.Accepted) {
					Rules.ChallengeTracks.TrackData trackData = RulesManager.Instance().GetByID<Rules.ChallengeTracks.TrackData>(cd.challengeTrackID);
					Rules.Scene trackScene = RulesManager.Instance().GetByName<Scene>(trackData.scene, true);
					// Each accepted friend challenge gets a report with fixed values 999.999 for
					// time and skill and rating 0, sent for the challenge track's scene id with
					// the challenge id as the last argument.
					BRADALINOnlineManager.BRADALINInstance.ReportScore(999.999f, 0, 999.999f, trackScene.id, 0, null, string.Empty, cd.challengeID);
				}
			}
		}

		if (ScreenContext.Instance != null) {
			ScreenContext.Instance.FireScreenEvent("refreshed_player_data", ScreenContext.Instance.gameObject);
		}

		SavePlayerData();

		Singleton<AchievementManager>.Instance.SetExportAchievements();

		Singleton<TutorialManager>.Instance.ExportTutorials();

	}

	/// <summary>
	/// Performs the same results merge through ResolveOnlineResultsWithLocalResults, but fetches
	/// player data asynchronously, so the player-data merge finishes later in PlayerDataCallback.
	/// </summary>
	public void OnlineManagerInitialize() {
		m_onlineManager = BRADALINOnlineManager.BRADALINInstance;

		ResolveOnlineResultsWithLocalResults();
		Debug.Log("<!> User SocialID:" + Singleton<OnlineManager>.Instance.User.socialID);
		ResolveOnlinePlayerDataWithLocal();

		if (Singleton<OnlineManager>.Instance.State == SocialWrapper.OnlineState.ONLINE) {
			foreach(ChallengeData cd in BRADALINOnlineManager.BRADALINInstance.FriendChallenges) {
				if (cd.status == SocialWrapper.ChallengeStatus.Accepted) {
					Rules.ChallengeTracks.TrackData trackData = RulesManager.Instance().GetByID<Rules.ChallengeTracks.TrackData>(cd.challengeTrackID);
					Rules.Scene trackScene = RulesManager.Instance().GetByName<Scene>(trackData.scene, true);
					BRADALINOnlineManager.BRADALINInstance.ReportScore(999.999f, 0, 999.999f, trackScene.id, 0, null, string.Empty, cd.challengeID);
				}
			}
		}
	}

	private void InitializeCampaignData() {
		CampaignData = new CampaignData();
		// A missing or unreadable file is swallowed, leaving a freshly constructed CampaignData.
		try {
			m_persistenceManager.LoadObject(TalviNia.PersistenceManager.Instance.GetPath() + "CampaignProgress.dat", CampaignData);
		} catch {

		}
	}

	/// <summary>
	/// Directory.GetFiles without a search option lists only top-level files, so subfolders of
	/// persistentDataPath are left in place.
	/// </summary>
	public static void ClearPlayerSavedData()
	{
		string[] delFiles = Directory.GetFiles(UnityEngine.Application.persistentDataPath);
		foreach (string file in delFiles)
		{
			File.Delete(file);
		}
	}

	public void SaveCampaignData()
	{
		CampaignData.AttemptSave();
	}
	
	public void SetDefaultSavedData()
	{
	}

	private void InitializePlayerData() {
		PersistentPlayerData = new PlayerData();
		bool ret = false;
		try {
			ret = m_persistenceManager.LoadObject(TalviNia.PersistenceManager.Instance.GetPath() + "PersistentPlayerData.dat", PersistentPlayerData);
		} catch {
			ret = false;
		}
		
		// When loading fails or throws, defaults are filled in and written straight to disk so the
		// next start finds a valid file.
		if(!ret) {
			PersistentPlayerData.PopulateWithDefaultData();
			TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "PersistentPlayerData.dat", PersistentPlayerData);
		}
	}

	/// <summary>
	/// saveNumber counts uploads and is what the merge code compares against the online copy;
	/// passing true writes only the local file and keeps the number, which is how just-adopted
	/// online data is stored without getting ahead of the server.
	/// </summary>
	public void SavePlayerData(bool skipOnlineSave=false) {

		if (!skipOnlineSave) {
			PersistentPlayerData.saveNumber++;
		}

		byte[] rawData = TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + "PersistentPlayerData.dat", PersistentPlayerData);

		// SaveObject returns the serialized bytes, decoded here with Encoding.Default; when the
		// string is too long the local file has already been written, and only the upload is
		// skipped.
		string strRaw = System.Text.Encoding.Default.GetString(rawData);
		if (strRaw.Length >= GameConst.PersistentData.MAX_PLAYERDATA_SIZE) {
			Debug.LogError("The string generated is too big to fit in the player inventory db field " + strRaw.Length);
			strRaw = null;
		}

		if (strRaw != null && !skipOnlineSave) {
			BRADALINOnlineManager.BRADALINInstance.SaveInventory(strRaw);
		}
	}

	public void ExportSavedData() {
	}

	/// <summary>
	/// Without a selected campaign it returns before replacing LevelResults, so the previous
	/// dictionary stays in use.
	/// </summary>
	public void InitializeLevelResults() {
		string campaignName = Singleton<GameManager>.Instance.SessionData.selectedCampaign;
		if (string.IsNullOrEmpty(campaignName)) {
			Debug.LogError("CampaignName is null so there is no campaign to load");
			return;
		}
		LevelResults = new Dictionary<int, LevelResultsStats>();
		Campaign activeCamp = RulesManager.Instance().GetByName<Campaign>(campaignName, true);
		foreach(Node node in activeCamp.nodeList) {
			LevelResultsStats lrs = new LevelResultsStats();
			int trackID = node.id;

			try {
				// Files are named path plus track id plus "_levelResultsStats.dat", for example
				// node 7 gives "7_levelResultsStats.dat"; a failed load is logged and the default
				// stats are still added.
				TalviNia.PersistenceManager.Instance.LoadObject(TalviNia.PersistenceManager.Instance.GetPath() + trackID + "_levelResultsStats.dat", lrs);
			} catch {
				Debug.Log("No valid data for TalviNia.PersistenceManager.Instance.GetPath() " + trackID + " GameConst.FileNames.LEVEL_RESULTS_STATS");
			}

			LevelResults.Add(trackID, lrs);

		}
	}

	/// <summary>
	/// Only tracks already in LevelResults are written; any other id is logged and nothing is saved
	/// or reported.
	/// </summary>
	public void SaveLevelResults(int level, GhostCreator ghostForResult, bool skipOnlineSave=false) {
		LevelResultsStats stat = null;
		if (LevelResults.ContainsKey(level)) {
			stat = LevelResults[level];
			TalviNia.PersistenceManager.Instance.SaveObject(TalviNia.PersistenceManager.Instance.GetPath() + level + "_levelResultsStats.dat", stat);
		} else {
			Debug.LogError("Trying to save LevelResults for a bad filename from level: " + level);
			return;
		}

		// try the online save here and squelch any errors
		if (!skipOnlineSave) {
			string base64Ghost = null;
			if (ghostForResult != null) {
				var bytes = ghostForResult.SaveGhost();
				base64Ghost = System.Text.Encoding.Default.GetString(bytes);
				if (base64Ghost.Length > GameConst.PersistentData.MAX_GHOST_SIZE) {
					Debug.LogError("We can't save this ghost as it is too big " + base64Ghost.Length);
					base64Ghost = null;
				}
			}

			m_onlineManager.ReportScore(stat.bestTime, stat.ratingAchieved, stat.bestSkill, level, 0, null, base64Ghost, 0);
		}
	}

	//////// GHOST CRUD

	public delegate void GhostResponse(GameObject playerObject, GhostCreator gc);

	private GameObject m_cachedGhostObject;
	private GhostResponse m_cachedGhostResponseCallback;
	/// <summary>
	/// When connected, ids without the "f:" prefix are sent as null, and the caller's object and
	/// callback are cached for RetrieveGhostCallback; offline, the local ghost file is loaded and
	/// the callback is invoked before this method returns.
	/// </summary>
	public void RetrieveGhost(string ghostID, int currentLevelID, GhostResponse callback, GameObject ghostObject) {
		if (BRADALINOnlineManager.BRADALINInstance.ServerConnected()) {
			// friends can only share ghosts
			if (!ghostID.StartsWith("f:")) {
				ghostID = null;
			}
			m_cachedGhostObject = ghostObject;
			m_cachedGhostResponseCallback = callback;
			BRADALINOnlineManager.BRADALINInstance.GetGhost(currentLevelID, RetrieveGhostCallback, ghostID);
		} else {
			GhostCreator gc = new GhostCreator(TalviNia.PersistenceManager.Instance.GetPath() + currentLevelID);
			gc.LoadGhost();
			callback.Invoke(ghostObject, gc);
		}
	}

	/// <summary>
	/// Returns null on an error code, a null response, no "Ghost" key or a failed parse; the ghost
	/// string has the same versionInfo and saveObject JSON layout as player data.
	/// </summary>
	private GhostCreator ProcessRetrievedGhost(object response, int error) {
		GhostCreator gc = null;
		
		if (error == 0 && response != null) {
			var d = response as Dictionary<string, object>;
			if (d.ContainsKey("Ghost")) {
				string str = d["Ghost"] as string;
				
				try {
					JsonReader reader = new JsonReader(new StringReader(str)); 
					var data = reader.Deserialize() as Dictionary<string, object>;
					
					if (data != null) {
						gc = new GhostCreator(string.Empty);
						
						var versionInfoData = data["versionInfo"] as Dictionary<string, object>;
						gc.RestoreGhost(data["saveObject"], System.Convert.ToInt32(versionInfoData["version"]));
					}
				} catch (System.Exception e) {
					Debug.LogError("There was a problem deserializing ghost : " + str + "\n" + e.ToString()); 
				}
			}
		}

		return gc;
	}

	/// <summary>
	/// The stored callback receives null when no ghost could be restored.
	/// </summary>
	private void RetrieveGhostCallback(object response, int error) {
		GhostCreator gc = ProcessRetrievedGhost(response, error);
		
		m_cachedGhostResponseCallback.Invoke(m_cachedGhostObject, gc);
	}

	//////// UTILITIES

	public int LevelProgress() {
		// Counts tracks with a rating above zero; ratings 3, 0 and 1 give 2.
		int progress = 0;

		foreach(LevelResultsStats levelStats in LevelResults.Values) {
			if (levelStats.ratingAchieved > 0) progress++;
		}

		return progress;
	}

	/// <summary>
	/// Scores are read before the offline check, and an offline state returns without merging;
	/// otherwise the merge matches OnUserDataRetrieved and the queue goes to
	/// ProcessResultSaveRequests.
	/// </summary>
	public void ResolveOnlineResultsWithLocalResults () {
		List<Dictionary<string, object>> scores = m_onlineManager.GetScoresOnLogin();

		if (m_onlineManager.State == SocialWrapper.OnlineState.OFFLINE) {
			return;
		}

		Dictionary<int, ResultResolveTypes> updateQueue = new Dictionary<int, ResultResolveTypes>();
		Dictionary<int, object> index = new Dictionary<int, object>();
		foreach(KeyValuePair<int, LevelResultsStats> kvp in LevelResults) {
			if (kvp.Value.bestTime < float.MaxValue) {
				index.Add(kvp.Key, null);
			}
		}
		if (scores != null) {
			foreach(Dictionary<string, object> scoreData in scores) {
				int trackID = System.Convert.ToInt32(scoreData["TrackID"]);
				if (!index.ContainsKey(trackID)) { // local version doesn't report to a value
					index.Add(trackID, scoreData);
				} else {
					index[trackID] = scoreData; // replace local entry
				}
			}
		}
		foreach(KeyValuePair<int, object> kvp in index) {
			LevelResultsStats lrs = null;
			int trackID = kvp.Key;

			if (LevelResults.ContainsKey(trackID)) {
				lrs = LevelResults[trackID];	
			} else {
				lrs = new LevelResultsStats();
			}

			Dictionary<string, object> onlineData = kvp.Value as Dictionary<string, object>;
			if (onlineData == null) { // there's no entry online
				updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
			} else {
				float bestTime = System.Convert.ToSingle(onlineData["Time"]);
				float bestSkill = System.Convert.ToSingle(onlineData["Score"]);
				int stars = System.Convert.ToInt32(onlineData["Stars"]);

				if (bestTime > lrs.bestTime) {
					updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
				} else if (bestTime < lrs.bestTime) {
					updateQueue.Add(trackID, ResultResolveTypes.LocalNeedsUpdating);
				}
				lrs.bestTime = Mathf.Min(bestTime, lrs.bestTime);

				if (!updateQueue.ContainsKey(trackID)) {
					if (bestSkill < lrs.bestSkill) {
						updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
					} else if (bestSkill > lrs.bestSkill) {
						updateQueue.Add(trackID, ResultResolveTypes.LocalNeedsUpdating);
					}
				}
				lrs.bestSkill = Mathf.Max(bestSkill, lrs.bestSkill);

				if (!updateQueue.ContainsKey(trackID)) {
					if (stars < lrs.ratingAchieved) {
						updateQueue.Add(trackID, ResultResolveTypes.OnlineNeedsUpdating);
					} else if (stars > lrs.ratingAchieved) {
						updateQueue.Add(trackID, ResultResolveTypes.LocalNeedsUpdating);
					}
				}
				lrs.ratingAchieved = Mathf.Max(stars, lrs.ratingAchieved);
			}
		}

		if (updateQueue.Count > 0) {
			// notify the player data to be resolved
			Singleton<GameManager>.Instance.SessionData.onlineCampaignDataDiscrepancy = true;

			ProcessResultSaveRequests(updateQueue);
		}
	}

	/// <summary>
	/// Tracks where online is better fetch the server ghost and are saved through
	/// FetchGhostCallback; the rest load the local ghost file and report the local results online.
	/// </summary>
	private void ProcessResultSaveRequests(Dictionary<int, ResultResolveTypes> results) {
		foreach(KeyValuePair<int, ResultResolveTypes> kvp in results) {
			if (kvp.Value == ResultResolveTypes.LocalNeedsUpdating) {
				BRADALINOnlineManager.BRADALINInstance.GetGhost(kvp.Key, FetchGhostCallback, null);
			} else {
				GhostCreator gc = new GhostCreator(TalviNia.PersistenceManager.Instance.GetPath() + kvp.Key);
				gc.LoadGhost();

				SaveLevelResults(kvp.Key, gc, false);
			}
		}
	}

	/// <summary>
	/// The track id comes from the response's "TrackID" entry, and results are saved with
	/// skipOnlineSave true, so an online-won track is stored locally without being reported back.
	/// </summary>
	private void FetchGhostCallback(object response, int error) {
		GhostCreator gc = ProcessRetrievedGhost(response, error);
		if (gc == null) {
			gc = ProcessRetrievedGhost(response, error);
		}

		if (error == 0 && response != null) {
			var d = response as Dictionary<string, object>;
			if (d.ContainsKey("TrackID")) {
				int trackID = System.Convert.ToInt32(d["TrackID"]);

				SaveLevelResults(trackID, gc, true);
			}
		}
	}	

	/// <summary>
	/// Exceptions from SetRating are swallowed so the cached user's Rating is still updated; User
	/// is cast to BRADALINOnlineUser before the assignment.
	/// </summary>
	public void SavePlayerRating() {
		int playerRating = GameLogicFunctions.DeterminePlayerRating();

		try {
			BRADALINOnlineManager.BRADALINInstance.SetRating(playerRating);
		} catch {
		}

		BRADALINOnlineUser ouser = BRADALINOnlineManager.BRADALINInstance.User as BRADALINOnlineUser;
		ouser.Rating = playerRating;
	}

	/// <summary>
	/// Default equipment is cleared first so the equipped list stored in player data fully replaces
	/// it.
	/// </summary>
	public void EquipInventoryPlayerFromPlayerData() {
		var equipList = CommonInventoryManager.ExtractListOfEquippedGear(Singleton<GameManager>.Instance.SavedData.PersistentPlayerData.inventory);
		
		var wargearManager = Singleton<GameManager>.Instance.SessionData.InventoryPlayerObject.GetComponent<WargearManager>() as WargearManager;
		wargearManager.ClearEquipment(); // clear default equipment
		foreach(string entry in equipList) {
			wargearManager.EquipmentModule.Equip(entry);
		}
	}

	/// <summary>
	/// Asynchronous; the merge and all follow-up work happen in PlayerDataCallback.
	/// </summary>
	public void ResolveOnlinePlayerDataWithLocal() {
		m_onlineManager.GetInventory(m_onlineManager.User.socialID, PlayerDataCallback);
	}

	/// <summary>
	/// Adopts the online player data when its saveNumber is higher and stores it locally only;
	/// otherwise the local data is uploaded with an incremented number. Example: local 12 and
	/// online 15 store online data as 15; local 15 and online 12, or equal numbers, upload the
	/// local data as 16.
	/// </summary>
	private void PlayerDataCallback(object response, int error) {
		if (error == 0 && response != null) {
			try {
				var d = response as Dictionary<string, object>;
				JsonReader reader = new JsonReader(new StringReader(d["Inventory"] as string)); 
				var data = reader.Deserialize() as Dictionary<string, object>;

				bool skipSave = false;
				if (data != null) {
					Debug.Log("concile: Reconciling player data");
					var pd = new PlayerData();
					var versionInfoData = data["versionInfo"] as Dictionary<string, object>;
					pd.OnLoadPersistentData(data["saveObject"], System.Convert.ToInt32(versionInfoData["version"]));
					
					if (pd.saveNumber > PersistentPlayerData.saveNumber) {
						PlayerData oldData = PersistentPlayerData;
						PersistentPlayerData = pd;

						if (oldData.lastRacedGlobalChallengeID != -1 && pd.lastRacedGlobalChallengeID == -1) {
							// we want to preserve the latest raced challenge as we just completed
							PersistentPlayerData.lastRacedGlobalChallengeID = oldData.lastRacedGlobalChallengeID;
						}

						SavePlayerData(true);
						skipSave = true;
					}
				}

				// On an error code or a parse failure nothing is saved, but equipment, rating and
				// the screen event below still run.
				if (!skipSave) {
					SavePlayerData();
				}
			} catch (System.Exception e) {
				Debug.LogError("There was a problem deserializing player data " + e.ToString()); 
			}
		}

		EquipInventoryPlayerFromPlayerData();
		SavePlayerRating();

		if (ScreenContext.Instance != null) {
			ScreenContext.Instance.FireScreenEvent("refreshed_player_data", ScreenContext.Instance.gameObject);
		}
	
	}

	/// <summary>
	/// A failed load is swallowed and leaves an empty TransactionData.
	/// </summary>
	private void InitializeTransactionData()
	{
		StoredTransactionData = new TransactionData();
		try
		{
			m_persistenceManager.LoadObject(TalviNia.PersistenceManager.Instance.GetPath() + "Transactions.dat", StoredTransactionData);
		}
		catch
		{
		}
	}

}
