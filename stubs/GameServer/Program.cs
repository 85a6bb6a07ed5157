// Stand-in for the game's server, run as a program of its own: players started with GAME_SERVER_URL at it share its users.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		/// <summary>Serves on 127.0.0.1 at the port of the first argument, else of GAME_SERVER_PORT, else at a free one;
		/// prints the URL, and each push device token a player sends, and serves until the process is ended (Ctrl-C).</summary>
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			StandInServer server = new StandInServer();
			server.OnDeviceToken = (uid, token) => Console.WriteLine("Push device token of " + uid + ": " + token);
			server.Start(string.IsNullOrEmpty(port) ? 0 : int.Parse(port));
			Console.WriteLine("Game server on " + server.Url + " (Ctrl-C ends it)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
