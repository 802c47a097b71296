// Stand-in for the game's server: starts the in-memory server on 127.0.0.1 until
// Ctrl+C or SIGTERM. Usage: GameServer [port] [seed.json] [user id]; with a user id, a device the
// server doesn't know yet signs in as that seeded player instead of a new one.
using System;
using System.Threading;

namespace GameServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8600;
			GameServer server = GameServer.Start(port, args.Length > 1 && args[1].Length > 0 ? args[1] : null);
			server.NewDevicesPlayAs = args.Length > 2 ? args[2] : null;
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
			stop.WaitOne();
			server.Stop();
			return 0;
		}
	}
}
