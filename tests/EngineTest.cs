using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh world, the start's scenes registered, a data folder and a game server stand-in of the test's own.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected readonly GameServer Server = new GameServer();

	protected EngineTest()
	{
		EngineHost.Reset();
		// The same random draws on every run, so that a test's outcome does not depend on the clock.
		UnityEngine.Random.InitState(1);
		EngineHost.DataPath = DataDir;
		ServerAPI.ServerURL = Server.Url;
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		Server.Dispose();
		if (Directory.Exists(DataDir))
		{
			Directory.Delete(DataDir, true);
		}
	}
}
