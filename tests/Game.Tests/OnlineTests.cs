/*
 * Online tests against a local GameServer. The game gets the server address from the
 * GAME_SERVER_URL environment variable, set before each session is created and cleared at the end
 * of each test. Sessions sign in with the menu buttons, while helper posts play other players'
 * parts by sending form commands straight to the server. The tests cover save upload and restore
 * across devices, logout, leaderboards and ghosts, global challenges with their final hour, end
 * and rewards, and friend challenges with a rematch.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Net.Http;
using GameServer;
using Player;
using SocialWrapper;
using UnityEngine;
using UnityEngine.Headless;
using Xunit;
using static TestSupport;

public class OnlineTests
{
	// Boots to LandingScreen against the given server and taps the Facebook sign-in.
	static GameSession SignIn(string serverUrl, string dataDir)
	{
		// The variable is set before the session exists so that this session talks to the given
		// server.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		GameSession session = new GameSession(dataDir);
		session.Execute("frames 600");
		session.Execute("tap FacebookButton");
		session.Execute("frames 60");
		return session;
	}

	// Signs in on a new device, skips the tutorial with the debug tool and opens the global challenge.
	static GameSession ToTheGlobalChallenge(Server server)
	{
		// Each call uses a new data directory, a fresh device; opening to track 10 skips the
		// tutorial so the map and its global challenge button are reachable.
		GameSession session = SignIn(server.Url, NewDataDir());
		Run(session, "set DataDebugHelper.DataDebugHelper.m_openToTrackNum 10", "frames 60", "tap PlayButton", "frames 90", "tap GlobalChallengeButton", "frames 60");
		Assert.Equal("global_pre_race_screen", Application.loadedLevelName);
		return session;
	}

	// Another player's result in the active global challenge, sent as their game would.
	static void RivalScore(Server server, string socialID, string name, float time)
	{
		// The rival's client first asks for the active challenge, then logs in under its social
		// id, then posts its time for challenge 1.
		Post(server.Url, "c=getactiveglobalchallengedata&uat=0");
		Post(server.Url, "c=login&uat=token&m=" + socialID);
		// The time is formatted with the invariant culture so it always has a '.' decimal point,
		// such as "12.5", whatever the machine's locale.
		Post(server.Url, "c=globalchallengescore&cid=1&m=" + socialID + "&nm=" + name + "&ti=" + time.ToString(CultureInfo.InvariantCulture));
	}

	static Server ServerWithChallengeOf(double minutes)
	{
		// Settings come from the GameServer.json copied next to the test binaries, with only the
		// challenge length replaced.
		Server.Settings settings = Server.LoadSettings(Path.Combine(AppContext.BaseDirectory, "GameServer", "GameServer.json"));
		settings.DurationMinutes = minutes;
		return new Server(settings);
	}

	static string Post(string url, string form)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
			// Blocks on .Result for both the post and the body read, so the caller gets the
			// response text at once.
			return client.PostAsync(url, content).Result.Content.ReadAsStringAsync().Result;
		}
	}

	[Fact]
	public void ANewPlayerSignsInAndTheSaveGoesToTheServer()
	{
		using (Server server = new Server())
		{
			GameSession session = SignIn(server.Url, NewDataDir());
			Assert.Equal(OnlineState.ONLINE, OnlineManager.Instance.State);
			// The first sign-in on this server gets social id f:100001 and PID 1000.
			Assert.Equal("f:100001", OnlineManager.Instance.User.socialID);
			Assert.Equal("1000", OnlineManager.Instance.mUserRawData["PID"]);

			GameManager.Instance.SavedData.PersistentPlayerData.loot = 4321;
			GameManager.Instance.SavedData.SavePlayerData();
			// Two frames let the saved data go up to the server before the inventory is fetched.
			session.Execute("frames 2");
			// The inventory comes back as a JSON string inside the response, so the loot field
			// appears with escaped quotes.
			Assert.Contains("\\\"loot\\\":4321", Post(server.Url, "c=getinventory&m=f:100001&fsid=f:100001"));
			session.Execute("quit");
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void AKnownPlayerGetsTheSaveBackOnAnotherDeviceAndAfterLoggingOut()
	{
		using (Server server = new Server())
		{
			string dataDir = NewDataDir();
			GameSession first = SignIn(server.Url, dataDir);
			GameManager.Instance.SavedData.PersistentPlayerData.loot = 4321;
			GameManager.Instance.SavedData.SavePlayerData();
			first.Execute("frames 2");
			first.Execute("quit");

			// A new data directory stands for a second device; its loot can only come from the
			// server.
			GameSession second = SignIn(server.Url, NewDataDir());
			Assert.Equal(OnlineState.ONLINE, OnlineManager.Instance.State);
			Assert.Equal(4321, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			second.Execute("quit");

			// The first device is still signed in at its next start; logging out wipes its saves.
			GameSession third = new GameSession(dataDir);
			third.Execute("frames 600");
			Assert.Equal(OnlineState.ONLINE, OnlineManager.Instance.State);
			// Closes the tutorial popup, opens the options, logs out and confirms; these taps only
			// work in this order.
			foreach (string command in new[] { "tap tutorial/CLOSE", "frames 5", "tap OptionsButton", "frames 5", "tap LogoutButton", "tap settings/CLOSE", "frames 5", "tap logout_facebook/OK", "frames 60" })
			{
				third.Execute(command);
			}
			Assert.Equal(OnlineState.OFFLINE, OnlineManager.Instance.State);
			// Logging out resets the local save, so the 4321 creds are gone until the next sign-in
			// fetches them back.
			Assert.NotEqual(4321, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			third.Execute("tap FacebookButton");
			third.Execute("frames 60");
			Assert.Equal(4321, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			third.Execute("quit");
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void ARaceLeadsTheTracksLeaderboardWhoseRowPicksItsGhostToRaceAgainst()
	{
		StringWriter log = new StringWriter();
		EngineLoop.LogOutput = log;
		using (Server server = new Server())
		{
			GameSession session = SignIn(server.Url, NewDataDir());
			// Plays the tutorial race first, then opens track 7 and its node, whose leaderboard
			// shows the local player's row with a ghost.
			string board = Run(session, "tap StartTutorialButton", "frames 150", "touch", "frames 3000", "tap UI Root/ContinueButton", "frames 200", "tap ExitButton", "frames 200",
				"set DataDebugHelper.DataDebugHelper.m_openToTrackNum 7", "frames 60", "tap PlayButton", "frames 120", "tap Map/Node1", "frames 120", "show");
			Assert.Contains("Grid/0/NAME \"Local Player\"", board);
			Assert.Contains("Grid/0/GHOST", board);

			string race = Run(session, "tap UI Root/Leaderboard/ScrollView/Grid/0", "frames 60", "tap UI Root/RaceButton", "frames 200", "touch", "frames 300", "show");
			Assert.Contains("HUD/Speed/GHOST_DISTANCE_DISPLAY/DISTANCE_TEXT", race);
			// The ghost must have raced more than 50 units in the 300 frames after the start
			// touch.
			Assert.True(UnityEngine.Object.FindObjectOfType<GhostController>().GetComponent<MovementController>().TotalDistanceTravelled > 50f);
			// Any exception text in the captured log fails the test.
			Assert.DoesNotContain("Exception", log.ToString());
			session.Quit();
		}
		// The log is put back on Console.Error for later tests.
		EngineLoop.LogOutput = Console.Error;
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void WithTheServerUnreachableTheGameGoesOfflineAndStaysOnTheMenu()
	{
		GameSession session = SignIn("http://127.0.0.1:9/command.php", NewDataDir());
		Assert.Equal(OnlineState.OFFLINE, OnlineManager.Instance.State);
		Assert.Equal("LandingScreen", Application.loadedLevelName);
		session.Execute("quit");
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void AGlobalRaceIsRankedByTheServerAndItsRewardsAreGrantedOnceAfterTheChallengeEnds()
	{
		using (Server server = new Server())
		{
			// The rival posts 30 s before the player joins, so the player's race ranks second
			// behind it.
			RivalScore(server, "f:900", "Rival", 30f);
			GameSession session = ToTheGlobalChallenge(server);
			// The data directory made inside ToTheGlobalChallenge is read back here so later
			// sessions can reopen the same device.
			string dataDir = EngineLoop.DataDir;
			session.Execute("tap RaceButton");
			RunUntil(session, () => Application.loadedLevelName == "global_race_results_screen");
			string shown = Run(session, "frames 60", "show");
			Assert.Contains("LEADERBOARD_SELF/RANK \"2\"", shown);
			Assert.Contains("Grid/0/NAME \"Rival\"", shown);
			// Racing the challenge costs one ticket, leaving 9, and counts one participation.
			Assert.Equal(9, GameManager.Instance.SavedData.PersistentPlayerData.ticketCount);
			Assert.Equal(1, GameManager.Instance.SavedData.PersistentPlayerData.globalChallengeData.participationCount);
			int creds = GameManager.Instance.SavedData.PersistentPlayerData.loot;
			session.Quit();
			server.EndGlobalChallenge();

			// Rank 2's prize is 500 creds, granted on the map at the next start, and only once.
			for (int start = 0; start < 2; start++)
			{
				session = new GameSession(dataDir);
				shown = Run(session, "frames 300", "tap PlayButton", "frames 120", "show");
				Assert.Equal(start == 0, shown.Contains("PERSONAL_STANDING_TITLE \"You placed 2nd!\""));
				Assert.Equal(creds + 500, GameManager.Instance.SavedData.PersistentPlayerData.loot);
				session.Quit();
			}
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void AGlobalRaceWithoutATicketOffersTicketsInstead()
	{
		using (Server server = new Server())
		{
			GameSession session = ToTheGlobalChallenge(server);
			// With no tickets left, the race button opens the instant buy popup and the screen
			// stays put.
			GameManager.Instance.SavedData.PersistentPlayerData.ticketCount = 0;
			Assert.Contains("UI Root/Popups/instant_buy\n", Run(session, "tap RaceButton", "frames 30", "show"));
			Assert.Equal("global_pre_race_screen", Application.loadedLevelName);
			session.Quit();
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void InTheFinalHourTheLeaderboardIsTheOneLastSaved()
	{
		// A 30-minute challenge is already within its final hour when the player arrives, so the
		// leaderboard is locked at once.
		using (Server server = ServerWithChallengeOf(30))
		{
			RivalScore(server, "f:900", "Rival", 50f);
			GameSession session = ToTheGlobalChallenge(server);
			string shown = Run(session, "show");
			Assert.Contains("UI Root/FinalHour/LEADERBOARD_LOCK", shown);
			Assert.Contains("Grid/0/NAME \"Rival\"", shown);

			RivalScore(server, "f:901", "Faster", 40f);
			// Leaving and reopening the challenge still shows the saved board, so the newer,
			// faster rival does not appear.
			shown = Run(session, "tap BackButton", "frames 60", "tap GlobalChallengeButton", "frames 60", "show");
			Assert.Contains("Grid/0/NAME \"Rival\"", shown);
			Assert.DoesNotContain("Faster", shown);
			session.Quit();
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void AnEndedChallengeCannotBeRacedAndLeadsBackToTheMap()
	{
		// A 0.1-minute challenge lasts 6 seconds and ends while the test is on the pre-race
		// screen.
		using (Server server = ServerWithChallengeOf(0.1))
		{
			GameSession session = ToTheGlobalChallenge(server);
			// Sleeps until the UTC end time the game received plus 1.5 s, so the screen has passed
			// the end when it next updates.
			Thread.Sleep(GameManager.Instance.SessionData.globalChallengeEndTime.Value - DateTime.UtcNow + TimeSpan.FromSeconds(1.5));
			Assert.Contains("UI Root/FinalHour/EXPIRE_TIME \"This challenge has ended\"", Run(session, "frames 2", "show"));
			Assert.Contains("UI Root/Popups/message/Title \"This challenge has ended\"", Run(session, "tap RaceButton", "frames 5", "show"));
			Run(session, "tap message/CLOSE", "frames 60");
			Assert.Equal("campaign_screen", Application.loadedLevelName);
			session.Quit();
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}

	[Fact]
	public void AReceivedFriendChallengeIsTakenUpFromTheListAndItsWinPaysOnceThenARematchIsSent()
	{
		using (Server server = new Server())
		{
			// The friend's side goes straight to the server: a DNF on track 1 with matched gear.
			string ghost = "{\"versionInfo\":{\"version\":1},\"saveObject\":{\"versionNumber\":6,\"GhostGear\":[\"skis_racer\",\"helmet_carbon\"]}}";
			Post(server.Url, "c=login&uat=token&m=f:100001");
			// The challenge from f:100001 goes to o:200001, the account the session below signs in
			// as.
			Post(server.Url, "c=challenge&m=f:100001&fsid=o:200001&cd=1&sc=999.999&gr=0&mg=1&g=" + Uri.EscapeDataString(ghost));

			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			GameSession session = new GameSession(NewDataDir());
			Run(session, "frames 600", "tap GooglePlayButton", "frames 60", "set DataDebugHelper.DataDebugHelper.m_openToTrackNum 10", "frames 60", "tap PlayButton", "frames 120");
			// The map's indicator counts the one challenge received.
			Assert.Contains("INDICATOR_NUMBER \"1\"", Run(session, "show"));
			string shown = Run(session, "tap UI Root/ChallengesButton", "frames 60", "show");
			Assert.Contains("Grid/0/STATUS \"Challenge Received\"", shown);

			shown = Run(session, "tap UI Root/Challenges/ScrollView/Grid/0", "frames 60", "show");
			Assert.Contains("UI Root/Title \"Challenge Accepted\"", shown);
			Assert.Contains("UI Root/Player2/TIME \"DNF\"", shown);
			// Accepting a matched-gear challenge equips the friend's skis and helmet, and the
			// server marks it Accepted.
			Assert.Equal(new[] { "skis_racer", "helmet_carbon" }, GameManager.Instance.SessionData.InventoryPlayerObject.GetComponent<WargearManager>().EquipmentModule.GetEquipmentList());
			Assert.Contains("\"Status\":\"Accepted\"", Post(server.Url, "c=getchallenges&m=o:200001"));

			int loot = GameManager.Instance.SavedData.PersistentPlayerData.loot;
			session.Execute("tap UI Root/Accepted/ActionButton");
			// The race runs in prototype_level and its challenge results come up in
			// last_chance_screen.
			RunUntil(session, () => Application.loadedLevelName == "prototype_level");
			RunUntil(session, () => Application.loadedLevelName == "last_chance_screen");
			shown = Run(session, "frames 30", "show");
			Assert.Contains("UI Root/Title \"Challenge Results\"", shown);
			Assert.Contains("\nUI Root/Winner\n", shown);
			// Beating the DNF pays 500 creds.
			Assert.Equal(loot + 500, GameManager.Instance.SavedData.PersistentPlayerData.loot);

			// A rematch: the friend and a track chosen make a new challenge, raced and sent with matched gear.
			Run(session, "tap UI Root/RematchButton", "frames 60", "tap BackButton", "frames 60");
			Assert.DoesNotContain("Grid/0", Run(session, "show"));
			// After the rematch starts, the received challenge is gone from the list and f:100001
			// has none pending.
			Assert.Equal("[]", Post(server.Url, "c=getchallenges&m=f:100001"));
			// Picks the first friend and the second track, then turns on the gear match before
			// racing.
			Run(session, "tap CreateButton", "frames 60", "tap UI Root/Friends/ScrollView/Grid/0", "tap UI Root/Tracks/ScrollView/Grid/1", "frames 60");
			Assert.Contains("UI Root/Title \"Challenge Created\"", Run(session, "tap UI Root/MatchRatings/Toggle", "show"));
			session.Execute("tap UI Root/Created/ActionButton");
			RunUntil(session, () => Application.loadedLevelName == "prototype_level");
			RunUntil(session, () => Application.loadedLevelName == "last_chance_screen");
			Assert.Contains("UI Root/Title \"Challenge Sent\"", Run(session, "frames 30", "show"));
			string received = Post(server.Url, "c=getchallenges&m=f:100001");
			// The server holds the new challenge from o:200001 with details "2" and gear matching
			// on.
			Assert.Contains("\"OtherSocialID\":\"o:200001\",\"Details\":\"2\"", received);
			Assert.Contains("\"MatchGear\":1", received);
			// Sending a challenge pays nothing, so the creds are still loot + 500.
			Assert.Equal(loot + 500, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			session.Quit();
		}
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
	}
}
