using System.Linq;
using UnityEngine;
using Xunit;

// The special chapters (J16), each doing its own part in the stage the game loads, and the older levels: one case each.
public class SpecialChapterTests : EngineTest
{
	public SpecialChapterTests()
	{
		SaveTests.ForgetUser();
		User.BoardShown = false;
	}

	static Enemy[] Alive()
	{
		return ChapterTests.Alive();
	}

	static bool Won()
	{
		return EngineHost.RunUntil(() => GameManager.State == GameState.Win, 10f);
	}

	[Fact]
	public void J16_AirChapterOpensAHoleAndItsFlyersRiseFromIt()
	{
		ChapterTests.Play(2, 1);
		Board board = Board.Current;
		Assert.False(board.GroundCollider.activeSelf || board.BoardCollider.activeSelf);
		Assert.Contains(Stage.Current.transform.Cast<Transform>(), t => t.name == "Hole(Clone)");
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 1, 2f));
		Assert.True(Alive()[0].transform.localPosition.y < -0.5f);
		ChapterTests.KillWave(1);
		ChapterTests.KillWave(1);
		Assert.True(Won());
		Assert.True(EngineHost.RunUntil(() => board.GroundCollider.activeSelf && board.BoardCollider.activeSelf, 3f));
	}

	[Fact]
	public void CoverChapterPlacesItsCoversBeforeItsWavesWhichTakeThem()
	{
		ChapterTests.Play(2, 2);
		CoverChapter chapter = (CoverChapter)Chapter.Current;
		Assert.Single(Cover.Covers);
		Assert.Empty(Alive());
		Assert.True(EngineHost.RunUntil(() => Alive().Length > 0, 3f));
		Assert.Equal(chapter.coversPositions, Cover.Covers.Select(c => c.transform.localPosition));
		Assert.True(EngineHost.RunUntil(() => Cover.Covers.Any(c => c.Taken), 5f));
	}

	[Fact]
	public void PillarChapterRaisesItsPillarsAndItsGladiatorsClaimThem()
	{
		ChapterTests.Play(2, 3);
		PillarChapter chapter = (PillarChapter)Chapter.Current;
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 2, 5f));
		Assert.Equal(chapter.pillarPositions, chapter.pillars.Select(p => p.transform.localPosition));
		Assert.All(chapter.pillars, p => Assert.Same(Stage.Current.transform, p.transform.parent));
		Assert.Equal(2, chapter.pillars.Sum(p => p.AliveOwners()));
	}

	[Fact]
	public void GolemChapterKeepsMaxAliveGolemsUntilItsLivesAreSpent()
	{
		ChapterTests.Play(2, 4);
		for (int life = 0; life < 3; life++)
		{
			ChapterTests.KillWave(1);
			Assert.False(EngineHost.RunUntil(() => Alive().Length > 1, 1f));
		}
		Assert.Equal(3, Chapter.Current.Enemies.Count);
		Assert.True(Won());
	}

	[Fact]
	public void MechChapterSendsItsMechsToTheirPlacesOnEitherSide()
	{
		ChapterTests.Play(2, 5);
		Assert.True(EngineHost.RunUntil(() => Alive().Length == 2, 3f));
		Enemy[] mechs = Alive();
		Assert.True(mechs[0].transform.localPosition.x * mechs[1].transform.localPosition.x < 0f);
		Assert.All(mechs, m => Assert.Equal(0.3f, m.creature.ai.target.ZeroY().magnitude, 3));
		Assert.NotEqual(mechs[0].creature.ai.target, mechs[1].creature.ai.target);
	}

	[Fact]
	public void CrazyChapterSpawnsOnItsRingAtEachWavesHeight()
	{
		ChapterTests.Play(3, 1);
		ChapterTests.Outlast();
		foreach (float height in new[] { 0f, 0.1f })
		{
			Assert.True(EngineHost.RunUntil(() => Alive().Length == 2, 3f));
			Assert.All(Alive(), e => Assert.Equal(0.3f, e.transform.localPosition.ZeroY().magnitude, 3));
			Assert.All(Alive(), e => Assert.Equal(height, e.transform.localPosition.y, 3));
			ChapterTests.KillWave(2);
		}
	}

	// The crazy chapter's pit handle (PitHandle): the player who reaches it starts the pit's wheel and strip, hides its
	// message and wins the chapter, which ends the time attack.
	[Fact]
	public void CrazyChapterIsWonByReachingThePitHandle()
	{
		ChapterTests.Play(3, 1);
		ChapterTests.Outlast();
		PitHandle handle = Object.FindObjectsOfType<PitHandle>().Single();
		Stages.See(true, handle.transform.position);
		Assert.True(EngineHost.RunUntil(() => handle.wheelTransfrom.GetComponent<Rotate>().enabled, 0.5f));
		Assert.True(handle.stripTransfrom.GetComponent<UVMover>().enabled && !handle.messageText.activeSelf && Chapter.Current.end);
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<SetCrazyTime>(), 3f));
		Assert.True(Player.Instance.HP > 0f);
	}

	[Fact]
	public void DepthChapterLaysItsFloor()
	{
		ChapterTests.Play(3, 2);
		Assert.Contains(Chapter.Current.transform.Cast<Transform>(), t => t.name == "Floor(Clone)");
	}

	[Fact]
	public void PrototypeChapterSpawnsUntilThePlayerDiesThenPutsTheBoardBack()
	{
		ChapterTests.Play(3, 3);
		ScannerLost scanner = GUIManager.Instance.GetComponent<ScannerLost>();
		ChapterTests.Outlast();
		Assert.True(EngineHost.RunUntil(() => Chapter.Current.Enemies.Count == 4, 5f));
		Assert.False(Board.Current.GroundCollider.activeSelf);
		Assert.Equal(0.1f, scanner.WaitTime);

		Player.Instance.TakeDamage(null, Player.Instance.HP, null);
		Assert.True(EngineHost.RunUntil(() => GameManager.State == GameState.Lose, 3f));
		Assert.Equal(2f, scanner.WaitTime);
		Assert.True(Board.Current.GroundCollider.activeSelf);
	}

	[Fact]
	public void TurretChapterRespawnsItsTurretsWhileExtraLivesLast()
	{
		ChapterTests.Play(3, 4);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<SupriseBox>().Length == 1, 2f));
		SupriseBox box = Object.FindObjectsOfType<SupriseBox>()[0];
		Assert.Equal(Vector3.zero, box.transform.localPosition);
		EngineHost.RunFrames(1);
		Assert.False(box.GetComponent<Collider>().enabled);
		Assert.True(EngineHost.RunUntil(() => box.GetComponent<Collider>().enabled, 1.2f));
		ChapterTests.KillWave(2);
		ChapterTests.KillWave(1);
		ChapterTests.KillWave(1);
		Assert.True(Won());
		Assert.Equal(4, Chapter.Current.Enemies.Count);
	}

	// The older levels, which no stage holds any more, run as the engine starts them: their rows spawn every life, one
	// at a time, and the level ends once all are spent and dead.
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OlderLevelsSpawnTheirRowsLivesAndEnd(bool flyers)
	{
		ChapterTests.Play(4, 1);
		Level level = Object.Instantiate<Level>(flyers ? (Level)Chapters.FlyWave() : Chapters.RunWave(), Stage.Current.transform);
		level.StartCoroutine(level.Begin());
		for (int life = 0; life < 2; life++)
		{
			Assert.True(EngineHost.RunUntil(() => level.Enemies != null && level.Enemies.Count(e => e && !e.dead) == 1, 5f));
			Assert.Equal(!flyers, Board.Current.GroundCollider.activeSelf);
			ChapterTests.Shoot(level.Enemies.Last());
		}
		Assert.True(EngineHost.RunUntil(() => level.end, 3f));
		Assert.Equal(2, level.Enemies.Count);
		Assert.True(Board.Current.GroundCollider.activeSelf);
	}
}
