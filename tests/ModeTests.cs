using System.Linq;
using UnityEngine;
using Xunit;

// The modes beside the campaign: the tutorial (J17), survival (J18) and the crazy time attack (J19).
public class ModeTests : EngineTest
{
	public ModeTests()
	{
		SaveTests.ForgetUser();
		User.BoardShown = false;
	}

	// Survival from the menu's button, on the medium difficulty, until the battle.
	static StageSurvival Survival()
	{
		MenuTests.Menu().PlaySurvival();
		User.Current.Gems = 0;
		EngineHost.RunSeconds(1f);
		MenuTests.Active<DifficultyGUI>().Medium();
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<LoadingGUI>() == null && GUIManager.Instance.GetWindow(GUIManager.Instance.ScannerGUI), 20f));
		Stages.See(true);
		Assert.True(EngineHost.RunUntil(() => GameManager.InBattle, 10f));
		ChapterTests.Outlast();
		return (StageSurvival)Stage.Current;
	}

	static string WaveLabel()
	{
		return GameGUI.Instance.CrazyTimerLabel.text;
	}

	static int Best()
	{
		return (int)User.Current.GetSurvivalChapter().GetScore(GameManager.Difficulty.Medium);
	}

	static bool Shown(string hint)
	{
		return Object.FindObjectsOfType<InGameMessageGUI>().Any(w => w.name == hint && w.gameObject.activeInHierarchy);
	}

	// Walks around the board to where the tutorial's arrow points, from the given angle: the arrow is done.
	static float Walk(float from)
	{
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<SmartArrow>().Length == 1, 5f));
		SmartArrow arrow = Object.FindObjectsOfType<SmartArrow>()[0];
		Assert.True(arrow.GetComponentInChildren<SmartShoes>(true));
		float to = from - arrow.Angle;
		Stages.See(true, Quaternion.Euler(0f, to, 0f) * Stages.CameraPose);
		Assert.True(EngineHost.RunUntil(() => !arrow, 2f));
		return to;
	}

	// The tutorial (stage 1, chapter 1) on the board: its crosshair hidden until it teaches firing.
	static void Tutorial(string board)
	{
		ChapterTests.Play(1, 1, board);
		EngineHost.RunFrames(2);
		Assert.False(GameGUI.Instance.CrosshairParent.gameObject.activeSelf);
	}

	[Fact]
	public void J17_TheTutorialHasThePlayerWalkAlongItsArrowsAndKeepsItAlive()
	{
		Tutorial("dmx");
		Assert.True(EngineHost.RunUntil(() => Shown("HintMoveAround"), 5f));
		float at = Walk(0f);
		Assert.True(EngineHost.RunUntil(() => Shown("KeepMoving"), 5f));
		Walk(at);
		Assert.True(EngineHost.RunUntil(() => Shown("YouTry"), 6f));

		Player.Instance.HP = Player.Instance.FullHP;
		Player.Instance.TakeDamage(null, Player.Instance.FullHP - 10f, null);
		EngineHost.RunFrames(1);
		Assert.Equal(20f, Player.Instance.HP);
		Assert.True(EngineHost.RunUntil(() => Shown("YouGotHit"), 1f));
	}

	// On a small board the tutorial skips the arrows: the sphere bots open, the fire button shows with its hint, which
	// firing closes; the tutorial won, its window leads a demo user to the code screen.
	[Fact]
	public void OnASmallBoardTheTutorialTeachesFiringThenItsClearedWindowAsksForTheCode()
	{
		Tutorial("card");
		Assert.True(EngineHost.RunUntil(() => Shown("Fire"), 5f));
		Assert.True(GameGUI.Instance.FireButton.activeSelf && GameGUI.Instance.CrosshairParent.gameObject.activeSelf);
		Assert.All(ChapterTests.Alive(), e => Assert.True(((SphereEnemy)e).Opened));
		GUIManager.Instance.GameGUI.FirePress();
		Assert.True(EngineHost.RunUntil(() => !Shown("Fire"), 2f));
		GUIManager.Instance.GameGUI.FireRelease();

		ChapterTests.KillWave(2);
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<TutorialClearedGUI>(), 10f));
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<UnlockGUI>(), 10f));
		Assert.True(User.Current.GetChapterData(GameID.Robots, 1, 1).Wins > 0);
	}

	[Fact]
	public void J18_SurvivalCountsWavesRainsGemsAfterACollectionAndSavesTheBestWave()
	{
		Survival();
		Assert.True(GameGUI.Instance.CrazyTimer.activeSelf);
		for (int wave = 1; wave <= Chapters.SurvivalWaves; wave++)
		{
			ChapterTests.KillWave(1);
			Assert.Equal(Localization.Get("Survival_Wave", wave.ToString()), WaveLabel());
		}
		Assert.True(EngineHost.RunUntil(() => User.Current.Gems == 200, 10f));

		ChapterTests.KillWave(1);
		Assert.True(EngineHost.RunUntil(() => ChapterTests.Alive().Length == 1, 5f));
		Player.Instance.TakeDamage(null, Player.Instance.HP, null);
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<SurvivalFailedGUI>(), 5f));
		Assert.Equal(Localization.Get("Survival_Wave", "6"), MenuTests.Active<SurvivalFailedGUI>().waveLabel.text);
		Assert.Equal(6, Best());
	}

	// The demo plays eight waves, then its own window, then the code screen; the eight waves are the best kept.
	[Fact]
	public void TheDemoSurvivalStopsAfterWaveEight()
	{
		Survival();
		for (int wave = 1; wave <= 8; wave++)
		{
			ChapterTests.KillWave(1);
		}
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<SurvivalClearedGUI>(), 15f));
		Assert.Equal("SurvivalDemoWinGUI", MenuTests.Active<SurvivalClearedGUI>().name);
		Assert.Empty(ChapterTests.Alive());
		Assert.Equal(8, Best());
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<UnlockGUI>(), 10f));
	}

	// The crazy stage: the timer starts 7 s into the battle; its enemies hit harder; the player's death ends it with the
	// time survived, saved as the best, and the end sequence.
	[Fact]
	public void J19_CrazyTimesThePlayerUntilDeathAndKeepsTheBestTime()
	{
		ChapterTests.Play(3, 1);
		ChapterTests.Outlast();
		StageCrazy crazy = (StageCrazy)Stage.Current;
		Assert.False(GameGUI.Instance.CrazyTimer.activeSelf);
		Assert.True(EngineHost.RunUntil(() => ChapterTests.Alive().Length == 1, 2f));
		Weapon weapon = ChapterTests.Alive()[0].creature.attack[0].weapon;
		Weapon plain = Object.Instantiate(crazy.Levels[0].Waves[0].Spawns[0].Prefab).GetComponent<Creature>().attack[0].weapon;
		Assert.Equal(plain.Damage * crazy.DamageMultipler[0], weapon.Damage, 3);
		Assert.Equal(plain.Speed * crazy.SpeedMultipler[0], weapon.Speed, 3);
		Object.Destroy(plain.transform.root.gameObject);
		Assert.True(EngineHost.RunUntil(() => GameGUI.Instance.CrazyTimer.activeSelf, 7f));
		Assert.InRange(GameTime.TimePassed, 0f, 0.1f);

		EngineHost.RunSeconds(5f);
		Player.Instance.TakeDamage(null, Player.Instance.HP, null);
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<SetCrazyTime>(), 3f));
		EngineHost.RunFrames(1);
		Assert.False(GameGUI.Instance.CrazyTimer.activeSelf);
		Assert.Equal(5, Best());
		SetCrazyTime time = MenuTests.Active<SetCrazyTime>();
		Assert.Equal("00:03", time.TimeMinutes.text + ":" + time.TimeSeconds.text);
		Assert.Same(Announcer.Instance.YouLose, Announcer.Instance.GetComponent<AudioSource>().clip);
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<ParticleSystem>().Any(p => p.name == "EndEffect(Clone)"), 2f));
	}

	// A shorter crazy run leaves a longer best time as it is.
	[Fact]
	public void AShorterCrazyRunKeepsTheLongerBestTime()
	{
		ChapterTests.Play(3, 1);
		User.Current.GetSurvivalChapter().SetScore(30, GameManager.Difficulty.Medium);
		ChapterTests.Outlast();
		EngineHost.RunSeconds(10f);
		Player.Instance.TakeDamage(null, Player.Instance.HP, null);
		Assert.True(EngineHost.RunUntil(() => MenuTests.Active<SetCrazyTime>(), 3f));
		Assert.Equal(30, Best());
	}
}
