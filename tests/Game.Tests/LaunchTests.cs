/*
 * Boots the game twice on one data directory. The first start reaches LandingScreen with the
 * tutorial button, its managers and no saved player data. The second start finds the stored
 * quality and language settings, the saved player data and a single campaign in the rules.
 */
using Achievement;
using Player;
using TalviNia;
using Tutorial;
using UnityEngine;
using Xunit;
using static TestSupport;

public class LaunchTests
{
	[Fact]
	public void PlayerBootsToTheLandingScreenAndASecondStartFindsTheFirstOnesSettingsAndSave()
	{
		string dataDir = NewDataDir();
		GameSession first = new GameSession(dataDir);
		first.Execute("frames 600");
		string shown = first.Execute("show");
		Assert.StartsWith("scene LandingScreen\n", shown);
		Assert.Contains("UI Root/GoRacePanel/StartTutorialButton/Label \"Start the tutorial\"", shown);
		Assert.True(Singleton<GameManager>.Exists && Singleton<OnlineManager>.Exists && Singleton<TutorialManager>.Exists);
		Assert.True(Singleton<AchievementManager>.Exists && Singleton<NotificationManager>.Exists && PersistenceManager.Instance != null);
		// No save exists yet on the first start; the quit below has to leave one for the second.
		Assert.False(GameManager.Instance.SavedData.PersistentPlayerData.SavedDataExists);
		first.Execute("quit");

		GameSession second = new GameSession(dataDir);
		second.Execute("frames 600");
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		Assert.True(PlayerPrefs.HasKey("Quality") && PlayerPrefs.HasKey("Language"));
		Assert.True(GameManager.Instance.SavedData.PersistentPlayerData.SavedDataExists);
		// The rules hold exactly one Campaign after the second boot.
		Assert.Single(Rules.RulesManager.Instance().GetAllOfType<Rules.Campaign>());
		second.Execute("quit");
	}
}
