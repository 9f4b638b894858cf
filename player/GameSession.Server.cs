using System;

namespace Player
{
	public partial class GameSession
	{
		GameServer.Server m_gameServer;

		/// <summary>Starts the stand-in game server on 127.0.0.1 unless GAME_SERVER_URL names a server,
		/// and points the game at its command URL.</summary>
		partial void StartServices()
		{
			if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
			{
				return;
			}
			m_gameServer = new GameServer.Server();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", m_gameServer.Url);
		}

		partial void StopServices()
		{
			if (m_gameServer != null)
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
				m_gameServer.Dispose();
				m_gameServer = null;
			}
		}
	}
}
