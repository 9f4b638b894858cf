using System;

namespace Player
{
	/// <summary>Reads the player's commands from standard input, one a line; the end of input quits.
	/// The game's log goes to standard error.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameSession session = new GameSession();
			string line;
			while (session.Running && (line = Console.ReadLine()) != null)
			{
				Console.Out.Write(session.Execute(line));
				Console.Out.Flush();
			}
			session.Quit();
			return 0;
		}
	}
}
