// Plain stand-in for the game's servers: the console start (ports from DOGFIGHT_WEB_PORT / DOGFIGHT_SFS_PORT, loopback only).
using System;
using System.Threading;

namespace DogfightServer
{
	public static class Program
	{
		public static void Main()
		{
			int web, sfs;
			if (!int.TryParse(Environment.GetEnvironmentVariable("DOGFIGHT_WEB_PORT"), out web)) web = 8080;
			if (!int.TryParse(Environment.GetEnvironmentVariable("DOGFIGHT_SFS_PORT"), out sfs)) sfs = 9933;
			StandInServer server = StandInServer.Start(web, sfs);
			Console.WriteLine("Dogfight stand-in server: web http://localhost:" + server.WebPort + "  SmartFox localhost:" + server.SfsPort);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
