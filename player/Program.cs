using System;
using System.IO;

namespace Player
{
	/// <summary>Reads the player's commands from standard input, one a line; the end of input quits.
	/// The game's log goes to standard error.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			// What the game writes to the console itself (the rules reader's timings) joins its log.
			TextWriter output = Console.Out;
			Console.SetOut(Console.Error);
			GameSession session = new GameSession();
			string line;
			while (session.Running && (line = Console.ReadLine()) != null)
			{
				output.Write(session.Execute(line));
				output.Flush();
			}
			session.Quit();
			return 0;
		}
	}
}
