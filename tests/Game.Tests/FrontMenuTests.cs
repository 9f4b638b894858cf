/*
 * Drives the settings popup the way a player would: it taps its arrow and close buttons, reads
 * labels from the "show" text dump, then starts a new GameSession on the same data directory to
 * check what was kept. Each test makes its own data directory, so it begins from a first start.
 * Run sends several commands in order and returns text that the assertions search. Global state
 * changed by a test (an environment variable, the log writer) is restored in finally, so later
 * tests are not affected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Player;
using TalviNia;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using static TestSupport;

/// <summary>
/// The front menu's options, run from the player; each choice is read back after a new start.
/// </summary>
public class FrontMenuTests
{
	/// <summary>
	/// Prefix of every settings control; rows such as Music, SFX, Quality and Language each have
	/// Left and Right arrows, a Name label and a Value label.
	/// </summary>
	const string Options = "UI Root/Popups/settings/";

	/// <summary>Starts the game on its front menu, with the options dialog open.</summary>
	static GameSession StartWithOptions(string dataDir)
	{
		GameSession session = new GameSession(dataDir);
		session.Execute("frames 150");
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		// The two frames after the tap give the popup time to open before the caller taps inside
		// it.
		Run(session, "tap UI Root/OptionsButton", "frames 2");
		return session;
	}

	[Fact]
	public void MusicAndSoundEffectsTurnedOffStayOffAfterANewStart()
	{
		string dataDir = NewDataDir();
		GameSession session = StartWithOptions(dataDir);
		// One Right tap turns each of Music and SFX from on to "Off".
		string shown = Run(session, "tap " + Options + "Music/Right", "tap " + Options + "SFX/Right", "show");
		Assert.Contains(Options + "Music/Value \"Off\"", shown);
		Assert.Contains(Options + "SFX/Value \"Off\"", shown);
		Run(session, "tap " + Options + "CLOSE", "frames 2", "quit");

		session = new GameSession(dataDir);
		session.Execute("frames 150");
		// After the restart, both keys hold 1 for off, which the zero volumes of the Music and Ski
		// audio categories bear out.
		Assert.Equal(1, PlayerPrefs.GetInt("Music"));
		Assert.Equal(1, PlayerPrefs.GetInt("Sfx"));
		Assert.Equal(0f, AudioController.Instance._GetCategory("Music").Volume);
		Assert.Equal(0f, AudioController.Instance._GetCategory("Ski").Volume);
		session.Quit();
	}

	[Fact]
	public void QualityIsAppliedOnCloseThroughTheGarbageCollectorScreenAndKept()
	{
		string dataDir = NewDataDir();
		GameSession session = StartWithOptions(dataDir);
		// The label changes at once, but the quality level stays 0 until the popup is closed.
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Contains(Options + "Quality/Value \"Beautiful\"", Run(session, "tap " + Options + "Quality/Right", "show"));
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		// Closing loads garbage_collector_screen on the next frame; three frames later
		// LandingScreen is back with level 4 applied.
		Run(session, "tap " + Options + "CLOSE", "frames 1");
		Assert.Equal("garbage_collector_screen", Application.loadedLevelName);
		Run(session, "frames 3");
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		session.Quit();

		session = new GameSession(dataDir);
		session.Execute("frames 150");
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		session.Quit();
	}

	[Fact]
	public void LanguageChangesTheLabelsAndIsKept()
	{
		string dataDir = NewDataDir();
		GameSession session = StartWithOptions(dataDir);
		Assert.Contains(Options + "Music/Name \"Music\"", session.Execute("show"));
		// From English, one Right tap gives French and a second gives Italian; the labels change
		// without closing.
		string shown = Run(session, "tap " + Options + "Language/Right", "show");
		Assert.Contains(Options + "Music/Name \"Musique\"", shown);
		Assert.Contains(Options + "Music/Value \"Activé\"", shown);
		Assert.Contains(Options + "Title \"Opzioni\"", Run(session, "tap " + Options + "Language/Right", "show"));
		Run(session, "tap " + Options + "CLOSE", "frames 2", "quit");

		session = StartWithOptions(dataDir);
		// The "Language" pref is an index into EnabledLanguages, not the language value itself.
		Assert.Equal(LanguageText.Italiano, LanguageSwitcherManager.Instance.EnabledLanguages[PlayerPrefs.GetInt("Language")]);
		shown = session.Execute("show");
		Assert.Contains(Options + "Title \"Opzioni\"", shown);
		Assert.Contains("UI Root/GoRacePanel/StartTutorialButton/Label \"Inizia il tutorial\"", shown);
		// Two Left taps step back from Italian to English.
		shown = Run(session, "tap " + Options + "Language/Left", "tap " + Options + "Language/Left", "show");
		Assert.Contains(Options + "Music/Name \"Music\"", shown);
		Assert.Contains(Options + "Title \"Options\"", shown);
		Run(session, "tap " + Options + "CLOSE", "frames 2", "quit");

		session = StartWithOptions(dataDir);
		Assert.Contains("UI Root/GoRacePanel/StartTutorialButton/Label \"Start the tutorial\"", session.Execute("show"));
		// Russian swaps the reference fonts to the Cyrillic ones, not the Latin ones.
		LanguageFontInfo fonts = GameObject.Find(Options + "Language").GetComponent<LanguageSettingsModule>().languageFontInfo;
		// New UIFonts fill the reference and target font fields so the swap can be read back
		// through replacement.
		fonts.referenceLatoBlack140 = new GameObject().AddComponent<UIFont>();
		fonts.efigs140 = new GameObject().AddComponent<UIFont>();
		fonts.russian140 = new GameObject().AddComponent<UIFont>();
		// Five Right taps from English reach Russian in the enabled order.
		for (int i = 0; i < 5; i++)
		{
			Run(session, "tap " + Options + "Language/Right");
		}
		Assert.Equal(LanguageText.Pусский, LanguageSwitcherManager.Instance.EnabledLanguages[PlayerPrefs.GetInt("Language")]);
		Assert.Same(fonts.russian140, fonts.referenceLatoBlack140.replacement);
		session.Quit();
	}

	[Fact]
	public void ResetProgressIsConfirmedOrAbortedOnline()
	{
		string dataDir = NewDataDir();
		GameSession session = new GameSession(dataDir);
		// The Facebook tap and 60 frames bring the player online, which a reset needs.
		Run(session, "frames 150", "tap UI Root/SocialPanel/FacebookButton", "frames 60");
		PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;
		int premium = player.premiumCurrency;
		// An extra 500 premium currency is saved, so that a cancelled reset keeps it and a
		// confirmed one drops it.
		player.premiumCurrency = premium + 500;
		GameManager.Instance.SavedData.SavePlayerData(true);

		Run(session, "tap UI Root/OptionsButton", "frames 2", "tap " + Options + "ResetProgress", "frames 2");
		string shown = Run(session, "tap UI Root/Popups/confirmation_reset/CANCEL", "show");
		// The trailing newline matches only the popup's own line in the dump, not the lines of its
		// children.
		Assert.DoesNotContain("UI Root/Popups/confirmation_reset\n", shown);
		Assert.Contains("\n" + Options + "Music/Value", shown);
		Assert.Equal(premium + 500, GameManager.Instance.SavedData.PersistentPlayerData.premiumCurrency);

		Run(session, "tap " + Options + "ResetProgress", "frames 2", "tap UI Root/Popups/confirmation_reset/OK", "frames 30");
		Assert.DoesNotContain("UI Root/Popups/confirmation_reset\n", session.Execute("show"));
		Assert.Equal(premium, GameManager.Instance.SavedData.PersistentPlayerData.premiumCurrency);
		session.Quit();
	}

	[Fact]
	public void OfflineResetIsRefusedAndTheMessageCanBeShownAgain()
	{
		// The server URL is pointed at a local port, so the reset is refused as offline; finally
		// clears the variable for the tests that follow.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/command.php");
		try
		{
			GameSession session = StartWithOptions(NewDataDir());
			string refusal = "UI Root/Popups/message/Description \"You need to be online to reset your progress.\"";
			Assert.Contains(refusal, Run(session, "tap " + Options + "ResetProgress", "frames 2", "show"));
			string shown = Run(session, "tap UI Root/Popups/message/CLOSE", "frames 2", "show");
			Assert.DoesNotContain(refusal, shown);
			// After the message is closed, a ShowHistory button offers the last message again.
			Assert.Contains("UI Root/ShowHistory/Label \"Last message\"", shown);
			Assert.Contains(refusal, Run(session, "tap UI Root/ShowHistory", "frames 2", "show"));
			session.Quit();
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		}
	}

	[Fact]
	public void RateTheGameOpensTheStorePageAndIdleTipsShowAfterThirtySeconds()
	{
		GameSession session = StartWithOptions(NewDataDir());
		// Log output is redirected so that the OpenURL line can be captured, and put back
		// afterwards even if the tap throws.
		TextWriter log = EngineLoop.LogOutput;
		StringWriter captured = new StringWriter();
		EngineLoop.LogOutput = captured;
		try
		{
			Run(session, "tap " + Options + "RateGame");
		}
		finally
		{
			EngineLoop.LogOutput = log;
		}
		Assert.Contains("OpenURL: market://details?id=com.example.app", captured.ToString());

		// After 900 idle frames one of three tips is shown; 300 frames later it is gone.
		Run(session, "tap " + Options + "CLOSE", "frames 900");
		string shown = session.Execute("show");
		Assert.Matches("UI Root/Popups/message/Description \"(Tap at the right moment|Wax makes|Gold medals)", shown);
		Assert.DoesNotContain("UI Root/Popups/message/Description", Run(session, "frames 300", "show"));
		session.Quit();
	}

	[Fact]
	public void PlayLeavesForTheCampaignMapOnceTheTutorialIsDone()
	{
		GameSession session = new GameSession(NewDataDir());
		session.Execute("frames 150");
		// Marking the main tutorial branch as done and reloading LandingScreen makes the button
		// read "Play" instead of starting the tutorial.
		Tutorial.TutorialManager.Instance.BranchProgression["mainTutorialBranch"] = 1;
		GameManager.Instance.TransitionScene("LandingScreen");
		Run(session, "frames 40");
		Assert.Contains("UI Root/GoRacePanel/PlayButton/Label \"Play\"", session.Execute("show"));
		Run(session, "tap UI Root/GoRacePanel/PlayButton", "frames 5");
		Assert.Equal("campaign_screen", Application.loadedLevelName);
		Assert.Equal("LandingScreen", GameManager.Instance.lastSceneName);
		session.Quit();
	}
}

