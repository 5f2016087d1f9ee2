using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

// A chapter's waves (J15) through the stage the game loads: Stage -> Chapter -> Wave -> spawned enemies.
public class ChapterTests : EngineTest
{
	public ChapterTests()
	{
		SaveTests.ForgetUser();
		User.BoardShown = false;
	}

	// From the menu into the battle of a chapter on the board (the teaser board lets a demo user play any chapter).
	internal static void Play(int stage, int chapter, string board = "teaser")
	{
		MenuTests.Menu();
		User.Current.Gems = 0;
		GameManager.Instance.StartStage(stage, chapter);
		EngineHost.RunSeconds(1f);
		MenuTests.Active<DifficultyGUI>()?.Medium();
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<LoadingGUI>() == null && GUIManager.Instance.GetWindow(GUIManager.Instance.ScannerGUI), 20f));
		Object.FindObjectsOfType<ImageTargetBehaviour>()[0].TrackableName = board;
		Stages.See(true);
		Assert.True(EngineHost.RunUntil(() => GameManager.InBattle, 10f));
	}

	// Enough hit points for the player to outlast the enemies' shots while a test clears long runs of waves.
	internal static void Outlast()
	{
		Player.Instance.FullHP = Player.Instance.HP = 10000f;
	}

	internal static Enemy[] Alive()
	{
		return Chapter.Current.Enemies.Where(e => e && !e.dead).ToArray();
	}

	// Kills the enemies alive once as many as expected have come.
	internal static void KillWave(int count)
	{
		Assert.True(EngineHost.RunUntil(() => Alive().Length == count, 10f));
		foreach (Enemy e in Alive())
		{
			Shoot(e);
		}
	}

	// The player's shots at the enemy until it is dead (it takes no damage while it wakes up, nor a sphere bot's closed shell).
	internal static void Shoot(Enemy e)
	{
		Weapon shot = new GameObject("Shot").AddComponent<Weapon>();
		Assert.True(EngineHost.RunUntil(() =>
		{
			e.TakeDamage(shot, e.HP, null);
			return e.dead;
		}, 5f));
		Object.Destroy(shot.gameObject);
	}

	[Fact]
	public void J15_ChapterSpawnsWavesAroundThePlayerAndWins()
	{
		Play(-4, 3);
		Chapter chapter = Chapter.Current;
		Assert.Equal(new[] { 0.5f, 1.5f }, chapter.Waves[0].Spawns.Select(s => s.Delay));
		Assert.Equal(1.5f, chapter.Waves[1].ParallelWave.Spawns[0].Delay);
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 1, 2f));
		Assert.False(EngineHost.RunUntil(() => Alive().Length == 2, 1.3f));
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 2, 0.4f));
		Vector3 player = Player.Instance.transform.position;
		foreach (Enemy e in Alive())
		{
			Assert.InRange(e.transform.localPosition.magnitude, 0.05f, 0.15f);
			Assert.True(Vector3.Angle(e.transform.forward, (player - e.transform.position).ZeroY()) < 1f);
		}

		KillWave(2);
		KillWave(2);
		Assert.True(EngineHost.RunUntil(() => GameManager.State == GameState.Win, 5f));
		Assert.Equal(Stage.EndState.Win, Stage.Current.State);
	}

	// A wave and its parallel wave spawn side by side; the next wave waits for both to be dead.
	[Fact]
	public void ParallelWavesSpawnTogetherAndTheNextWaitsForAll()
	{
		Play(-4, 3);
		KillWave(2);
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 2, 3f));
		Shoot(Alive()[0]);
		EngineHost.RunSeconds(3f);
		Assert.Single(Alive());
		Assert.Equal(GameState.Battle, GameManager.State);
	}

	// An endless chapter starts its waves over while the stage lasts.
	[Fact]
	public void AnEndlessChapterLoopsItsWaves()
	{
		Play(4, 1);
		for (int i = 0; i < 3; i++)
		{
			KillWave(1);
		}
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 1, 2f));
		Assert.Equal(3, Chapter.Current.TotalEnemiesDead());
		Assert.Equal(GameState.Battle, GameManager.State);
	}

	// The difficulty's spawn delay is added to every spawn but the chapter's first, on the chapter's own copy of its waves.
	[Theory]
	[InlineData(GameManager.Difficulty.Easy, 2f)]
	[InlineData(GameManager.Difficulty.Hard, 1f)]
	public void TheDifficultyAddsToTheSpawnDelays(GameManager.Difficulty difficulty, float second)
	{
		MenuTests.Menu();
		GameManager.Instance.StageNumber = 2;
		GameManager.Instance.ChapterNumber = 5;
		GameManager.Instance.difficulty = difficulty;
		Chapter chapter = Object.Instantiate(Resources.Load<Stage>("Stages/Demo-3").Levels[0]);
		Assert.Equal(new[] { 0.5f, second }, chapter.Waves[0].Spawns.Select(s => s.Delay));
		Assert.Equal(1f, Resources.Load<Stage>("Stages/Demo-3").Levels[0].Waves[0].Spawns[1].Delay);
	}
}
