/*
 * Drives whole game sessions through command lines to check the tutorial flow, its unlocks and the
 * achievements, and what of them a new session on the same data folder picks up. Execute runs
 * commands such as frames, show, tap, touch and quit and returns their printed text, which the
 * tests search for UI paths and texts. Manager state is read directly between commands. The second
 * test swaps in recording callbacks to see the order in which progress, completion and export are
 * reported.
 */
using System.Collections.Generic;
using Achievement;
using Player;
using Tutorial;
using UnityEngine;
using Xunit;
using static TestSupport;

public class TutorialTests
{
	static string ActiveStep()
	{
		return TutorialManager.Instance.ActiveTutorialSteps["mainTutorialBranch"].name;
	}

	[Fact]
	public void TutorialRunsItsStepsOnTheTapsItAsksForUnlocksAndResumesAfterANewStartWithTheRaceAchievements()
	{
		string dataDir = NewDataDir();
		GameSession session = new GameSession(dataDir);
		// The show output lists UI object paths one per line, with the shown text quoted after the
		// path where there is one.
		string shown = session.Execute("frames 400") + session.Execute("show");
		Assert.Equal("welcomeToFreeride", ActiveStep());
		Assert.Contains("UI Root/Popups/tutorial/Title \"Welcome to Freeride!\"", shown);
		Assert.Contains("UI Root/AttentionArrow\n", shown);

		session.Execute("tap StartTutorialButton");
		shown = session.Execute("frames 150") + session.Execute("show");
		// The tap loads the tutorial's level, and show then starts with that scene's name.
		Assert.StartsWith("scene prototype_level\n", shown);
		Assert.Contains("Popups/tutorial/Description \"Touch the screen when the gate opens to set off.\"", shown);
		// The time-to-beat HUD stays locked, and out of the output, until the first touch.
		Assert.False(TutorialManager.Instance.IsUnlocked(UnlockType.HUDTimeToBeat.ToString()));
		Assert.DoesNotContain("HUD/Time/TimeToBeat", shown);

		// Touching at the gate advances the tutorial to gameplay2-1 and unlocks Retry and the
		// time-to-beat HUD, which then shows a target of 75.00.
		Assert.Contains("HUD/Time/TimeToBeat/TARGET_TIME_DISPLAY/TARGET_TIME_TEXT \"75.00\"", session.Execute("touch") + session.Execute("show"));
		Assert.Equal("gameplay2-1", ActiveStep());
		Assert.True(TutorialManager.Instance.IsUnlocked(UnlockType.Retry.ToString()));
		Assert.True(TutorialManager.Instance.IsUnlocked(UnlockType.HUDTimeToBeat.ToString()));
		session.Execute("frames 3000");
		Assert.True(AchievementManager.Instance.AchievementInstances["firstFinish"].Completed());
		session.Execute("quit");

		// A new session on the same folder resumes at gameplay2-1 with branch progress 1 and Retry
		// unlocked. Its front end offers the Play button rather than the tutorial start.
		session = new GameSession(dataDir);
		shown = session.Execute("frames 400") + session.Execute("show");
		Assert.Equal("gameplay2-1", ActiveStep());
		Assert.Equal(1, TutorialManager.Instance.BranchProgression["mainTutorialBranch"]);
		Assert.True(TutorialManager.Instance.IsUnlocked(UnlockType.Retry.ToString()));
		Assert.Contains("UI Root/GoRacePanel/PlayButton\n", shown);
		Assert.DoesNotContain("StartTutorialButton", shown);
		Assert.DoesNotContain("Pick the next track", shown);
		Assert.True(AchievementManager.Instance.AchievementInstances["firstFinish"].Completed());
		// One finished race completes firstFinish but not tenFinishes.
		Assert.False(AchievementManager.Instance.AchievementInstances["tenFinishes"].Completed());
		session.Execute("quit");
	}

	/// <summary>
	/// Records each callback as a string in call order. ImportAchievements returns null.
	/// </summary>
	class RecordingCallbacks : IAchievementCallbacks
	{
		public List<string> calls = new List<string>();
		public void OnInitialize() { }
		public void OnAchiveAchievement(AchievementInstance a) { calls.Add("done " + a.description.name); }
		public void OnProgressAchievement(AchievementInstance a) { calls.Add("progress " + a.description.name); }
		public Dictionary<string, AchievementInstance.InstanceData> ImportAchievements() { return null; }
		public void ExportAchievements(Dictionary<string, AchievementInstance> instances) { calls.Add("export"); }
	}

	[Fact]
	public void AchievementGrantsStopAtTheGoalWaitWhileHeldBackAndExportOnlyWhenAllowed()
	{
		GameSession session = new GameSession(NewDataDir());
		session.Execute("frames 300");
		RecordingCallbacks callbacks = new RecordingCallbacks();
		AchievementManager manager = AchievementManager.Instance;
		manager.Initialize(callbacks);

		manager.DisableProcessAchievementGrants();
		manager.GrantAchievement("tenFinishes", 1);
		manager.EnableProcessAchievementGrants();
		manager.DisableExportAchievements();
		// With export disabled, this grant reports progress but nothing is exported.
		manager.GrantAchievement("tenFinishes", 4);
		manager.PauseAchievementNotification();
		// Grants of 4 and 20 would pass the goal, but progress stops at 10. With notification
		// paused, reaching the goal reports nothing yet.
		manager.GrantAchievement("tenFinishes", 20);
		session.Execute("frames 2");
		Assert.Equal(new[] { "progress tenFinishes" }, callbacks.calls);
		Assert.Equal(10, manager.AchievementInstances["tenFinishes"].instanceData.progress);

		manager.UnpauseAchievementNotification();
		// Once notification is unpaused, the held completion is reported and then exported, since
		// export is allowed again. The grant of 1 at the goal adds no further progress call.
		manager.GrantAchievement("tenFinishes", 1);
		manager.EnableExportAchievements();
		session.Execute("frames 1");
		Assert.Equal(new[] { "progress tenFinishes", "done tenFinishes", "export" }, callbacks.calls);
		session.Execute("quit");
	}
}
