using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BalanceTests : EngineTest
{
	[Fact]
	public void J38_BalanceByDifficultyAndADownloadedFileWithABadRowFallsBackToTheShippedOne()
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		GameManager game = GameManager.Instance;
		game.StageNumber = 3;
		game.ChapterNumber = 2;
		var levels = new[] { GameManager.Difficulty.Easy, GameManager.Difficulty.Medium, GameManager.Difficulty.Hard };
		Assert.Equal(new[] { 2, 3, 4 }, Array.ConvertAll(levels, d => { game.difficulty = d; return PowerManager.GetDifficultyLevel(); }));
		Assert.Equal(1.25f, PowerManager.GetDifficultyData().damage);
		Assert.Equal(600f, PowerManager.GetEnemyData(GameID.Robots, 3, EnemyID.Golem).hp);
		Assert.Equal(500, PowerManager.GetReviveCost(GameID.Robots));

		// The server's power file: downloaded, saved and read instead of the shipped one, also at the next start.
		string shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "PowerManager.csv"));
		string download = Path.Combine(DataDir, "download.csv");
		File.WriteAllText(download, shipped.Replace("Revive\ncost\n500", "Revive\ncost\n300"));
		game.StartCoroutine(PowerManager.DownloadPowers("file://" + download));
		for (int i = 0; i < 200 && !File.Exists(PowerManager.PowersPath); i++)
		{
			System.Threading.Thread.Sleep(5);
			EngineHost.RunFrames(1);
		}
		Assert.Equal(300, PowerManager.GetReviveCost(GameID.Robots));
		PowerManager.Load();
		Assert.Equal(300, PowerManager.GetReviveCost(GameID.Robots));

		// A saved file with an enemy kind the game does not know: the exception is logged and the shipped data read.
		File.WriteAllText(PowerManager.PowersPath, shipped.Replace("3,Golem,", "3,Golum,").Replace("Revive\ncost\n500", "Revive\ncost\n300"));
		PowerManager.Load();
		Assert.Equal(500, PowerManager.GetReviveCost(GameID.Robots));
		Assert.Equal(600f, PowerManager.GetEnemyData(GameID.Robots, 3, EnemyID.Golem).hp);
	}
}
