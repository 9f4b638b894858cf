using System;
using System.IO;
using Player;
using TalviNia;
using UnityEngine.Headless;

/// <summary>
/// What the test files share: a new data folder for a session, a session's command lines run in
/// turn, and the encrypted saves on a fresh engine.
/// </summary>
static class TestSupport
{
	public static string NewDataDir()
	{
		return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>Runs the lines in turn and returns what they printed.</summary>
	public static string Run(GameSession session, params string[] lines)
	{
		string output = string.Empty;
		foreach (string line in lines)
		{
			output += session.Execute(line);
		}
		return output;
	}

	/// <summary>Runs a frame at a time until done, 4000 frames at most.</summary>
	public static void RunUntil(GameSession session, Func<bool> done)
	{
		for (int i = 0; i < 4000 && !done(); i++)
		{
			session.Execute("frames 1");
		}
	}

	/// <summary>A fresh engine on a new data folder whose saves are encrypted; returns the saves' folder.</summary>
	public static string EncryptedSaves()
	{
		EngineLoop.Reset();
		EngineLoop.DataDir = NewDataDir();
		PersistenceManager.Create();
		PersistenceManager.Instance.Initialize();
		PersistenceManager.UseEncryption(true, false, "key", "salt");
		return PersistenceManager.Instance.GetPath();
	}
}
