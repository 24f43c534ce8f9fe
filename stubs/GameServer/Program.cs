// Stands in for the game server: runs the stand-in until the process is stopped.
using System;
using System.Threading;

namespace GameServer
{
	public static class ServerProgram
	{
		public static int Main(string[] args)
		{
			var iniUrl = Environment.GetEnvironmentVariable("GAME_INI_FILE_URL") ?? Server.DefaultIniUrl;
			using (var server = new Server(iniUrl)) {
				server.Start();
				Console.WriteLine("GameServer: serving " + iniUrl + "; Ctrl+C stops it");
				var stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				stop.Wait();
			}
			return 0;
		}
	}
}
