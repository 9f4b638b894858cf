/*
 * Checks that the debug data helper, driven by setting its fields through session commands after
 * boot, grants tickets, currencies, a boost and all gear. It also moves the campaign and tutorial
 * on to the chosen track.
 */
using Player;
using Rules;
using Tutorial;
using UnityEngine;
using Xunit;
using static TestSupport;

public class DebugToolsTests
{
	[Fact]
	public void DataDebugHelperGrantsCurrencyBoostsGearAndTracksThenSkipsTheTutorialToThatTrack()
	{
		GameSession session = new GameSession(NewDataDir());
		// The helper fields are set only after 300 boot frames and then take effect during the
		// next 60 frames.
		session.Execute("frames 300");
		foreach (string field in new[] { "m_giveDebugTickets 25", "m_giveDebugPremium 500", "m_giveDebugLoot 700",
			"m_giveDebugBoostType w", "m_giveDebugBoostAmount 3", "m_giveAllGear true", "m_openToTrackNum 2" })
		{
			// Each field is set on the DataDebugHelper component by its "Type.Type.field" path
			// followed by the value.
			session.Execute("set DataDebugHelper.DataDebugHelper." + field);
		}
		session.Execute("frames 60");

		PlayerData player = GameManager.Instance.SavedData.PersistentPlayerData;
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		Assert.Contains("UI Root/GoRacePanel/PlayButton\n", session.Execute("show"));
		Assert.Equal(new[] { 25, 500, 700, 3 }, new[] { player.ticketCount, player.premiumCurrency, player.loot, player.boosts["w"].Num });
		// Giving all gear must add exactly one inventory entry per Wargear rule whose statusList
		// is not empty.
		Assert.Equal(RulesManager.Instance().GetAllOfType<Wargear>().FindAll(w => w.statusList.Count > 0).Count, player.inventory.Count);
		// Opening to track 2 sets campaign progress to 2, gives level 2 a rating of 1 and leaves
		// level 3 unrated.
		Assert.Equal(2, GameManager.Instance.SavedData.CampaignData.myCampaignProgress);
		Assert.Equal(1, GameManager.Instance.SavedData.LevelResults[2].ratingAchieved);
		Assert.Equal(0, GameManager.Instance.SavedData.LevelResults[3].ratingAchieved);
		// The main tutorial branch is moved forward to the step named for track 3, and the
		// Perfects unlock is already granted.
		Assert.Equal("gameplay3-1", TutorialManager.Instance.ActiveTutorialSteps["mainTutorialBranch"].name);
		Assert.True(TutorialManager.Instance.IsUnlocked(UnlockType.Perfects.ToString()));
		session.Execute("quit");
	}
}
