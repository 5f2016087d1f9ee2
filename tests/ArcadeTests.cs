using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Vuforia;
using Xunit;

// The arcade (J20) and its creatures (J32) through the host's arcade stage ("Stages/VR"), started from the arcade menu.
public class ArcadeTests : EngineTest
{
	public ArcadeTests()
	{
		SaveTests.ForgetUser();
		MenuMessages.CanShow = false;
		ArcadeStage.ArcadeLoses = 0;
		if (ArcadeGrader.GetCurrent() != null)
		{
			ArcadeGrader.ArcadeEnd(null, Stage.EndState.Quit);
		}
	}

	static T Window<T>() where T : MonoBehaviour
	{
		return AccountTests.Window<T>();
	}

	static bool Until(System.Func<bool> condition, float seconds)
	{
		return EngineHost.RunUntil(condition, seconds);
	}

	// The arcade menu, the full game bought first when asked (the billing stand-in takes the test's payment).
	static ArcadeMenuGUI Menu(bool bought = false)
	{
		AccountTests.Menu();
		if (bought)
		{
			UnityPurchasing.MarkBoughtForTest("full_game_device");
			GUIManager.Instance.OpenStore();
			EngineHost.RunSeconds(1f);
			Window<IAPStoreGUI>().BuyGame();
			EngineHost.RunSeconds(1f);
			Window<MessageBox>().MiddlePress();
		}
		GUIManager.Instance.ShowArcadeMenu();
		EngineHost.RunSeconds(1f);
		return Window<ArcadeMenuGUI>();
	}

	// From the menu's start to the battle: loading, the scanner, the board in view (the teaser board lets a demo user
	// play the arcade), the machine, get ready.
	static ArcadeSurvival Battle(ArcadeMenuGUI menu)
	{
		menu.StartArcade();
		Assert.True(Until(() => GUIManager.Instance.GetWindow(GUIManager.Instance.ScannerGUI), 20f));
		Object.FindObjectsOfType<ImageTargetBehaviour>()[0].TrackableName = "teaser";
		Stages.See(true);
		Assert.True(Until(() => GameManager.State == GameState.Battle, 30f));
		return (ArcadeSurvival)Chapter.Current;
	}

	// The monsters standing on the board (awake, alive, not maglings).
	static Enemy[] Monsters(Arcade arcade)
	{
		return arcade.Enemies.Where(e => e && !e.dead && e.creature.WokeUp && !(e.creature is Magling)).ToArray();
	}

	// The next wave, all spawned and awake.
	static Enemy[] Wave(Arcade arcade)
	{
		Assert.True(Until(() => arcade.TotalPoints == 0 && Monsters(arcade).Length >= 3 && Monsters(arcade).Length == arcade.Monsters(), 10f));
		return Monsters(arcade);
	}

	static void Shoot(Enemy enemy, float damage = 100f)
	{
		enemy.TakeDamage(new GameObject("Shot").AddComponent<Weapon>(), damage, null);
	}

	[Fact]
	public void J20_TheArcadeScoresKillsEndsAtTheMissesAndShowsBonusesGemsAndTheNewRank()
	{
		ArcadeMenuGUI menu = Menu();
		Assert.Equal("0", menu.Score.text);
		Assert.Equal(Localization.Get("Arcade_NextRank", "150"), menu.NextRank.text);
		ArcadeSurvival arcade = Battle(menu);
		ArcadeGrader grader = ArcadeGrader.GetCurrent();
		Assert.True(ArcadeGUI.Instance.gameObject.activeInHierarchy);
		Assert.True(Until(() => Monsters(arcade).Length >= 2, 10f));
		// Each monster stands in a slice of its own.
		Assert.Equal(arcade.Enemies.Count(e => e && !e.dead), Enumerable.Range(0, arcade.Slices * 2).Count(i => !arcade.IsEmpty(i)));

		int gems = User.Current.Gems;
		Assert.True(Until(() =>
		{
			Monsters(arcade).ToList().ForEach(e => Shoot(e));
			return grader.Score() >= 150;
		}, 60f));
		Assert.True(Until(() => ArcadeGUI.Instance.scoreLabel.text == grader.Score().ToString(), 1f));
		// The second miss offers a revival: the player gives it up.
		Assert.True(Until(() =>
		{
			Window<RevivalGUI>()?.GiveUp();
			return ArcadeGrader.GetLast() == grader;
		}, 60f));
		Assert.InRange(grader.MissedCount, 2, 3);

		Assert.True(Until(() => Window<ArcadeEndGUI>() && Window<ArcadeEndGUI>().Bar3Title.text != "", 5f));
		ArcadeEndGUI end = Window<ArcadeEndGUI>();
		ArcadeGrader.MagicBonuses first, second, third;
		grader.GetBonus(out first, out second, out third);
		Assert.Equal(ArcadeGrader.GetDescription(first), end.Bar3Title.text);
		Assert.Equal(ArcadeGrader.GetPoints(third).ToString(), end.Bar1Score.text);
		Assert.True(grader.Gems() > 0);
		Assert.Equal(gems + grader.Gems(), User.Current.Gems);
		Assert.Equal(grader.FinalScore(), User.Current.ArcadeScore);
		Assert.True(Until(() => Window<GemGUI>(), 20f));
		Window<GemGUI>().Collect();
		Assert.True(Until(() => end.NewRankLock.activeSelf, 5f));
		Assert.Equal("Novice", end.CurrentRank.spriteName);

		end.Back();
		Assert.True(Until(() => Window<ArcadeMenuGUI>(), 5f));
		menu = Window<ArcadeMenuGUI>();
		Assert.Equal(grader.FinalScore().ToString(), menu.Score.text);
		Assert.Equal("Novice", menu.Rank.spriteName);
	}

	// On the game's board the arcade needs the full game: a demo user gets the code window, a bought game plays.
	[Theory]
	[InlineData(false, false)]
	[InlineData(true, true)]
	public void OnTheGamesBoardTheArcadeNeedsTheFullGame(bool bought, bool plays)
	{
		Menu(bought).StartArcade();
		Assert.True(Until(() => GUIManager.Instance.GetWindow(GUIManager.Instance.ScannerGUI), 20f));
		Stages.See(true);
		Assert.Equal(plays, Until(() => GameManager.State == GameState.Battle, 20f));
		Assert.Equal(!plays, Window<UnlockGUI>() != null);
	}

	// A running arcade of a user past the rookie rank (no machine hints).
	static ArcadeSurvival Arcade()
	{
		ArcadeMenuGUI menu = Menu();
		User.Current.GetArcadeChapter().SetScoreRaw(200);
		return Battle(menu);
	}

	// The arcade's magling carrying that power-up, spawned as the magling spreader spawns one, and awake.
	static Enemy Magling<T>(Arcade arcade) where T : GameEffect
	{
		MaglingsSpreader spreader = arcade.GetComponent<MaglingsSpreader>();
		Enemy magling = spreader.Spawn(spreader.Maglings.First(m => m.Effect is T), arcade.TotalSpawns);
		Assert.True(Until(() => magling.creature.WokeUp, 5f));
		return magling;
	}

	[Fact]
	public void J32_MonstersTakeTheirRatesAndClassesMaglingsLaughUntilTheWaveIsGoneAndTheBadOneLeavesInRed()
	{
		ArcadeSurvival arcade = Arcade();
		Assert.True(Until(() => Monsters(arcade).Length > 0, 10f));
		Enemy monster = Monsters(arcade)[0];
		CreatureRate rate = monster.GetComponent<CreatureRate>();
		Assert.Equal(rate.HP, monster.FullHP);
		Assert.Equal(rate.SpeedLevels[rate.SpeedRate - 1], monster.creature.move.speed);
		Assert.Equal(monster.GetComponent<CreatureClassifier>().type, ArcadeGrader.GetCreatureType(monster));
		Assert.Contains(arcade.GetComponentsInChildren<UILabel>(), l => l.name == "Rate" && l.text == rate.Rate.ToString());

		Enemy good = Magling<TimeFreeze>(arcade), bad = Magling<TeleportEffect>(arcade);
		Assert.True(Until(() =>
		{
			Monsters(arcade).ToList().ForEach(e => Shoot(e));
			return good.dead && bad.dead;
		}, 40f));
		Assert.Equal(0, ArcadeGrader.GetCurrent().MagicCount.Values.Sum());
		Assert.True(Until(() => !good && !bad, 5f));
	}

	// A kind's killer bonus weighs its kills against its spawns: one kill of a kind that spawned twice earns none.
	[Fact]
	public void OneKillOfAKindThatSpawnedSeveralTimesEarnsNoKillerBonus()
	{
		ArcadeSurvival arcade = Arcade();
		Enemy[] wave = Wave(arcade);
		Enemy prey = wave.First(e => wave.Count(o => ArcadeGrader.GetCreatureType(o) == ArcadeGrader.GetCreatureType(e)) >= 2);
		Shoot(prey);
		ArcadeGrader.MagicBonuses first, second, third;
		ArcadeGrader.GetCurrent().GetBonus(out first, out second, out third);
		Assert.DoesNotContain(ArcadeGrader.GetCreatureType(prey) + "Killer", new[] { first, second, third }.Select(b => b.ToString()));
	}

	[Fact]
	public void PartyTimeKillsEveryMonsterForAComboThenTheNextRowDancesUntilShot()
	{
		ArcadeSurvival arcade = Arcade();
		Assert.True(Until(() => Monsters(arcade).Length >= 3, 20f));
		ArcadeGrader grader = ArcadeGrader.GetCurrent();
		int score = grader.Score();
		Shoot(Magling<PartyTime>(arcade));
		Assert.True(GameEffect.Exists<PartyTime>());
		Assert.True(Until(() => grader.ComboCount.Any(c => c.Key != ArcadeGrader.Combo.None && c.Value > 0), 5f));
		Assert.True(Until(() => grader.Score() > score, 2f));
		Assert.Equal(1, grader.MagicCount[ArcadeGrader.Magic.Party]);

		Assert.True(Until(() => Monsters(arcade).Length > 0 && Monsters(arcade).Length == arcade.Monsters(), 5f));
		Vector3[] row = Monsters(arcade).Select(e => e.transform.position).ToArray();
		EngineHost.RunSeconds(3f);
		Assert.Equal(row, Monsters(arcade).Select(e => e.transform.position).ToArray());
		Assert.True(Until(() =>
		{
			Monsters(arcade).ToList().ForEach(e => Shoot(e));
			return !GameEffect.Exists<PartyTime>();
		}, 10f));
	}

	[Fact]
	public void TimeFreezeSlowsTheMonstersForItsDurationAndAnotherAddsItsTime()
	{
		ArcadeSurvival arcade = Arcade();
		Assert.True(Until(() => Monsters(arcade).Length > 0, 20f));
		Enemy monster = Monsters(arcade)[0];
		float speed = monster.creature.move.speed;
		Shoot(Magling<TimeFreeze>(arcade));
		Assert.True(Until(() => monster.GetComponent<Freazer>(), 2f));
		EngineHost.RunFrames(2);
		Assert.Equal(speed * 0.1f, monster.creature.move.speed, 3);
		TimeFreeze freeze = (TimeFreeze)GameEffect.GameEffects.Single();
		float duration = freeze.Duration;
		Shoot(Magling<TimeFreeze>(arcade));
		Assert.Equal(2 * duration, freeze.Duration);
		Assert.True(Until(() => !GameEffect.Exists<TimeFreeze>(), 2 * duration + 1f));
		Assert.Equal(speed, monster.creature.move.speed);
	}

	[Fact]
	public void ShootingTheBadMaglingTeleportsTheMonstersAwayAndCostsAMiss()
	{
		ArcadeSurvival arcade = Arcade();
		Assert.True(Until(() => Monsters(arcade).Length > 0, 20f));
		Enemy[] monsters = Monsters(arcade);
		Shoot(Magling<TeleportEffect>(arcade));
		Assert.Equal(1, ArcadeGrader.GetCurrent().MissedCount);
		Assert.True(Until(() => monsters.All(m => !m), 5f));
		Assert.Equal(0, arcade.LimitTotal);
	}

	[Fact]
	public void TheTreasureDropsAGemWhenHitAndRunsOffAfterItsHits()
	{
		ArcadeSurvival arcade = Arcade();
		Treasure treasure = Object.Instantiate(ArcadeMode.Treasure(), arcade.transform);
		treasure.transform.localPosition = new Vector3(0.8f, 0f, 0f);
		Assert.True(Until(() => treasure.WokeUp, 5f));
		Shoot(treasure.dest as Enemy, 1f);
		Assert.Single(Stage.Current.GetComponentsInChildren<Coin>());
		for (int hit = 2; hit <= 3; hit++)
		{
			EngineHost.RunSeconds(0.6f);
			Shoot(treasure.dest as Enemy, 1f);
		}
		Assert.True(Until(() => !treasure, 1f));
		Assert.False(treasure.dest.dead);
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Puff(Clone)");
	}

	[Fact]
	public void KillsWithinAnInstantAreAComboAndCombosWithinTheBlitzTimeAreABlitz()
	{
		ArcadeSurvival arcade = Arcade();
		ArcadeGrader grader = ArcadeGrader.GetCurrent();
		int score = grader.Score();
		var combos = new ArcadeGrader.Combo[2];
		for (int wave = 0; wave < 2; wave++)
		{
			Enemy[] monsters = Wave(arcade);
			score += monsters.Sum(m => m.GetComponent<CreatureRate>().Rate);
			combos[wave] = (ArcadeGrader.Combo)System.Enum.Parse(typeof(ArcadeGrader.Combo), "Combo" + monsters.Length);
			monsters.ToList().ForEach(m => Shoot(m));
			Assert.True(Until(() => grader.ComboCount.Values.Sum() == wave + 2, 0.5f));
			int shown = (int)combos[wave] + wave * (int)ArcadeGrader.Blitz.Blitz2;
			Assert.True(Until(() => Object.FindObjectsOfType<ComboGUI>().Any(c => c.ScoreLabel.text == shown.ToString()), 0.5f));
			Assert.Equal(wave, grader.BlitzCount[ArcadeGrader.Blitz.Blitz2]);
		}
		Assert.Equal(score + (int)combos[0], grader.Score());
		EngineHost.RunSeconds(1.6f);
		Assert.Equal(score + (int)combos[0] + (int)combos[1] + (int)ArcadeGrader.Blitz.Blitz2, grader.Score());

		foreach (Enemy monster in Wave(arcade))
		{
			Shoot(monster);
			EngineHost.RunSeconds(0.1f);
		}
		Assert.Equal(3, grader.ComboCount.Values.Sum());
	}

	[Fact]
	public void TheSecondMissOffersOneRevivalBackToOneMissThenTheSecondMissEndsTheArcade()
	{
		ArcadeSurvival arcade = Arcade();
		ArcadeGrader grader = ArcadeGrader.GetCurrent();
		Assert.True(Until(() => grader.MissedCount == 2, 60f));
		Assert.True(Until(() =>
		{
			Monsters(arcade).ToList().ForEach(e => Shoot(e));
			return Window<RevivalGUI>();
		}, 5f));
		Window<RevivalGUI>().Revive();
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(1, grader.MissedCount);
		Assert.True(Until(() => ArcadeGrader.GetLast() == grader, 60f));
		Assert.InRange(grader.MissedCount, 2, 3);
		Assert.Null(Window<RevivalGUI>());
	}

	[Fact]
	public void WithEverySliceTakenTheSlicesForMaglingsAreStillFound()
	{
		ArcadeSurvival arcade = Arcade();
		for (int i = 0; i < arcade.Slices * 2; i++)
		{
			arcade.FindEmptySliceRand(Object.Instantiate(arcade.EnemiesPrefab[0]));
		}
		Assert.False(arcade.EmptySliceExists());
		var search = new System.Threading.Thread(() => arcade.FindEmptySliceParallel(null, 3)) { IsBackground = true };
		search.Start();
		Assert.True(search.Join(1000));
		Assert.Equal(1f, arcade.GetLastSlice(null).magnitude, 3);
	}

	[Theory]
	[InlineData(120f, 0, 1, 2)]
	[InlineData(100f, 1, 2, 2)]
	[InlineData(60f, 0, 2, 2)]
	[InlineData(60f, 1, 2, 1)]
	public void TheArcadeTakesTheUsersDifficultyHarderAfterALongRunEasierAfterTwoShortOnes(float seconds, int loses, int difficulty, int next)
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		User.Current.GetArcadeChapter().difficulty = difficulty;
		ArcadeStage.ArcadeLoses = loses;
		ArcadeStage stage = (ArcadeStage)Object.Instantiate(StagesData.Prefab(ArcadeMode.StageNumber, 1));
		Assert.Equal("Arcade" + (difficulty + 1), stage.Levels.Single().name);
		ArcadeGrader.ArcadeStart(stage);
		GameTime.TimePassed = seconds;
		stage.OnStageEnd(Stage.EndState.Lose);
		Assert.Equal(next, User.Current.GetArcadeChapter().difficulty);
	}

	[Theory]
	[InlineData(0, "Rookie", 150)]
	[InlineData(149, "Rookie", 150)]
	[InlineData(150, "Novice", 300)]
	[InlineData(799, "Expert", 800)]
	[InlineData(5000, "God", -1)]
	public void RanksFollowTheScoreThresholds(int score, string rank, int next)
	{
		int nextScore;
		Assert.Equal(rank, ArcadeRanks.GetRankSprite(score, out nextScore));
		Assert.Equal(next, nextScore);
		Assert.Equal(rank, ArcadeRanks.GetRank(score).ToString());
	}

	[Theory]
	[InlineData(100, 0, 0)]
	[InlineData(0, 120, 200)]
	[InlineData(300, 200, 0)]
	[InlineData(300, 300, 400)]
	public void GemsArePaidOnlyWhenTheBestScoreIsBeatenRoundedUpToAHundred(int best, int basic, int gems)
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		User.Current.GetArcadeChapter().SetScoreRaw(best);
		ArcadeGrader.ArcadeStart(null);
		ArcadeGrader grader = ArcadeGrader.GetCurrent();
		grader.BasicScore = basic;
		grader.MissedCount = 5;
		Assert.Equal(gems, grader.Gems());
	}
}
