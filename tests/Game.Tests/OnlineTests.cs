using System;
using System.IO;
using System.Net.Http;
using GameServer;
using Player;
using SocialWrapper;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	// Boots to LandingScreen against the given server and taps the Facebook sign-in.
	static GameSession SignIn(string serverUrl, string dataDir)
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
		GameSession session = new GameSession(dataDir);
		session.Execute("frames 600");
		session.Execute("tap FacebookButton");
		session.Execute("frames 60");
		return session;
	}

	static string NewDataDir()
	{
		return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	}

	static string Post(string url, string form)
	{
		using (HttpClient client = new HttpClient())
		{
			StringContent content = new StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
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
			Assert.Equal("f:100001", OnlineManager.Instance.User.socialID);
			Assert.Equal("1000", OnlineManager.Instance.mUserRawData["PID"]);

			GameManager.Instance.SavedData.PersistentPlayerData.loot = 4321;
			GameManager.Instance.SavedData.SavePlayerData();
			session.Execute("frames 2");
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

			GameSession second = SignIn(server.Url, NewDataDir());
			Assert.Equal(OnlineState.ONLINE, OnlineManager.Instance.State);
			Assert.Equal(4321, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			second.Execute("quit");

			// The first device is still signed in at its next start; logging out wipes its saves.
			GameSession third = new GameSession(dataDir);
			third.Execute("frames 600");
			Assert.Equal(OnlineState.ONLINE, OnlineManager.Instance.State);
			foreach (string command in new[] { "tap tutorial/CLOSE", "frames 5", "tap OptionsButton", "frames 5", "tap LogoutButton", "tap settings/CLOSE", "frames 5", "tap logout_facebook/OK", "frames 60" })
			{
				third.Execute(command);
			}
			Assert.Equal(OnlineState.OFFLINE, OnlineManager.Instance.State);
			Assert.NotEqual(4321, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			third.Execute("tap FacebookButton");
			third.Execute("frames 60");
			Assert.Equal(4321, GameManager.Instance.SavedData.PersistentPlayerData.loot);
			third.Execute("quit");
		}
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
}
