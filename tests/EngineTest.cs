using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: a fresh world, the start's scenes registered and a data folder of the test's own.
public abstract class EngineTest : IDisposable
{
	protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected EngineTest()
	{
		EngineHost.Reset();
		EngineHost.DataPath = DataDir;
		Scenes.Register();
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(DataDir))
		{
			Directory.Delete(DataDir, true);
		}
	}
}
