/*
 * Race and results tests. Most build a headless GameSession in the shared m_session field and
 * drive a campaign race by distance-triggered inputs, or fake a results screen and check the
 * rewards. Others work without a session: they call the tuning manager's grading rules directly,
 * sum and rewind level events in a LevelEventTracker, and round-trip a ghost through its save JSON
 * and its file. Tests that open a session close it with Quit before opening another, since the
 * helpers read whichever session m_session holds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;
using Player;
using Rules;
using TalviNia;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using static TestSupport;

public class GameplayTests
{
	/// <summary>
	/// Holds the current session for StartCampaignRace, Shown, At and ShowResults; each test sets
	/// or replaces it.
	/// </summary>
	GameSession m_session;

	/// <summary>
	/// Boots the player, goes to the race through GameLoaderScreen's debug level and readies it as a
	/// campaign race on the first node (the pre-race screen's part), up to the start. The rules are
	/// read afresh, as in a new process.
	/// </summary>
	void StartCampaignRace(int campaignProgress = 0)
	{
		m_session = new GameSession(NewDataDir());
		// The debug scene has to be set before frames run, so that loading heads straight for the
		// race level.
		m_session.Execute("set GameLoaderScreen.GameLoaderScreen.m_debugSceneDef Prototype_Level");
		RunUntil(m_session, () => LevelManager.Exists);
		SessionData session = GameManager.Instance.SessionData;
		// The race setup is filled in once the level exists but before the start, so the race runs
		// as a ForgeWorld campaign race on the first node's first mission.
		session.raceSetupData.type = SessionData.RaceSetupData.RaceType.Campaign;
		session.currentCampaign = RulesManager.Instance().GetByName<Campaign>("ForgeWorld");
		session.currentNode = session.currentCampaign.nodeList[0];
		session.currentMission = session.currentNode.missionList[0];
		session.raceSetupData.targetGoal.mission = session.currentMission;
		GameManager.Instance.SavedData.CampaignData.myCampaignProgress = campaignProgress;
		RunUntil(m_session, () => Shown().Contains("HUD/Label_alert \"GO!\""));
	}

	string Shown()
	{
		return m_session.Execute("show");
	}

	float Distance()
	{
		return LevelManager.Instance.MainPlayer.GetComponent<MovementController>().TotalDistanceTravelled;
	}

	/// <summary>
	/// Reads the node's distance along the track, waits until the player is closer than "before" to
	/// it, then sends the command. For example, At("Seg1/Jump1", 0.7f, "touch") touches once the
	/// gap drops under 0.7. A node already passed gives a negative gap, so the command fires at
	/// once.
	/// </summary>
	void At(string node, float before, string command)
	{
		float nodeDistance = GameObject.Find(node).GetComponent<EventNode>().dist;
		RunUntil(m_session, () => nodeDistance - Distance() < before);
		m_session.Execute(command);
	}

	[Fact]
	public void TypedRaceIsGradedAndEndsOnItsResultsFasterThanOneWithNoInput()
	{
		StartCampaignRace();
		// The rental skis' top speed (5 %) picks the speed between the slow and fast columns.
		Assert.Equal(0.05f, LevelManager.Instance.MainPlayer.GetComponent<SpeedModel>().m_speedBlend);
		// The first touch starts the race; every later input is tied to a named event node of the
		// prototype level.
		m_session.Execute("touch");
		At("Seg1/StartBoost", 0.7f, "touch");
		At("Seg1/Jump1", 0.7f, "touch");
		At("Seg2/TurnLeft", 0.5f, "swipe left");
		At("Seg2/TurnLeftExit", 1f, "touch");
		At("Seg3/Jump2", 0.7f, "touch");
		At("Seg3/TurnRight", 0.5f, "swipe right");
		At("Seg3/TurnRightExit", 1f, "touch");
		RunUntil(m_session, () => Application.loadedLevelName == "level_results_screen");
		m_session.Execute("frames 200");

		SessionData.RaceResultsData results = GameManager.Instance.SessionData.raceResultsData;
		// The timed run scores a full skill average, five successful events and all three medal
		// IDs 0, 1 and 2.
		Assert.Equal(100f, results.levelSkillAverage);
		Assert.Equal(5, results.allObstacleStats.numSuccessfulEvents);
		Assert.Equal(new[] { 0, 1, 2 }, results.newCompletedRaceIDs);
		Assert.True(results.setBestTime, "best time");
		Assert.InRange(results.levelTime, 40f, 55f);
		string shown = Shown();
		// The time label is "00:" plus the seconds in invariant "00.000" form, so 47.25 s shows as
		// "00:47.250".
		Assert.Contains("UI Root/Stats/Time/VALUE \"00:" + results.levelTime.ToString("00.000", System.Globalization.CultureInfo.InvariantCulture) + "\"", shown);
		Assert.Equal(results.levelTime, GameManager.Instance.SavedData.LevelResults[1].bestTime);
		m_session.Quit();

		// The second race gets no input at all, not even the starting touch, and has to end more
		// than 10 s slower, under 50 skill and without medal 2.
		StartCampaignRace();
		RunUntil(m_session, () => Application.loadedLevelName == "level_results_screen");
		SessionData.RaceResultsData slower = GameManager.Instance.SessionData.raceResultsData;
		Assert.True(slower.levelTime > results.levelTime + 10f, "slower " + slower.levelTime);
		Assert.True(slower.levelSkillAverage < 50f, "skill " + slower.levelSkillAverage);
		Assert.DoesNotContain(2, slower.completedRaceIDs);
		m_session.Quit();
	}

	[Fact]
	public void FlowSpendsAStoredBoostThenGoldAndNothingWithoutEither()
	{
		StartCampaignRace(1);
		PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;
		// One stored "f" boost and 5 gold let the test tell which one each tap spends.
		player.boosts["f"].Num = 1;
		player.premiumCurrency = 5;

		// The first tap uses the boost and leaves the gold alone; after 10 frames the game runs at
		// half speed.
		m_session.Execute("tap HUD/Slowdown Button");
		Assert.Equal(0, player.boosts["f"].Num);
		Assert.Equal(5, player.premiumCurrency);
		m_session.Execute("frames 10");
		Assert.Equal(0.5f, GameManager.Instance.GameSpeed);
		Assert.Contains("HUD/Slowdown Button/Label_flow_number \"0\"", Shown());

		// With no boost left the second tap takes all 5 gold; the third, with neither, spends
		// nothing, so only two flows are counted.
		m_session.Execute("tap HUD/Slowdown Button");
		Assert.Equal(0, player.premiumCurrency);
		m_session.Execute("tap HUD/Slowdown Button");
		Assert.Equal(0, player.premiumCurrency);
		Assert.Equal(2, GameManager.Instance.SessionData.raceSessionData.flowsUsed);
		m_session.Quit();
	}

	[Fact]
	public void AMissedStartBoostForgivenByAPerfectRunBoostSpendsIt()
	{
		StartCampaignRace();
		GameplayLogicHandler handler = LevelManager.Instance.MainPlayer.GetComponent<GameplayLogicHandler>();
		// One perfect-run boost is given; the start touch begins the race, but no touch comes at
		// the start boost node.
		handler.PerfectRunBoosts = 1;
		m_session.Execute("touch");
		float startBoost = GameObject.Find("Seg1/StartBoost").GetComponent<EventNode>().dist;
		// Once 5 units past the start boost node, the missed boost must have been covered by
		// spending the perfect-run boost.
		RunUntil(m_session, () => Distance() > startBoost + 5f);
		Assert.Equal(0, handler.PerfectRunBoosts);
		m_session.Quit();
	}

	/// <summary>
	/// Shows level_results_screen for a race on ForgeWorld's first node that won all three medals
	/// (new ones or not) with a perfect run of five actions, as the race leaves its results.
	/// </summary>
	void ShowResults(bool newMedals)
	{
		SessionData session = GameManager.Instance.SessionData;
		session.raceSetupData.type = SessionData.RaceSetupData.RaceType.Campaign;
		// The ghost is turned off and mission 2 of the first node is current, so the results
		// screen has no ghost to show.
		session.raceSetupData.enableGhost = false;
		session.currentCampaign = RulesManager.Instance().GetByName<Campaign>("ForgeWorld");
		session.currentNode = session.currentCampaign.nodeList[0];
		session.currentMission = session.currentNode.missionList[2];
		SessionData.RaceResultsData results = new SessionData.RaceResultsData();
		results.levelTime = 50f;
		results.win = true;
		results.levelSkillAverage = 100f;
		results.completedRaceIDs = new List<int> { 0, 1, 2 };
		results.completedMissions = new List<Mission>(session.currentNode.missionList);
		// With newMedals false the same three medals count as completed but not new, so only
		// repeatable rewards should be paid.
		results.newCompletedRaceIDs = newMedals ? new List<int> { 0, 1, 2 } : new List<int>();
		results.newCompletedMissions = newMedals ? new List<Mission>(session.currentNode.missionList) : new List<Mission>();
		results.allObstacleStats = new LevelEventStats();
		results.allObstacleStats.numEvents = 5;
		results.allObstacleStats.numSuccessfulEvents = 5;
		session.raceResultsData = results;
		// Saved results for level 1 already match this run's rating and time.
		GameManager.Instance.SavedData.LevelResults[1].ratingAchieved = 3;
		GameManager.Instance.SavedData.LevelResults[1].bestTime = 50f;
		GameManager.Instance.TransitionScene("level_results_screen", false);
		RunUntil(m_session, () => Application.loadedLevelName == "level_results_screen");
		// The 400 frames run before the caller reads balances, so rewards paid while the screen
		// runs are already counted.
		m_session.Execute("frames 400");
	}

	[Fact]
	public void ResultsPayNewMedalsPerfectsAndThePerfectRaceOnceAndKeepThem()
	{
		string dataDir = NewDataDir();
		m_session = new GameSession(dataDir);
		m_session.Execute("frames 200");
		foreach (string unlock in new[] { "Creds", "PerfectRace" })
		{
			// Both unlocks are granted before the results so that the creds rewards and the
			// perfect-race reward apply.
			Tutorial.TutorialManager.Instance.Unlock(unlock);
		}
		PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;
		int loot = player.loot;
		int gold = player.premiumCurrency;

		ShowResults(true);
		// The first showing adds 100 + 200 + 5 × 50 + 25 = 575 creds and 5 gold.
		Assert.Equal(loot + 100 + 200 + 5 * 50 + 25, player.loot);
		Assert.Equal(gold + 5, player.premiumCurrency);
		Assert.Contains("UI Root/Stats/Perfects/COUNTER \"5/5\"", Shown());
		ShowResults(false);
		// The second showing has no new medals, and only the 5 × 50 perfects are paid again,
		// bringing the total to 575 + 250 = 825 with gold still +5.
		Assert.Equal(loot + 575 + 5 * 50, player.loot);
		Assert.Equal(gold + 5, player.premiumCurrency);
		m_session.Quit();

		// A new session on the same data directory must load the full 825.
		m_session = new GameSession(dataDir);
		m_session.Execute("frames 200");
		Assert.Equal(loot + 825, GameManager.Instance.SavedData.PersistentPlayerData.loot);
		m_session.Quit();
	}

	/// <summary>
	/// Checks the penalty first and then the score for one graded action.
	/// </summary>
	static void AssertGrade(float penalty, float score, float gotPenalty, float gotScore)
	{
		Assert.Equal(penalty, gotPenalty);
		Assert.Equal(score, gotScore);
	}

	[Fact]
	public void ActionsAreGradedByTheirTimingWindowsAndAssistPullsTowardPerfect()
	{
		EngineLoop.Reset();
		// The rules and tuning are loaded straight from Data/files.xml with no game session, so
		// the grading calls below run without a race.
		RulesManager.instance = new RulesManager();
		RulesSystemCallbacks.Init();
		RulesManager.Instance().ReadXMLFile("Data/files.xml");
		GameplayTuningManager.Create().Initialize();
		GameplayTuningManager tuning = GameplayTuningManager.Instance;
		float penalty, score, min, max;
		Rules.Popup popup, hint;
		AnimType anim;
		string state;

		// Jump timing 95 with no assist is perfect; 75 costs 5 and scores 75; 30 costs 10, scores
		// 25 and gives the tap-later hint.
		tuning.GetSuccessfulJumpData(95f, 0f, out penalty, out score, out popup, out hint, out anim, out state);
		AssertGrade(0f, 100f, penalty, score);
		Assert.Equal("feedback_perfect", popup.popupType);
		tuning.GetSuccessfulJumpData(75f, 0f, out penalty, out score, out popup, out hint, out anim, out state);
		AssertGrade(5f, 75f, penalty, score);
		tuning.GetSuccessfulJumpData(30f, 0f, out penalty, out score, out popup, out hint, out anim, out state);
		AssertGrade(10f, 25f, penalty, score);
		Assert.Equal("hintTapLater", hint.name);
		// Full assist (1) turns the same timing of 30 into a perfect jump.
		tuning.GetSuccessfulJumpData(30f, 1f, out penalty, out score, out popup, out hint, out anim, out state);
		AssertGrade(0f, 100f, penalty, score);
		tuning.GetMissedJumpData(out penalty, out popup, out hint);
		Assert.Equal(20f, penalty);

		// Start timing 0.2 is perfect and 4 scores 25; 6 is outside every window and scores 0.
		tuning.GetSuccessfulStartData(0.2f, out penalty, out score, out popup, out hint, out anim, out state);
		AssertGrade(0f, 100f, penalty, score);
		tuning.GetSuccessfulStartData(4f, out penalty, out score, out popup, out hint, out anim, out state);
		AssertGrade(10f, 25f, penalty, score);
		tuning.GetSuccessfulStartData(6f, out penalty, out score, out popup, out hint, out anim, out state);
		Assert.Equal(0f, score);

		// A turn entry at 50 is perfect and one at 10 scores 25.
		tuning.GetSuccessfulTurnData(GameplayTuningManager.ActionSegment.Enter, 50f, 0f, out penalty, out score, out popup, out hint, out anim, out state, out min, out max);
		AssertGrade(0f, 100f, penalty, score);
		tuning.GetSuccessfulTurnData(GameplayTuningManager.ActionSegment.Enter, 10f, 0f, out penalty, out score, out popup, out hint, out anim, out state, out min, out max);
		AssertGrade(10f, 25f, penalty, score);
		tuning.GetSuccessfulTurnData(GameplayTuningManager.ActionSegment.Exit, 65f, 0f, out penalty, out score, out popup, out hint, out anim, out state, out min, out max);
		AssertGrade(5f, 75f, penalty, score);
		// An exit at 20 with half assist grades like the unassisted exit at 65: a penalty of 5 and
		// a score of 75.
		tuning.GetSuccessfulTurnData(GameplayTuningManager.ActionSegment.Exit, 20f, 0.5f, out penalty, out score, out popup, out hint, out anim, out state, out min, out max);
		AssertGrade(5f, 75f, penalty, score);
		Assert.Equal(20f, tuning.GetTurnRange(GameplayTuningManager.ActionSegment.Exit));
		Assert.Equal(10f, tuning.GetPrepForJumpRange());
	}

	[Fact]
	public void LevelEventsSumUpForTheResultsAndRewindDropsTheLaterOnes()
	{
		EngineLoop.Reset();
		// The engine is reset first so the tracker lives on a new GameObject in an empty scene.
		LevelEventTracker tracker = new GameObject("Racer").AddComponent<LevelEventTracker>();
		tracker.AddLevelEvent("input_start", 0f, new Dictionary<string, object> { { "SET", 0.4f }, { "SS", 100f } });
		tracker.AddLevelEvent("checkpoint_30", 30f, new Dictionary<string, object> { { "CKT", 4f } });
		tracker.AddLevelEvent("iOTFA_90", 42f, new Dictionary<string, object> { { "IE", "OTFA" } });
		// The same ID is added twice on purpose; the ghost extract below lists iOTFA_90 only once.
		tracker.AddLevelEvent("iOTFA_90", 42f, new Dictionary<string, object> { { "IE", "OTFA" } });
		tracker.AddLevelEvent("3", 50f, new Dictionary<string, object> { { "JS", 25f } });
		tracker.AddLevelEvent("5", 120f, new Dictionary<string, object> { { "TAS", "100" } });

		// The score keys present are SS 100, JS 25 and TAS "100" as a string, so the average is
		// (100 + 25 + 100) / 3 = 75; PJAS has no event and is not counted.
		Assert.Equal(75f, tracker.RetrieveAverageScoreForLevel(new[] { "JS", "TAS", "SS", "PJAS" }));
		// An event counts as successful when its value converts to exactly 100.
		Dictionary<string, LevelEventStats> stats = tracker.GetLevelEventStats(new[] { "JS", "TAS", "SS", "PJAS" }, o => Convert.ToSingle(o) == 100f);
		Assert.Equal(0, stats["PJAS"].numEvents);
		Assert.Equal(1, stats["JS"].numEvents);
		Assert.Equal(0, stats["JS"].numSuccessfulEvents);
		// The TAKS entry covers all three score events, two of which equal 100.
		Assert.Equal(3, stats["TAKS"].numEvents);
		Assert.Equal(2, stats["TAKS"].numSuccessfulEvents);
		// Only events carrying SET or IE metadata go into the ghost data, in the order they were
		// added.
		Assert.Equal(new[] { "input_start", "iOTFA_90" }, tracker.ExtractGhostDataEvents(new[] { "SET", "IE" }).ConvertAll(e => e.ID));

		// Finds the last CKT event between index 0 and the index of event "3", which is
		// checkpoint_30.
		LevelEvent checkpoint = tracker.RetrieveMostRecentEventWithMetaType("CKT", 0, tracker.RetrieveLevelEvent("3").Index);
		// Removing from the event after the checkpoint to -1 drops every later event, including
		// "3" and the TAS event.
		tracker.RemoveEventsFromIndexToIndex(checkpoint.Index + 1, -1);
		Assert.Null(tracker.RetrieveLevelEvent("3"));
		Assert.Null(tracker.RetrieveMostRecentEventWithMetaType("TAS"));
		// Only SS is left among the score keys, so the average becomes 100.
		Assert.Equal(100f, tracker.RetrieveAverageScoreForLevel(new[] { "JS", "TAS", "SS", "PJAS" }));
	}

	[Fact]
	public void GhostGoesToItsFileAndOnlineAndComesBackFromBoth()
	{
		string path = EncryptedSaves() + "1";

		GhostCreator ghost = new GhostCreator(path);
		// Metadata mixes floats and numeric strings, and the checks below read them through
		// Convert, so either form passes after the round trip.
		ghost.SetInputEvents(new List<LevelEvent> { new LevelEvent("input_start", 0f, 0, new Dictionary<string, object> { { "SET", 0.5f } }), new LevelEvent("iOTFA_200", 37.5f, 4, new Dictionary<string, object> { { "IE", "OTFA" }, { "SMCS", "11.25" }, { "CT", "6.5" }, { "CSP", "0.25" } }) });
		ghost.SetGear(new List<string> { "skis_1", "helmet_2" });
		ghost.SetBoosts(new List<string> { "w" });
		// SaveGhost returns bytes holding the online JSON, with a saveObject and
		// versionInfo.version; the file-backed creator later loads the same ghost from path.
		string online = Encoding.Default.GetString(ghost.SaveGhost());

		Dictionary<string, object> json = new JsonReader(new StringReader(online)).Deserialize() as Dictionary<string, object>;
		Assert.Equal(new[] { "skis_1", "helmet_2" }, (json["saveObject"] as Dictionary<string, object>)["GhostGear"] as string[]);
		GhostCreator fromServer = new GhostCreator(string.Empty);
		// Restoring from the server form needs the saveObject and the version number read from
		// versionInfo.
		fromServer.RestoreGhost(json["saveObject"], Convert.ToInt32((json["versionInfo"] as Dictionary<string, object>)["version"]));
		// The persistence cache is flushed before the file-backed creator loads from path.
		PersistenceManager.Instance.FlushCache();
		GhostCreator fromFile = new GhostCreator(path);
		fromFile.LoadGhost();

		// Both restored ghosts must give back the gear, the boosts and the two input events with
		// their progress, index and metadata.
		foreach (GhostCreator restored in new[] { fromServer, fromFile })
		{
			Assert.Equal(new[] { "skis_1", "helmet_2" }, restored.GetGear());
			Assert.Equal(new[] { "w" }, restored.GetBoosts());
			List<LevelEvent> events = restored.GetInputEvents();
			Assert.Equal(new[] { "input_start", "iOTFA_200" }, events.ConvertAll(e => e.ID));
			Assert.Equal(37.5f, events[1].Progress);
			Assert.Equal(4, events[1].Index);
			Assert.Equal("OTFA", Convert.ToString(events[1].MetaData["IE"]));
			Assert.Equal(6.5f, Convert.ToSingle(events[1].MetaData["CT"]));
		}
	}
}
