// The start: what Unity does for the player (see design.md section 5).
using System;

namespace CangkulanHost
{
	public static class Program
	{
		public static void Main()
		{
			Game game = Game.Start(null);
			string line;
			while (!game.HasEnded && (line = Console.ReadLine()) != null)
			{
				string reply = game.Execute(line);
				if (reply.Length > 0)
					Console.WriteLine(reply);
			}
			game.Stop();
		}
	}
}
