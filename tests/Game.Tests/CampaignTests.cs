/*
 * End-to-end tests that run a whole game session through text commands. Each test boots from a
 * fresh data directory onto the campaign map, taps UI paths, runs a set number of frames, and then
 * checks the text of the shown scene and the saved player data. Quitting and booting again on the
 * same directory shows what was persisted. Player data is changed directly between taps to reach
 * states that would take many races.
 */
using System;
using Player;
using UnityEngine;
using Xunit;
using static TestSupport;

public class CampaignTests
{
	/// <summary>
	/// Boots the game with the loader's debug start on the campaign map.
	/// </summary>
	static GameSession StartOnTheMap(string saveDir)
	{
		GameSession session = new GameSession(saveDir);
		session.Execute("set GameLoaderScreen.GameLoaderScreen.m_debugSceneDef campaign_screen");
		session.Execute("frames 200");
		return session;
	}

	/// <summary>
	/// Taps, lets the frames run, and returns what the screen shows.
	/// </summary>
	static string TapAndShow(GameSession session, string path, int frames)
	{
		session.Execute("tap " + path);
		session.Execute("frames " + frames);
		return session.Execute("show");
	}

	/// <summary>
	/// This is read again on each use, so after a quit and a new boot it gives the data the new
	/// GameManager holds.
	/// </summary>
	static PlayerData Player
	{
		get { return GameManager.Instance.SavedData.PersistentPlayerData; }
	}

	[Fact]
	public void PlayerTakesTheWelcomeGiftAndRacesTheFirstNodeForATicketThatStaysSpent()
	{
		string saveDir = NewDataDir();
		GameSession session = StartOnTheMap(saveDir);
		string map = session.Execute("show");
		Assert.StartsWith("scene campaign_screen\n", map);
		Assert.Contains("Map/Node1/Label \"Forge Gate\"", map);
		Assert.Contains("Map/Node3/Label \"Anvil Drop\"", map);
		Assert.Contains("UI Root/PlayerBar/TICKET_COUNT \"10/10\"", map);
		Assert.DoesNotContain("UI Root/GearButton", map);
		// A fresh save shows a full 10/10 ticket bar, no gear button and a welcome gift of 3 Wax.
		// Closing the gift removes the popup and puts 3 into the "w" boost count.
		Assert.Contains("UI Root/Popups/gift/GiftItemModule/ITEM_TITLE_NAME \"3 Wax\"", map);
		Assert.DoesNotContain("UI Root/Popups/gift\n", TapAndShow(session, "UI Root/Popups/gift/CLOSE", 2));
		Assert.Equal(3, Player.boosts["w"].Num);

		// Tapping the first node opens its pre-race screen, which shows the node's title, a cost
		// of one ticket and a time to beat of 01:15.000.
		string preRace = TapAndShow(session, "Map/Node1", 30);
		Assert.StartsWith("scene pre_race_screen\n", preRace);
		Assert.Contains("UI Root/Title \"Forge Gate\"", preRace);
		Assert.Contains("UI Root/label_track_cost \"1\"", preRace);
		Assert.Contains("UI Root/TimeToBeat/VALUE \"01:15.000\"", preRace);

		// Wax is unlocked and toggled on before racing, yet the count is still 3 once the race
		// scene has loaded.
		Tutorial.TutorialManager.Instance.Unlock("Wax");
		session.Execute("tap UI Root/WaxToggleButton");
		Assert.StartsWith("scene prototype_level\n", TapAndShow(session, "UI Root/RaceButton", 30));
		Assert.Equal(3, Player.boosts["w"].Num);
		session.Execute("quit");

		// A second boot on the same directory shows 9/10, so the ticket spent on the race was
		// saved before the quit.
		session = StartOnTheMap(saveDir);
		Assert.Contains("UI Root/PlayerBar/TICKET_COUNT \"9/10\"", session.Execute("show"));
		string exception = null;
		// The callback is registered only now, so it catches just the exceptions logged while the
		// second session quits.
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) exception = text; });
		session.Execute("quit");
		Assert.Null(exception);
	}

	[Fact]
	public void TheWelcomeGiftIsKeptAfterAQuitAndGivenOnce()
	{
		string saveDir = NewDataDir();
		GameSession session = StartOnTheMap(saveDir);
		TapAndShow(session, "UI Root/Popups/gift/CLOSE", 2);
		session.Execute("quit");
		session = StartOnTheMap(saveDir);
		Assert.DoesNotContain("UI Root/Popups/gift\n", session.Execute("show"));
		Assert.Equal(3, Player.boosts["w"].Num);
		session.Execute("quit");
	}

	[Fact]
	public void RaceWithoutATicketOffersTicketsInstead()
	{
		GameSession session = StartOnTheMap(NewDataDir());
		TapAndShow(session, "Map/Node1", 30);
		// With no tickets left on the pre-race screen, the race button opens the instant-buy popup
		// and stays on that screen, and the count stays at 0.
		Player.ticketCount = 0;
		string shown = TapAndShow(session, "UI Root/RaceButton", 30);
		Assert.StartsWith("scene pre_race_screen\n", shown);
		Assert.Contains("UI Root/Popups/instant_buy\n", shown);
		Assert.Equal(0, Player.ticketCount);
		session.Execute("quit");
	}

	[Fact]
	public void TheLastCallSellsWaxForGoldOrOffersGoldThatCanBeDeclined()
	{
		GameSession session = StartOnTheMap(NewDataDir());
		Tutorial.TutorialManager.Instance.Unlock("Wax");
		TapAndShow(session, "Map/Node1", 30);
		// With 30 premium currency, the race button shows the last-call offer priced at 20.
		// Accepting it leaves 10 currency and 5 wax.
		Player.premiumCurrency = 30;
		Assert.Contains("UI Root/Popups/last_call/ExtraInfo \"20\"", TapAndShow(session, "UI Root/RaceButton", 5));
		Assert.Contains("UI Root/Popups/boost_confirmation/Description \"Wax x5\"", TapAndShow(session, "UI Root/Popups/last_call/OK", 2));
		Assert.Equal(new[] { 10, 5 }, new[] { Player.premiumCurrency, Player.boosts["w"].Num });

		Player.boosts["w"].Num = 0;
		// Wax is emptied and the setup fields are set so the last-call popup appears on the next
		// tap. With only 10 currency the offer leads to the gold popup, and cancelling that popup
		// changes neither amount.
		GameManager.Instance.SessionData.preRaceScreenSetupData.displayBoostPopup = true;
		GameManager.Instance.SessionData.preRaceScreenSetupData.reminderCountdown = 0;
		Assert.Contains("UI Root/Popups/last_call\n", TapAndShow(session, "UI Root/RaceButton", 5));
		Assert.Contains("UI Root/Popups/instant_buy/Description \"A bag of gold\"", TapAndShow(session, "UI Root/Popups/last_call/OK", 5));
		Assert.DoesNotContain("UI Root/Popups/instant_buy\n", TapAndShow(session, "UI Root/Popups/instant_buy/CANCEL", 2));
		Assert.Equal(new[] { 10, 0 }, new[] { Player.premiumCurrency, Player.boosts["w"].Num });
		session.Execute("quit");
	}

	[Fact]
	public void NodesOpenInTurnAndAMedalGateSaysWhatItNeeds()
	{
		GameSession session = StartOnTheMap(NewDataDir());
		// On a fresh save node 2 is not open, so tapping it leaves the map showing.
		Assert.StartsWith("scene campaign_screen\n", TapAndShow(session, "Map/Node2", 5));

		// Ratings are written straight into the saved results and the map is reloaded. The asserts
		// read index 1 as node 2, shown won with a single medal, and node 3's gate asks for gold
		// medals.
		GameManager.Instance.SavedData.LevelResults[1].ratingAchieved = 1;
		GameManager.Instance.SavedData.LevelResults[2].ratingAchieved = 2;
		GameManager.Instance.TransitionScene("campaign_screen");
		session.Execute("frames 30");
		string map = session.Execute("show");
		Assert.Contains("Map/Node2/Won\n", map);
		Assert.Contains("Map/Node2/Medals/MEDAL_1\n", map);
		Assert.DoesNotContain("Map/Node2/Medals/MEDAL_2\n", map);

		string gate = TapAndShow(session, "Map/Node3", 5);
		Assert.StartsWith("scene campaign_screen\n", gate);
		Assert.Contains("UI Root/Popups/message/Title \"Gold medals needed to race at 3\"", gate);

		// Once node 2 is won, tapping it opens its pre-race screen.
		Assert.StartsWith("scene pre_race_screen\n", TapAndShow(session, "Map/Node2", 30));
		session.Execute("quit");
	}

	[Fact]
	public void TicketsComeBackOneATickWhileTheBarIsShown()
	{
		GameSession session = StartOnTheMap(NewDataDir());
		// The asserts take 600 s as one ticket's wait. Setting the last arrival 1230 s back gives
		// two tickets on the next frame, so 5 becomes 7. That leaves 30 s into the next wait, so
		// the timer shows 9 and some seconds.
		Player.ticketCount = 5;
		Player.lastTicketArrival = DateTime.Now.AddSeconds(-(2 * 600 + 30));
		session.Execute("frames 1");
		Assert.Equal(7, Player.ticketCount);
		session.Execute("frames 1");
		string shown = session.Execute("show");
		Assert.Contains("UI Root/PlayerBar/TICKET_COUNT \"7/10\"", shown);
		Assert.Contains("UI Root/PlayerBar/TICKET_TIMER \"9:", shown);
		session.Execute("quit");
	}
}
