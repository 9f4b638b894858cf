/*
 * Runs engine-level checks on scene transitions, on the lifetime of a button effect, and on the
 * encrypted save format. The session tests start from a fresh data directory, run 150 frames to
 * reach LandingScreen, advance time with Execute("frames N") and end with Quit. The save test
 * needs no session: it calls PersistenceManager directly and calls FlushCache before each load.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Player;
using TalviNia;
using UnityEngine;
using Xunit;
using static TestSupport;

public class FrameworkTests
{
	[Fact]
	public void TransitionSceneWaitsForTheWipeThenFiresItsEventsInOrderAndLoadsTheScene()
	{
		GameSession session = new GameSession(NewDataDir());
		session.Execute("frames 150");
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		List<string> calls = new List<string>();
		GameManager gm = GameManager.Instance;
		gm.OnPreTransitionScene += delegate { calls.Add("pre " + Application.loadedLevelName); };
		gm.OnTransitionScene += delegate { calls.Add("on " + Application.loadedLevelName); };
		gm.OnPostTransitionScene += delegate { calls.Add("post " + Application.loadedLevelName); };

		// Two requests in the same frame: each fires its pre event at once, while LandingScreen is
		// still loaded.
		gm.TransitionScene("LandingScreen");
		gm.TransitionScene("garbage_collector_screen");
		Assert.Equal(new[] { "pre LandingScreen", "pre LandingScreen" }, calls);
		// One frame later nothing more has fired, since the wipe is still running.
		session.Execute("frames 1");
		Assert.Equal(2, calls.Count);
		// After three frames in all, the transition has fired "on" once while LandingScreen was
		// loaded and "post" once after garbage_collector_screen was loaded, so the later request
		// decides the scene.
		session.Execute("frames 2");
		Assert.Equal(new[] { "pre LandingScreen", "pre LandingScreen", "on LandingScreen", "post garbage_collector_screen" }, calls);
		// lastSceneName keeps the scene that was left, not the one loaded.
		Assert.Equal("LandingScreen", gm.lastSceneName);
		session.Quit();
	}

	[Fact]
	public void AButtonEffectNotPressedGoesWithItsSceneWhenTheSceneIsLeftAnotherWay()
	{
		GameSession session = new GameSession(NewDataDir());
		session.Execute("frames 150");
		GameObject button = new GameObject("SceneButton");
		button.AddComponent<ButtonSceneChange>();
		GameObject effect = new GameObject("Effect");
		effect.transform.parent = new GameObject("EffectRoot").transform;
		effect.AddComponent<ParticleSystem>();
		effect.AddComponent<ButtonParticleController>().buttonObject = button;
		// Gives the new components one frame of updates before the scene is left.
		session.Execute("frames 1");

		GameManager.Instance.TransitionScene("garbage_collector_screen");
		session.Execute("frames 3");
		Assert.Equal("garbage_collector_screen", Application.loadedLevelName);
		// The effect's root was made at runtime, and its button was never pressed, yet it must not
		// outlive the scene.
		Assert.Null(GameObject.Find("EffectRoot"));
		session.Quit();
	}

	[Fact]
	public void EncryptedSaveReadsBackAndAnOldVersionIsRefused()
	{
		string path = EncryptedSaves() + "3_levelResultsStats.dat";

		LevelResultsStats saved = new LevelResultsStats();
		saved.bestTime = 61.25f;
		saved.ratingAchieved = 2;
		string uploaded = Encoding.UTF8.GetString(PersistenceManager.Instance.SaveObject(path, saved));
		// The bytes SaveObject returns are plain JSON led by the version info, while the file on
		// disk holds no readable field name.
		Assert.StartsWith("{\"versionInfo\":{\"version\":", uploaded);
		Assert.Contains("\"bestTime\":61.25", uploaded);
		Assert.DoesNotContain("bestTime", Encoding.UTF8.GetString(File.ReadAllBytes(path)));

		PersistenceManager.Instance.FlushCache();
		LevelResultsStats loaded = new LevelResultsStats();
		Assert.True(PersistenceManager.Instance.LoadObject(path, loaded));
		Assert.Equal(61.25f, loaded.bestTime);
		Assert.Equal(2, loaded.ratingAchieved);

		// A version one below the current one makes LoadObject return false and leave the target
		// at its defaults (bestTime float.MaxValue); a missing file also returns false.
		saved.versionNumber = DataObjectVersions.LevelResultStatsVersion - 1;
		PersistenceManager.Instance.SaveObject(path, saved);
		PersistenceManager.Instance.FlushCache();
		LevelResultsStats refused = new LevelResultsStats();
		Assert.False(PersistenceManager.Instance.LoadObject(path, refused));
		Assert.Equal(float.MaxValue, refused.bestTime);
		Assert.False(PersistenceManager.Instance.LoadObject(PersistenceManager.Instance.GetPath() + "none.dat", refused));
	}
}
