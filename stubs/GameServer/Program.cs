// Starts the stand-in for the game's web server (GameServer.cs) on loopback and answers until stopped (Ctrl+C).
using System;
using System.IO;
using System.Threading;

static class Program
{
	static int Main(string[] args)
	{
		int port = 5050;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--port")
			{
				port = int.Parse(args[i + 1]);
			}
		}
		GameServer server = new GameServer(port) { Log = Console.WriteLine };
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			string value = args[i + 1];
			switch (args[i])
			{
				case "--port": break;
				case "--version": server.AppVersion = value; break;
				case "--language-version": server.LanguageVersion = value; break;
				case "--language-file": server.Files["Localization.csv"] = File.ReadAllBytes(value); break;
				case "--power-file": server.Files["PowerManager.csv"] = File.ReadAllBytes(value); break;
				case "--message":
					string[] gift = value.Replace("\\n", "\n").Split(new[] { ':' }, 2);
					server.AddMessage(gift[1], int.Parse(gift[0]));
					break;
				default:
					Console.Error.WriteLine("options: --port N | --version X.Y.Z | --language-file CSV --language-version X.Y | --power-file CSV | --message \"GEMS:Title\\nText\"");
					return 2;
			}
		}
		Console.WriteLine("[server] game server stand-in at " + server.Url);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}
}
