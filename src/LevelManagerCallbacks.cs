/*
 * Hooks the racing game into the level manager's lifecycle: it sets up player shaders and fog on
 * scene entry, spawns and configures players, and turns opponents into replay ghosts from JSON or
 * an async fetch. At level start it activates ghosts and fires rules events. At level completion
 * it picks a handler by race type, and each handler writes a fresh results object into SessionData
 * and, for challenges, records a GhostCreator of the player's inputs. On leaving the scene it
 * reads those results back to report scores online and choose the next screen. The completion
 * handler must therefore run before OnLeaveGameScene; for Campaign, ProcessEndOfLevelInfo also
 * relies on the setBestTime flag set by CampaignLevelComplete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TalviNia;
using Rules;
using UnityEngine;
using Utilities;

/// <summary>
/// Holds no fields; state passes between the callbacks through SessionData and SavedData on the
/// GameManager singleton.
/// </summary>
public class LevelManagerCallbacks : CommonLevelManagerCallbacks
{
	/// <summary>
	/// Picks shaders for the main player's skinned mesh materials by quality level, then copies the
	/// scene's fog start, end and colour into each material whose shader exposes those properties.
	/// </summary>
	public override void OnEnterGameScene()
	{
		//Force the shader to deal with global fog on spawn

		var playerPrefab = Singleton<LevelManager>.Instance.MainPlayer;
		// The main player needs a SkinnedMeshRenderer in its hierarchy, because smr is used below
		// without a null check; Renderer.materials gives this renderer's own material instances,
		// so shader swaps here leave the shared assets alone.
		SkinnedMeshRenderer smr = playerPrefab.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer;

		// Quality level 0 puts the flat fog shader on both matched materials and uses a 100-unit
		// far clip; every other level uses the outline shaders and a 400-unit far clip.
		if(QualitySettings.GetQualityLevel() == 0)
		{
			foreach(var thisMaterial in smr.materials)
			{
				// Names are matched by substring, so the instance suffix Unity adds to material
				// names still matches; a material that matches neither name keeps its shader and
				// is only logged.
				if(thisMaterial.name.Contains("ski_cloth_mat"))
				{
					thisMaterial.shader = Shader.Find("GARLETOR/FlatFog");
				}
				else if(thisMaterial.name.Contains("ski_shiny_t1_mat"))
				{
					thisMaterial.shader = Shader.Find("GARLETOR/FlatFog");
				}
				else
				{
					Debug.Log("warning : which shader should " + thisMaterial.name + " use.");
				}
			}
	
			//Shorten the clipping plane on the camera to make the fog work
			Singleton<LevelManager>.Instance.GameplayCamera.camera.farClipPlane = 100.0f;
		}
		else
		{
			foreach(var thisMaterial in smr.materials)
			{
				if(thisMaterial.name.Contains("ski_cloth_mat"))
				{
					thisMaterial.shader = Shader.Find("GARLETOR/OutlineToonFog");
				}
				else if(thisMaterial.name.Contains("ski_shiny_t1_mat"))
				{
					thisMaterial.shader = Shader.Find("GARLETOR/OutlineSpheremapFog");
				}
				else
				{
					Debug.Log("warning : which shader should " + thisMaterial.name + " use.");
				}
			}
	
			//Shorten the clipping plane on the camera to make the fog work
			Singleton<LevelManager>.Instance.GameplayCamera.camera.farClipPlane = 400.0f;
		}

		//Its not great to assume this worked, but we will postpone error checking
		foreach(var thisMaterial in smr.materials)
		{
			// Only materials whose current shader has _FogStart receive values, so the unmatched
			// materials above are skipped if their shader lacks it.
			if(thisMaterial.HasProperty("_FogStart"))
			{
				thisMaterial.SetFloat("_FogStart", Singleton<LevelManager>.Instance.SceneDefinition.fogStart);
				thisMaterial.SetFloat("_FogEnd", Singleton<LevelManager>.Instance.SceneDefinition.fogEnd);
				
				// fogColor must hold at least four comma-separated numbers, read as red, green,
				// blue, alpha; for example "0.5,0.6,0.7,1" gives Color(0.5, 0.6, 0.7, 1), and
				// invariant culture keeps '.' as the decimal mark whatever the device locale.
				var colourData = Singleton<LevelManager>.Instance.SceneDefinition.fogColor.Split(",".ToCharArray());
				Color fogColor = new Color(Convert.ToSingle(colourData[0], CultureInfo.InvariantCulture), Convert.ToSingle(colourData[1], CultureInfo.InvariantCulture), Convert.ToSingle(colourData[2], CultureInfo.InvariantCulture), Convert.ToSingle(colourData[3], CultureInfo.InvariantCulture));
				thisMaterial.SetColor("_FogColor", fogColor);
			}
		}

	}
	
	/// <summary>
	/// Activates ghost playback on players, fires "level_start" through the SceneController's
	/// RulesHandle with the main player as both object arguments, and adds the "challengeLevel"
	/// status to the main player only in Challenge races.
	/// </summary>
	public override void levelEvent_OnLevelStart()
	{
		foreach(var thisPlayer in Singleton<LevelManager>.Instance.Players)
		{
			var ghostController = thisPlayer.GetComponent<GhostController>();
			// GhostController is added only by RetrieveGhostCallback, so only opponents set up as
			// ghosts are affected here.
			if(ghostController != null)
			{
				ghostController.Active = true;	
			}
		}
		
		Singleton<SceneController>.Instance.GetComponent<RulesHandle>().FireEvent("level_start", Singleton<LevelManager>.Instance.MainPlayer, Singleton<LevelManager>.Instance.MainPlayer);

		//Add the challenge status
		if(Singleton<GameManager>.Instance.SessionData.raceSetupData.type == SessionData.RaceSetupData.RaceType.Challenge)
		{
			Status challengeLevelStatus = RulesManager.Instance().GetByName<Status>("challengeLevel");
			GameObject mainPlayer = Singleton<LevelManager>.Instance.MainPlayer;
			mainPlayer.GetComponent<RulesHandle>().RulesMixin.AddStatus(challengeLevelStatus, mainPlayer, mainPlayer);
		}
	}
	/// <summary>
	/// Encodes the boosts used as short codes, "w" for usingWax and "u" for usingUllr; with both on
	/// the list is ["w","u"], and with neither an empty list is still passed to SetBoosts.
	/// </summary>
	private static void StoreBoostsForGhost(SessionData.RaceSetupData raceSetupData, GhostCreator gc)
	{
		var usedBoosts = new List<string>();
		if(raceSetupData.usingWax) 
			usedBoosts.Add("w");
		if(raceSetupData.usingUllr)
			usedBoosts.Add("u");
		gc.SetBoosts(usedBoosts);
	}

	/// <summary>
	/// Success predicate for GetLevelEventStats: a rating counts only when it converts to exactly
	/// 100, so 99.9 is a failure.
	/// </summary>
	private bool ObstacleStatsSuccessFunc(object o)
	{
		float rating = Convert.ToSingle(o);
		return rating == 100f;
	}

	/// <summary>
	/// Runs from OnLeaveGameScene for Campaign races, after CampaignLevelComplete has created
	/// raceResultsData. It adds per-type skill stats, updates the saved best skill, and, when a new
	/// best time was set by a player who is not itself a ghost, builds a ghost of this run for the
	/// results screen.
	/// </summary>
	private void ProcessEndOfLevelInfo()
	{
		SessionData.RaceSetupData raceSetupData = Singleton<GameManager>.Instance.SessionData.raceSetupData;
		SessionData.RaceResultsData raceResultsData = Singleton<GameManager>.Instance.SessionData.raceResultsData;
		// nodeID stays 0 unless both a campaign and a mission are set; it selects the saved
		// LevelResults entry and suffixes the ghost save path.
		var nodeID = 0;
		if (Singleton<GameManager>.Instance.SessionData.currentCampaign != null && Singleton<GameManager>.Instance.SessionData.currentMission != null)
		{
			nodeID = Singleton<GameManager>.Instance.SessionData.currentNode.id;
		}

		// LevelResultsStats is a class, so changes to levelStats land directly in SavedData.
		LevelResultsStats levelStats = Singleton<GameManager>.Instance.SavedData.LevelResults[nodeID];

		LevelEventTracker tracker = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<LevelEventTracker>();
		// One key set feeds both the average and the per-type stats; the lookups below expect an
		// entry for each of these keys plus "TAKS".
		string[] pointsTypes = new string[] { "JS", "TAS", "SS", "PJAS" };
		float avgPoint = tracker.RetrieveAverageScoreForLevel(pointsTypes);
		Dictionary<string, LevelEventStats> statsDictionary = tracker.GetLevelEventStats(pointsTypes, ObstacleStatsSuccessFunc);

		raceResultsData.startStats = statsDictionary["SS"];
		raceResultsData.jumpStats = statsDictionary["JS"];
		raceResultsData.turnStats = statsDictionary["TAS"];
		raceResultsData.proJumpStats = statsDictionary["PJAS"];
		raceResultsData.allObstacleStats = statsDictionary["TAKS"];
		// The average is rounded to two places before the best-skill comparison; for example,
		// 87.456 becomes 87.46.
		raceResultsData.levelSkillAverage = (float)System.Math.Round(avgPoint, 2);
		

		// The test is strictly greater, so equalling the stored best leaves setBestSkill false;
		// bestSkill starts at 0 in a new record.
		if (raceResultsData.levelSkillAverage > levelStats.bestSkill)
		{
			levelStats.bestSkill = raceResultsData.levelSkillAverage;
			raceResultsData.setBestSkill = true;
		}

		
		// For example, at node 7 the ghost path is the persistence path followed by "7";
		// OfType<string> keeps only the string entries of the equipment list.
		if (Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GhostController>() == null 
		    && raceResultsData.setBestTime)
		{
			var playerGear = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<WargearManager>().EquipmentModule;
			var gear = playerGear.GetEquipmentList();
			var gc = new GhostCreator(PersistenceManager.Instance.GetPath()+ nodeID);
			var ghostInputEvents = RetrieveGhostEvents();
			gc.SetInputEvents(ghostInputEvents);
			gc.SetGear(gear.OfType<string>().ToList());
			StoreBoostsForGhost(raceSetupData, gc);
			raceResultsData.ghostForResult = gc;
		}
	}


	/// <summary>
	/// Replaces raceResultsData with a new object and takes the main player's time rounded to three
	/// places, then tests each mission of the current node against that time. It adds a win or loss
	/// status, shows the banner and fills the results, and updates the saved best time and rating
	/// only when the lap is valid.
	/// </summary>
	private void CampaignLevelComplete()
	{
		SessionData sessionData = Singleton<GameManager>.Instance.SessionData;
		// Creating the object here drops any earlier results in the session; ProcessEndOfLevelInfo
		// later adds to this same instance.
		SessionData.RaceResultsData raceResultsData = sessionData.raceResultsData = new SessionData.RaceResultsData();
		var nodeID = 0;
		if (sessionData.currentCampaign != null && sessionData.currentMission != null)
		{
			nodeID = sessionData.currentNode.id;
		}

		LevelResultsStats levelStats = Singleton<GameManager>.Instance.SavedData.LevelResults[nodeID];

		float lvlTime = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>().GetTimeScore();
		//round to 3 decimal places
		lvlTime = (float)System.Math.Round(lvlTime, 3);

		//replay the points (and time) was too small so we need to add some bit of score to this because the attempt wasn't considered as valid
		bool invalidLap = false;
		// A time of 5 seconds or less is invalid: it becomes 3600, so it fails any Time mission
		// whose value is 3600 or less, and the recorded level events are dumped to the error log;
		// invalidLap also keeps the saved best time and rating unchanged.
		if (lvlTime <= 5.0f)
		{
			invalidLap = true;
			lvlTime = 3600f;
			
			string outLog = "There was an unrealistic time being entered for this race \n";
			LevelEventTracker tracker = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<LevelEventTracker>();
			var data = tracker.GetCurrentData().m_levelEvents;
			foreach (var evt in data)
			{
				outLog += " - LevelEvent " + evt.Key;
				outLog += "\t ID : " + evt.Value.ID;
				outLog += "\t Progress : " + evt.Value.Progress;
				outLog += "\t Index : " + evt.Value.Index;
				foreach (var key in evt.Value.MetaData.Keys)
				{
					outLog += "\t\t MedaData: " + key;
				}
				outLog += "\n";
			}

			Debug.LogError(outLog);
		}

		
		var winForSomeWork = false;
		var beatGhost = false;
		List<int> completedRaceIDs = new List<int>();
		List<int> newCompletedRaceIDs = new List<int>();
		List<Mission> completedMissions = new List<Mission>();
		List<Mission> newCompletedMissions = new List<Mission>();

		// The index i is both the mission's position and its race ID. A mission is new when i + 1
		// exceeds ratingAchieved; with a rating of 1, missions 1 and 2 are new but mission 0 is
		// not.
		for (var i = 0; i < sessionData.currentNode.missionList.Count; i++)
		{
			var mission = sessionData.currentNode.missionList[i];

			// Missions whose conditions fail are skipped, so they count as neither completed nor
			// new.
			if (mission.conditions.Evaluate("LevelManagerCallback.OnLevelComplete", mission, mission))
			{
				bool win = false;
				switch (mission.type)
				{
					case "Time":
						if (lvlTime < mission.value)
						{
							win = true;
						}
						break;
					// TimeRecord compares against the race's target goal value rather than the
					// mission's own value, and it is the only type that sets beatGhost and
					// declares the win directly.
					case "TimeRecord":
						if (lvlTime < sessionData.raceSetupData.targetGoal.goalValue)
						{
							win = true;
							winForSomeWork = true;
							beatGhost = true;
						}
						break;
					default:
						Debug.LogError("What type of mission have we finished : " + mission.type);
						break;
				}

				if (win)
				{
					completedRaceIDs.Add(i);
					completedMissions.Add(mission);

					if (i + 1 > levelStats.ratingAchieved)
					{
						newCompletedRaceIDs.Add(i);
						newCompletedMissions.Add(mission);
					}
				}
			}
		}

		// Without a TimeRecord win, the race still counts as won when any mission is newly
		// completed, or when the targeted mission is among those completed.
		if (!winForSomeWork)
		{
			if (newCompletedMissions.Count > 0)
			{
				// this actually records if ANY mission was beat, not just the specific mission challenged
				winForSomeWork = true;
				raceResultsData.newMissionAchieved = true;
			}
			else if (sessionData.raceSetupData.targetGoal.mission != null &&
			         completedMissions.Contains(sessionData.raceSetupData.targetGoal.mission))
			{
				winForSomeWork = true;
			}
		}


		//we've finished a race
		//Lets do the rules bits..
		
		string status = "loser";
		if (winForSomeWork)
		{
			// A newly completed race ID 2 gives "winner_gold"; with a rating of 2, completing
			// missions 0 to 2 earns gold, while the same run with a rating of 3 gives plain
			// "winner".
			if (newCompletedRaceIDs.Contains(2))
				status = "winner_gold";
			else
				status = "winner";
		}
		
		Status winnerStatus = RulesManager.Instance().GetByName<Status>(status);
		GameObject mainPlayer = Singleton<LevelManager>.Instance.MainPlayer;
		mainPlayer.GetComponent<RulesHandle>().RulesMixin.AddStatus(winnerStatus, mainPlayer, mainPlayer);
		
		ResultsBannerModule.BannerContext banner;
		if (winForSomeWork)
		{
			banner = ResultsBannerModule.BannerContext.WinTime;
		}
		else
		{
			banner = ResultsBannerModule.BannerContext.LoseTime;
		}

        PlayerHUD.instance.ShowResultsBanner(banner);
		Mission bonusMission = null;
		// bonusMission is the first mission tagged "bonus", or null when there is none.
		foreach (Mission mission in sessionData.currentNode.missionList)
		{
			if (mission.tags.Contains("bonus"))
			{
				bonusMission = mission;
				break;
			}
		}
		raceResultsData.completedRaceIDs = completedRaceIDs;
		raceResultsData.defeatedGhost = beatGhost;
		raceResultsData.win = winForSomeWork;
		raceResultsData.levelTime = lvlTime;
		// levelBestTime is read before the update below, so the results carry the previous best
		// next to this run's time.
		raceResultsData.levelBestTime = levelStats.bestTime;
		raceResultsData.completedMissions = completedMissions;
		raceResultsData.newCompletedMissions = newCompletedMissions;
		raceResultsData.newCompletedRaceIDs = newCompletedRaceIDs;
		raceResultsData.bonusMission = bonusMission;
		if (!invalidLap)
		{
			// bestTime starts at float.MaxValue, so the first valid run always sets a best.
			if (lvlTime < levelStats.bestTime)
			{
				levelStats.bestTime = lvlTime;
				raceResultsData.setBestTime = true;
			}
			// The rating is the number of missions completed in this run, never lowered by Max;
			// completing only mission 2 counts as 1.
			levelStats.ratingAchieved = Mathf.Max(completedMissions.Count, levelStats.ratingAchieved);
		}
	}


	/// <summary>
	/// Pulls the main player's recorded "SET" and "IE" events from its LevelEventTracker; they
	/// become the input list stored in a GhostCreator.
	/// </summary>
	private static List<LevelEvent> RetrieveGhostEvents()
	{
		var tracker = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<LevelEventTracker>();
		var ghostEvents = tracker.ExtractGhostDataEvents(new string[]{"SET", "IE"});
		return ghostEvents;

	}

	
	/// <summary>
	/// For friend challenges it stores the unrounded time and always records a ghost under the
	/// shared "challenge_data" path; OnLeaveGameScene later reads both back.
	/// </summary>
	private void ChallengeLevelComplete()
	{
		SessionData.RaceResultsData raceResultsData = new SessionData.RaceResultsData();
		GameplayStatTracker stats = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>();
		raceResultsData.levelTime = stats.GetTimeScore();

		var playerGear = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<WargearManager>().EquipmentModule;
		var gear = playerGear.GetEquipmentList();
		var gc = new GhostCreator(PersistenceManager.Instance.GetPath() + "challenge_data");
		var ghostInputEvents = RetrieveGhostEvents();
		gc.SetInputEvents(ghostInputEvents);
		gc.SetGear(gear.OfType<string>().ToList());
		StoreBoostsForGhost(Singleton<GameManager>.Instance.SessionData.raceSetupData, gc);
		raceResultsData.ghostForResult = gc;
		Singleton<GameManager>.Instance.SessionData.raceResultsData = raceResultsData;
	}
	

	/// <summary>
	/// Chooses the results banner from the challenge end time and the personal best, then records a
	/// ghost the same way as a friend challenge, for OnLeaveGameScene to upload.
	/// </summary>
	private void GlobalChallengeLevelComplete()
	{
		SessionData.RaceResultsData raceResultsData = new SessionData.RaceResultsData();
		
		//time remaining goes to challengeEndTime minus current time

		ResultsBannerModule.BannerContext banner;
		// globalChallengeEndTime must be set; if it is null, the difference is null and .Value
		// below throws.
		TimeSpan? challangeTimeLeft = Singleton<GameManager>.Instance.SessionData.globalChallengeEndTime - DateTime.UtcNow;
		GameplayStatTracker stats = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<GameplayStatTracker>();
		raceResultsData.levelTime = stats.GetTimeScore();
		

		// Expiry takes precedence, and leaves challengeScoreIsPersonalBest as it was. Lower times
		// are better: only a strictly smaller time is a personal best, and an equal time is stored
		// as the lost score.
		if (challangeTimeLeft.Value.TotalSeconds <= 0.0)
		{
			banner = ResultsBannerModule.BannerContext.TimeExpired;
		}
		else if (raceResultsData.levelTime < Singleton<GameManager>.Instance.SessionData.challengeRacePersonalBestScore)
		{
			Singleton<GameManager>.Instance.SessionData.challengeScoreIsPersonalBest = true;
			banner = ResultsBannerModule.BannerContext.PersonalBest;
		}
		else
		{
			Singleton<GameManager>.Instance.SessionData.challengeScoreIsPersonalBest = false;
			Singleton<GameManager>.Instance.SessionData.challengeRaceLostScore = raceResultsData.levelTime;
			banner = ResultsBannerModule.BannerContext.LoseTime;
		}

		PlayerHUD.instance.ShowResultsBanner(banner);
		
		//set gear
		var playerGear = Singleton<LevelManager>.Instance.MainPlayer.GetComponent<WargearManager>().EquipmentModule;
		var gear = playerGear.GetEquipmentList();
		var gc = new GhostCreator(PersistenceManager.Instance.GetPath() + "challenge_data");
		var ghostInputEvents = RetrieveGhostEvents();
		gc.SetInputEvents(ghostInputEvents);
		gc.SetGear(gear.OfType<string>().ToList());
		StoreBoostsForGhost(Singleton<GameManager>.Instance.SessionData.raceSetupData, gc);
		raceResultsData.ghostForResult = gc;

		Singleton<GameManager>.Instance.SessionData.raceResultsData = raceResultsData;
		
	}	

	/// <summary>
	/// Dispatches completion by race type; any other type builds no results and leaves
	/// raceResultsData as it was.
	/// </summary>
	public override void levelEvent_OnLevelComplete()
	{
		switch(Singleton<GameManager>.Instance.SessionData.raceSetupData.type)
		{
			case SessionData.RaceSetupData.RaceType.Campaign:
				CampaignLevelComplete();
			break;
			
			case SessionData.RaceSetupData.RaceType.GlobalChallenge:
				GlobalChallengeLevelComplete();
			break;
			
			case SessionData.RaceSetupData.RaceType.Challenge:
				ChallengeLevelComplete();
			break;

		}


	}
	
	private static void StorePersistentRaceResults(GameplayStatTracker gst)
	{
	
	}

	/// <summary>
	/// Finds the spawn node by tag and maps the player to a character rules object through
	/// characterData, then spawns it at the node's position and rotation. It applies the spawn's
	/// statuses, and adds an EventTriggerAgent only when a trigger list is given.
	/// </summary>
	public override GameObject SpawnPlayer(PlayerSpawn playerSpawnData)
	{
		SpawnNode spawnNode = Singleton<LevelManager>.Instance.GetSceneSpawnNodeWithTag(playerSpawnData.spawner);

		// The cast expects characterData to hold a rule name string for this player.
		var characterRuleName = (string)Singleton<GameManager>.Instance.SessionData.characterData[playerSpawnData.player];
		Rules.Object characterRuleObject = RulesManager.Instance().GetByName<Rules.Object>(characterRuleName);

		GameObject playerObject = WorldObjectHelpers.SpawnObject(null, playerSpawnData.player, characterRuleObject, spawnNode.transform.position, spawnNode.transform.rotation);
		GameRulesHandle rulesHandle = playerObject.GetComponent<GameRulesHandle>();
		foreach (Status status in playerSpawnData.statusList)
		{
			rulesHandle.RulesMixin.AddStatus(status, playerObject, playerObject);
		}

		if (playerSpawnData.eventTriggerList != null)
		{
			EventTriggerAgent eventTriggerAgent = playerObject.AddComponent<EventTriggerAgent>();
			eventTriggerAgent.SetEventTriggers(playerSpawnData.eventTriggerList);
		}

		return playerObject;
	}

	/// <summary>
	/// Subscribes to scene node changes, turns AI off through the rules mixin, and adds the logic
	/// handler and LevelEventTracker; without that tracker, SetupNonUserPlayer switches the
	/// opponent off.
	/// </summary>
	public override void SetupPlayer(PlayerSpawn spawnData, GameObject playerObject)
	{
		EntityController ec = playerObject.GetComponent<EntityController>();
		ec.OnChangeSceneNode += entityEvent_OnChangeSceneNode;
		RulesMixin rulesMixin = RulesSystemCallbacks.Instance.GetRulesMixin(playerObject);
		rulesMixin.OnDisableAI(playerObject);
		playerObject.AddComponent<GameplayLogicHandler>();
		playerObject.AddComponent<LevelEventTracker>();
		
		Singleton<GameplayTuningManager>.Instance.SetGameplayTuningVariablesForLevel(playerObject);
		
	}

	/// <summary>
	/// The GameplayStatTracker added here, reset to 0, is the one whose GetTimeScore the completion
	/// handlers read; in global challenges the gear is refreshed with the challenge's fixed stats
	/// instead of owned gear.
	/// </summary>
	public override void SetupMainPlayer(PlayerSpawn spawnData, GameObject playerObject)
	{
		playerObject.AddComponent<GameplayInputHandler>();
		playerObject.AddComponent<GameplayStatTracker>().ResetTimeScore(0);

		GearTracker gearTracker = playerObject.GetComponent<GearTracker>();
		SessionData sessionData = Singleton<GameManager>.Instance.SessionData;
		if (sessionData.raceSetupData.type == SessionData.RaceSetupData.RaceType.GlobalChallenge)
		{
			GlobalChallengeData globalChallengeData= sessionData.globalChallengeData;
			ChallengeStats challengeStats = new ChallengeStats(globalChallengeData.statSpeed, 
			                                                   globalChallengeData.statTurnSpeed, 
			                                                   globalChallengeData.statJumpSpeed, 
			                                                   globalChallengeData.statTurnAssist, 
			                                                   globalChallengeData.statJumpAssist);
			gearTracker.RefreshGear(null, challengeStats);
		}
		else
		{
			gearTracker.RefreshGear();
		}
	}

	/// <summary>
	/// Sets up an opponent as a ghost. Priority order: the friend challenge ghost JSON, then the
	/// race setup ghost JSON, then an async fetch by ghostID. If no source is found the opponent
	/// is switched off.
	/// </summary>
	public override void SetupNonUserPlayer(PlayerSpawn spawnData, GameObject playerObject)
	{
		LevelEventTracker playerInputEvents = playerObject.GetComponent<LevelEventTracker>();
		if (playerInputEvents != null)
		{
			int nodeId = 0;
			if (Singleton<GameManager>.Instance.SessionData.currentCampaign != null &&
			    Singleton<GameManager>.Instance.SessionData.currentMission != null)
			{
				nodeId = Singleton<GameManager>.Instance.SessionData.currentNode.id;
			}

			string rawGhost = string.Empty;

			// A friend challenge ghost takes precedence over the race setup ghost; only when both
			// are empty does the ghostID fetch run.
			if (!string.IsNullOrEmpty(Singleton<GameManager>.Instance.SessionData.friendChallengeData.ghostData))
			{
				rawGhost = Singleton<GameManager>.Instance.SessionData.friendChallengeData.ghostData;
			}
			else if (!string.IsNullOrEmpty(Singleton<GameManager>.Instance.SessionData.raceSetupData.rawGhostData))
			{
				rawGhost = Singleton<GameManager>.Instance.SessionData.raceSetupData.rawGhostData;
			}

			if (!string.IsNullOrEmpty(rawGhost))
			{
				try
				{
					// The JSON must be an object with "saveObject" and "versionInfo" containing
					// "version"; bad JSON or a missing key is caught and logged, and the opponent
					// then stays active without a GhostController.
					JsonFx.Json.JsonReader reader = new JsonFx.Json.JsonReader(new StringReader(rawGhost));
					Dictionary<string, object> outerDictionary = reader.Deserialize() as Dictionary<String, object>;
					if (outerDictionary != null)
					{
						var gc = new GhostCreator(string.Empty);
						Dictionary<string, object> versionInfo = outerDictionary["versionInfo"] as Dictionary<String, object>;
						gc.RestoreGhost(outerDictionary["saveObject"], Convert.ToInt32(versionInfo["version"]));
						RetrieveGhostCallback(playerObject, gc);
					}
				}
				catch(Exception e)
				{
					Debug.LogError("There was a problem deserializing ghost " + e);

				}
			}
			else
			{
				var ghostID = Singleton<GameManager>.Instance.SessionData.raceSetupData.ghostID;
				if (!string.IsNullOrEmpty(ghostID))
				{
					// The fetch is asynchronous; playerObject is passed through so
					// RetrieveGhostCallback can configure this opponent when the response arrives.
					Singleton<GameManager>.Instance.SavedData.RetrieveGhost(ghostID, nodeId, new SavedData.GhostResponse(RetrieveGhostCallback), playerObject);
				}
				else
				{
					playerObject.SetActive(false);
				}
			}
		}
		else
		{
			//we can't operate as a ghost so kill ourselves!
			playerObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shared by inline JSON ghosts and fetched ones. It equips the ghost's recorded gear,
	/// refreshes stats (with challenge stats in global challenges) and attaches a GhostController
	/// with the recorded events; a null ghost or an empty event list disables the opponent.
	/// </summary>
	private static void RetrieveGhostCallback(GameObject playerObject, GhostCreator gc)
	{
		if (gc != null)
		{
			if (gc.GetGear() != null)
			{
				
				var playerGear = playerObject.GetComponent<WargearManager>().EquipmentModule;
				foreach (string gear in gc.GetGear())
					playerGear.Equip(gear);
				
				GearTracker gearTracker = playerObject.GetComponent<GearTracker>();
				SessionData sessionData = Singleton<GameManager>.Instance.SessionData;
				if (sessionData.raceSetupData.type == SessionData.RaceSetupData.RaceType.GlobalChallenge)
				{
					GlobalChallengeData globalChallengeData= sessionData.globalChallengeData;
					ChallengeStats challengeStats = new ChallengeStats(globalChallengeData.statSpeed, 
					                                                   globalChallengeData.statTurnSpeed, 
					                                                   globalChallengeData.statJumpSpeed, 
					                                                   globalChallengeData.statTurnAssist, 
					                                                   globalChallengeData.statJumpAssist);
					gearTracker.RefreshGear(gc, challengeStats);
				}
				else
				{
					gearTracker.RefreshGear(gc);
				}

				GameLogicFunctions.EquipPlayerObjectFromWargearManager(playerObject);
				// This is a global PlayerPrefs flag, written whenever any ghost brings gear.
				PlayerPrefs.SetInt("dontUseDisplayGear", 1);
			}


			List<LevelEvent> gcInputEvents = gc.GetInputEvents();
			if (gcInputEvents != null && gcInputEvents.Count > 0)
			{
				GhostController ghostController = playerObject.AddComponent<GhostController>();
				ghostController.SetLevelEvents(gcInputEvents);
			}
			else
			{
				playerObject.SetActive(false);
			}
		}
		else
		{
		playerObject.SetActive(false);
		}
	}

	/// <summary>
	/// Draws tuning gizmos from an event node's rules statuses. Turn is checked first, so a node
	/// tagged both turn and jump draws only turn ranges; exitTurn draws the exit segment, and a
	/// node with none of these statuses draws nothing.
	/// </summary>
	public override void RegisterEventNodeCallback(CommonSceneNode.LaneData.EventNodeData eventNodeData, Spline spline)
	{
		bool isTurn = Array.Exists(eventNodeData.eventNode.m_rulesStatuses, delegate(string s) {return ((s.Equals("turnLeft")) || (s.Equals("turnRight")));});
		bool isTurnExit = Array.Exists(eventNodeData.eventNode.m_rulesStatuses, delegate(string s) {return s.Equals("exitTurn");});
		bool isJump = Array.Exists(eventNodeData.eventNode.m_rulesStatuses, delegate(string s) {return s.Equals("jump");});

		if (isTurn)
		{
			Singleton<GameplayTuningManager>.Instance.GizmoHelperDrawTurnRanges(eventNodeData.eventNode, spline, eventNodeData.splinePercentage, GameplayTuningManager.ActionSegment.Enter);
		}
		else if (isTurnExit)
		{
			Singleton<GameplayTuningManager>.Instance.GizmoHelperDrawTurnRanges(eventNodeData.eventNode, spline, eventNodeData.splinePercentage, GameplayTuningManager.ActionSegment.Exit);
		}
		else if (isJump)
		{
			Singleton<GameplayTuningManager>.Instance.GizmoHelperDrawJumpRanges(eventNodeData.eventNode, spline, eventNodeData.splinePercentage);
		}
	}

	/// <summary>
	/// For Campaign it finishes the results first, then picks the next scene by race type. Global
	/// challenges upload the score and ghost only if time remains and the social network is
	/// connected; friend challenges report the score and either send a new challenge or settle a
	/// received one. Other race types make no transition.
	/// </summary>
	public override void OnLeaveGameScene()
	{

		//hack to make kiosk not throw exception
		if (Singleton<GameManager>.Instance.SessionData.raceSetupData.type == SessionData.RaceSetupData.RaceType.Campaign)
		{
			ProcessEndOfLevelInfo();
				SendSwrveRaceFinishedEvent();
		}
		GameManager gm = Singleton<GameManager>.Instance;

		switch (gm.SessionData.raceSetupData.type)
		{
			case SessionData.RaceSetupData.RaceType.Campaign:
				gm.TransitionScene("level_results_screen");
			break;
			case SessionData.RaceSetupData.RaceType.GlobalChallenge:
				// Time left is measured again at leave time, so a run that ends after the window
				// closes goes to campaign_screen without an upload.
				TimeSpan? challangeTimeLeft = gm.SessionData.globalChallengeEndTime - DateTime.UtcNow;
				if (challangeTimeLeft.Value.TotalSeconds > 0.0f &&
				    BRADALINOnlineManager.BRADALINInstance.SocialNetworkConnected())
				{
					byte[] ghost = gm.SessionData.raceResultsData.ghostForResult.SaveGhost();
					// Encoding.Default turns the ghost bytes into a string using the platform's
					// default encoding; the online calls take that string form.
					string ghostString = System.Text.Encoding.Default.GetString(ghost); 
					// get rid of padding for server
					var challengeScore = System.Convert.ToSingle(MathHelper.FormatToDecimalPlace(gm.SessionData.raceResultsData.levelTime, 3));
					int globalChallengeId = Singleton<GameManager>.Instance.SessionData.globalChallengeData.challengeID;
					BRADALINOnlineManager.BRADALINInstance.ReportGlobalChallengeScore(challengeScore,globalChallengeId, OnlineMessageCallback, ghostString);

					gm.TransitionScene("global_race_results_screen");
				}
				else
				{
					gm.TransitionScene("campaign_screen");
				}
			break;
			case SessionData.RaceSetupData.RaceType.Challenge:
				Singleton<SceneController>.Instance.FireGameEvent("challenge_complete");
				SessionData.FriendChallengeData friendChallengeData = gm.SessionData.friendChallengeData;
				BRADALINOnlineUser playerUser = (BRADALINOnlineUser)Singleton<OnlineManager>.Instance.User;
				var score = System.Convert.ToSingle(MathHelper.FormatToDecimalPlace(gm.SessionData.raceResultsData.levelTime, 3));
				// The online user's Rating is what is passed as the gear value to both Challenge
				// and ReportScore.
				int gear = ((BRADALINOnlineUser)BRADALINOnlineManager.BRADALINInstance.User).Rating;
				friendChallengeData.user1.user = playerUser;
				friendChallengeData.user1.rating = gear;
				friendChallengeData.user1.time = score;
				// only send the challenge once
				if (friendChallengeData.sendChallenge)
				{
					byte[] ghost = gm.SessionData.raceResultsData.ghostForResult.SaveGhost();
					string ghostString = System.Text.Encoding.Default.GetString(ghost); 
					string serializedChallengeDetails = ChallengeData.SerializeChallengeDetails(friendChallengeData.trackSelected.id);
					BRADALINOnlineManager.BRADALINInstance.Challenge(friendChallengeData.user2.user.socialID, serializedChallengeDetails, score, friendChallengeData.matchGear, gear, ghostString, OnlineMessageCallback);
					var sceneAsset = RulesManager.Instance().GetByName<Rules.Scene>(friendChallengeData.trackSelected.scene);
					BRADALINOnlineManager.BRADALINInstance.ReportScore(score, 0, score, sceneAsset.id, gear, OnlineMessageCallback, string.Empty, friendChallengeData.challengeID);
					// Clearing sendChallenge makes a later pass through here take the results
					// branch instead of sending again.
					friendChallengeData.sendChallenge = false;
					Singleton<GameManager>.Instance.SessionData.friendChallengeData.screenContext = LastChanceScreenContext.Context.Sent;
					Singleton<GameManager>.Instance.TransitionScene("last_chance_screen");
				}
				else
				{
					friendChallengeData.screenContext = LastChanceScreenContext.Context.Results;
					var sceneAsset = RulesManager.Instance().GetByName<Rules.Scene>(friendChallengeData.trackSelected.scene);
					BRADALINOnlineManager.BRADALINInstance.ReportScore(score, 0, score, sceneAsset.id, gear, OnlineMessageCallback, string.Empty, friendChallengeData.challengeID);
					// refresh user gear to maintain now-changed inventory attributes
					List<string> userGear = TalviNia.CommonInventoryManager.ExtractListOfEquippedGear(gm.SavedData.PersistentPlayerData.inventory);
					WargearManager userGearManager = gm.SessionData.InventoryPlayerObject.GetComponent<WargearManager>();
					userGearManager.EquipWargear(userGear);

					// The received challenge is matched by challengeID; if none matches,
					// incomingChallenge stays null and is passed to ReadChallenge as is.
					ChallengeData incomingChallenge = null;
					foreach (ChallengeData challenge in BRADALINOnlineManager.BRADALINInstance.FriendChallenges) 
					{
						if (challenge.challengeID == friendChallengeData.challengeID)
						{
							incomingChallenge = challenge;
							break;
						}
					}

					friendChallengeData.ReadChallenge(incomingChallenge);
					BRADALINOnlineUser friendUser = friendChallengeData.user2.user;

					// The lower time wins and a tie goes to the friend; both times must hold
					// values, and user2's time comes from ReadChallenge.
					if (friendChallengeData.user1.time.Value < friendChallengeData.user2.time.Value)
						friendChallengeData.winnerResults = playerUser;
					else
						friendChallengeData.winnerResults = friendUser;

					friendChallengeData.claimReward = false;
					friendChallengeData.screenContext = LastChanceScreenContext.Context.Results;
					Singleton<GameManager>.Instance.TransitionScene("last_chance_screen");
				}
			break;
		}
	}
	/// <summary>
	/// Shared by every online call in this class: any non-zero error or null response sets
	/// friendChallengeData.errorSending, including for global-challenge uploads, and nothing here
	/// clears it.
	/// </summary>
	private static void OnlineMessageCallback(object r, int error)
	{
		if (error != 0 || r == null)
		{
			Singleton<GameManager>.Instance.SessionData.friendChallengeData.errorSending = true;
		}
	}

	private static void SendSwrveRaceFinishedEvent()
	{
	}
}
