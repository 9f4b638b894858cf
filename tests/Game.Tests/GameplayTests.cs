using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using JsonFx.Json;
using TalviNia;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;

public class GameplayTests
{
	[Fact]
	public void LevelEventsSumUpForTheResultsAndRewindDropsTheLaterOnes()
	{
		EngineLoop.Reset();
		LevelEventTracker tracker = new GameObject("Racer").AddComponent<LevelEventTracker>();
		tracker.AddLevelEvent("input_start", 0f, new Dictionary<string, object> { { "SET", 0.4f }, { "SS", 100f } });
		tracker.AddLevelEvent("checkpoint_30", 30f, new Dictionary<string, object> { { "CKT", 4f } });
		tracker.AddLevelEvent("iOTFA_90", 42f, new Dictionary<string, object> { { "IE", "OTFA" } });
		tracker.AddLevelEvent("iOTFA_90", 42f, new Dictionary<string, object> { { "IE", "OTFA" } });
		tracker.AddLevelEvent("3", 50f, new Dictionary<string, object> { { "JS", 25f } });
		tracker.AddLevelEvent("5", 120f, new Dictionary<string, object> { { "TAS", "100" } });

		Assert.Equal(75f, tracker.RetrieveAverageScoreForLevel(new[] { "JS", "TAS", "SS", "PJAS" }));
		Dictionary<string, LevelEventStats> stats = tracker.GetLevelEventStats(new[] { "JS", "TAS", "SS", "PJAS" }, o => Convert.ToSingle(o) == 100f);
		Assert.Equal(0, stats["PJAS"].numEvents);
		Assert.Equal(1, stats["JS"].numEvents);
		Assert.Equal(0, stats["JS"].numSuccessfulEvents);
		Assert.Equal(3, stats["TAKS"].numEvents);
		Assert.Equal(2, stats["TAKS"].numSuccessfulEvents);
		Assert.Equal(new[] { "input_start", "iOTFA_90" }, tracker.ExtractGhostDataEvents(new[] { "SET", "IE" }).ConvertAll(e => e.ID));

		LevelEvent checkpoint = tracker.RetrieveMostRecentEventWithMetaType("CKT", 0, tracker.RetrieveLevelEvent("3").Index);
		tracker.RemoveEventsFromIndexToIndex(checkpoint.Index + 1, -1);
		Assert.Null(tracker.RetrieveLevelEvent("3"));
		Assert.Null(tracker.RetrieveMostRecentEventWithMetaType("TAS"));
		Assert.Equal(100f, tracker.RetrieveAverageScoreForLevel(new[] { "JS", "TAS", "SS", "PJAS" }));
	}

	[Fact]
	public void GhostGoesToItsFileAndOnlineAndComesBackFromBoth()
	{
		EngineLoop.Reset();
		EngineLoop.DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		PersistenceManager.Create();
		PersistenceManager.Instance.Initialize();
		PersistenceManager.UseEncryption(true, false, "key", "salt");
		string path = PersistenceManager.Instance.GetPath() + "1";

		GhostCreator ghost = new GhostCreator(path);
		ghost.SetInputEvents(new List<LevelEvent> { new LevelEvent("input_start", 0f, 0, new Dictionary<string, object> { { "SET", 0.5f } }), new LevelEvent("iOTFA_200", 37.5f, 4, new Dictionary<string, object> { { "IE", "OTFA" }, { "SMCS", "11.25" }, { "CT", "6.5" }, { "CSP", "0.25" } }) });
		ghost.SetGear(new List<string> { "skis_1", "helmet_2" });
		ghost.SetBoosts(new List<string> { "w" });
		string online = Encoding.Default.GetString(ghost.SaveGhost());

		Dictionary<string, object> json = new JsonReader(new StringReader(online)).Deserialize() as Dictionary<string, object>;
		Assert.Equal(new[] { "skis_1", "helmet_2" }, (json["saveObject"] as Dictionary<string, object>)["GhostGear"] as string[]);
		GhostCreator fromServer = new GhostCreator(string.Empty);
		fromServer.RestoreGhost(json["saveObject"], Convert.ToInt32((json["versionInfo"] as Dictionary<string, object>)["version"]));
		PersistenceManager.Instance.FlushCache();
		GhostCreator fromFile = new GhostCreator(path);
		fromFile.LoadGhost();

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
