using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;

// The stage flow (J11-J14) through the start's main scene and the host's stage content: a new user is a demo user,
// whose first demo chapter is the tutorial.
public class StageTests : EngineTest
{
	public StageTests()
	{
		SaveTests.ForgetUser();
		User.BoardShown = false;
	}

	// The menu after the first start's language choice, its welcome gift collected.
	static void Menu()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		Window<LanguageGUI>().LangChoose();
		Assert.True(EngineHost.RunUntil(() => Window<GemGUI>(), 5f));
		Window<GemGUI>().Collect();
		EngineHost.RunSeconds(1f);
	}

	static T Window<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault(w => w.gameObject.activeInHierarchy);
	}

	static bool Open(SmartResourceLink link)
	{
		WindowGUI window = GUIManager.Instance.GetWindow(link);
		return window && window.gameObject.activeInHierarchy;
	}

	// The chapter buttons of the stage carousel that the menu's Play opens (the demo stage's first).
	static ChapterButtonGUI[] Chapters()
	{
		Window<MenuGUI>().PlayClick();
		EngineHost.RunSeconds(2f);
		return Object.FindObjectsOfType<ChapterButtonGUI>();
	}

	// The board seen and the tutorial won: the demo's second chapter opens.
	static void TutorialWon()
	{
		User.MainBoardSeen();
		User.Current.UpdateEndLevel(GameID.Robots, -4, 1, true, 30, 3);
	}

	// From a chapter's button to the battle: the difficulty when asked, loading, the scanner, the board found.
	static void Battle(ChapterButtonGUI chapter)
	{
		chapter.EnterPress();
		EngineHost.RunSeconds(1f);
		Window<DifficultyGUI>()?.Medium();
		Assert.True(EngineHost.RunUntil(() => Open(GUIManager.Instance.ScannerGUI), 20f));
		Stages.See(true);
		Assert.True(EngineHost.RunUntil(() => GameManager.InBattle && Object.FindObjectsOfType<Enemy>().Length == 2, 10f));
	}

	// Fires at the board's centre, where the wave stands, until the chapter is won.
	static void Win()
	{
		GUIManager.Instance.GameGUI.FirePress();
		Assert.True(EngineHost.RunUntil(() => GameManager.State == GameState.Win, 20f));
		GUIManager.Instance.GameGUI.FireRelease();
	}

	[Fact]
	public void J11_AChapterButtonLeadsThroughTheDifficultyToLoadingItsStage()
	{
		Menu();
		TutorialWon();
		ChapterButtonGUI second = Chapters()[1];
		Assert.Equal(-4, second.stage);
		Assert.Equal("2", second.label.text);

		second.EnterPress();
		EngineHost.RunSeconds(1f);
		DifficultyGUI difficulty = Window<DifficultyGUI>();
		Assert.Equal("LEVEL 2", difficulty.title.text);
		difficulty.Hard();
		EngineHost.RunSeconds(1f);
		Assert.Equal(GameManager.Difficulty.Hard, GameManager.Instance.difficulty);
		Assert.Equal(2, GameManager.Instance.ChapterNumber);
		Assert.Contains(Window<LoadingGUI>().GetComponentInChildren<HintGUI>().hintMessage, new[] { "Hint", "RankHint" });
		Assert.True(EngineHost.RunUntil(() => Open(GUIManager.Instance.ScannerGUI), 20f));
		Assert.Equal("Demo-2(Clone)", Stage.Current.name);
		Assert.Null(Window<LoadingGUI>());
	}

	[Fact]
	public void J12_AWonChapterShowsItsResultsAndGemsThenLeadsBack()
	{
		Menu();
		TutorialWon();
		Battle(Chapters()[1]);
		int gems = User.Current.Gems;
		Win();

		Assert.True(EngineHost.RunUntil(() => Window<GemGUI>(), 20f));
		EndLevelGUI results = Window<EndLevelGUI>();
		Assert.Equal(Mathf.Max((int)Grader.Accuracy(), 60) + "%", results.AccuracyLabel.text);
		Assert.Equal(((int)Grader.TimePlayed()).ToString(), results.TimeLabel.text);
		int stars = Grader.Stars();
		Assert.InRange(stars, 1, 3);
		Assert.Equal(stars, new[] { results.Star1, results.Star2, results.Star3 }.Count(s => s.gameObject.activeSelf));
		Assert.Equal(stars, User.Current.GetChapterData(GameID.Robots, -4, 2).GetScore(GameManager.Difficulty.Medium));

		Window<GemGUI>().Collect();
		Assert.True(Grader.StageGems() > 0);
		Assert.Equal(gems + Grader.StageGems(), User.Current.Gems);
		EngineHost.RunSeconds(1f);
		results.Menu();
		Assert.True(EngineHost.RunUntil(() => Window<UnlockGUI>(), 5f));
		Window<UnlockGUI>().Back();
		Assert.True(EngineHost.RunUntil(() => Window<StagesGUI>(), 5f));
	}

	[Fact]
	public void TheFirstWinOfAStagesLastChapterHandsOutTheStageReward()
	{
		Menu();
		GameManager.Instance.StartStage(1, Stages.Chapters);
		EngineHost.RunSeconds(1f);
		Window<DifficultyGUI>().Easy();
		Assert.True(EngineHost.RunUntil(() => Open(GUIManager.Instance.ScannerGUI), 20f));
		Object.FindObjectsOfType<ImageTargetBehaviour>()[0].TrackableName = "teaser";
		Stages.See(true);
		Assert.True(EngineHost.RunUntil(() => GameManager.InBattle && Object.FindObjectsOfType<Enemy>().Length == 2, 10f));
		int gems = User.Current.Gems;
		Win();

		Assert.True(EngineHost.RunUntil(() => Window<RewardGUI>(), 20f));
		Assert.Null(Window<GemGUI>());
		Window<RewardGUI>().Collect();
		Assert.Equal(gems + Grader.StageGems() + StageRewards.GetReward(1, Stages.Chapters).GemsReward, User.Current.Gems);
	}

	[Fact]
	public void J13_TheBoardSeenWhileLoadingStartsTheBattleOnceScanningIsAllowedAndLosingItBringsBackTheScanner()
	{
		Menu();
		Chapters()[0].EnterPress();
		EngineHost.RunSeconds(1f);
		Stages.See(true);
		EngineHost.RunSeconds(2f);
		Assert.False(GameManager.Instance.started);

		Assert.True(EngineHost.RunUntil(() => GameManager.InBattle, 20f));
		Assert.False(Open(GUIManager.Instance.ScannerGUI));
		Stages.See(false);
		EngineHost.RunSeconds(1.5f);
		Assert.False(Open(GUIManager.Instance.ScannerGUI));
		EngineHost.RunSeconds(1f);
		Assert.True(Open(GUIManager.Instance.ScannerGUI));
		Stages.See(true);
		EngineHost.RunSeconds(1f);
		Assert.False(Open(GUIManager.Instance.ScannerGUI));
		Assert.True(GUIManager.Instance.GameGUI.CrosshairParent.gameObject.activeSelf);
	}

	[Fact]
	public void J14_PauseStopsTheBattleResumesAndQuitsFromItsMenu()
	{
		Menu();
		Battle(Chapters()[0]);
		DownPanelGUI panel = Window<DownPanelGUI>();
		panel.PauseClick();
		EngineHost.RunFrames(3);
		Assert.True(Window<PauseGUI>());
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(GameState.Pause, GameManager.State);

		EngineHost.RunSeconds(0.6f);
		panel.PauseClick();
		EngineHost.RunSeconds(1f);
		Assert.Null(Window<PauseGUI>());
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(GameState.Battle, GameManager.State);

		panel.PauseClick();
		EngineHost.RunFrames(3);
		Window<PauseGUI>().MenuClick();
		EngineHost.RunFrames(2);
		Window<MessageBox>().RightPress();
		Assert.True(EngineHost.RunUntil(() => Window<StagesGUI>(), 10f));
		Assert.Null(Stage.Current);
		Assert.Equal(1f, Time.timeScale);
	}

	// Demo availability and chapter locking: the demo's chapters open one after the other once the board is seen;
	// the campaign's stay closed to a demo user.
	[Theory]
	[InlineData(false, false, true, false)]
	[InlineData(true, false, true, false)]
	[InlineData(true, true, true, true)]
	public void DemoChaptersOpenInOrderOnceTheBoardIsSeen(bool boardSeen, bool tutorialWon, bool first, bool second)
	{
		Menu();
		if (boardSeen)
		{
			User.MainBoardSeen();
		}
		if (tutorialWon)
		{
			User.Current.UpdateEndLevel(GameID.Robots, -4, 1, true, 30, 3);
		}
		ChapterButtonGUI[] chapters = Chapters();
		Assert.True(StagesGUI.ShowDemo());
		Assert.Equal(new[] { first, second, false }, chapters.Take(3).Select(c => c.IsOpen()));
		Assert.DoesNotContain(chapters.Skip(3), c => c.IsOpen());
	}

	[Fact]
	public void TheTutorialSkipsTheDifficultyAndALockedChapterSaysSo()
	{
		Menu();
		ChapterButtonGUI[] chapters = Chapters();
		chapters[1].EnterPress();
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Localization.Get("NotOpen_Title"), Window<MessageBox>().Title.text);
		Window<MessageBox>().MiddlePress();
		EngineHost.RunSeconds(0.5f);

		chapters[0].EnterPress();
		EngineHost.RunSeconds(1f);
		Assert.Null(Window<DifficultyGUI>());
		Assert.True(Window<LoadingGUI>());
		Assert.Equal(GameManager.Difficulty.Easy, GameManager.Instance.difficulty);
		Assert.True(GameManager.Instance.IsTutorial());
	}

	// The board the camera finds: the game's board starts, another board is refused, a demo user's campaign chapter on
	// the game's board asks for the code, the teaser board lets it play.
	[Theory]
	[InlineData("dmx", 1, true, null)]
	[InlineData("vortex", 1, false, "WrongBoard_Title")]
	[InlineData("dmx", 2, false, "code")]
	[InlineData("teaser", 2, true, null)]
	public void TheBoardFoundDecidesWhetherTheStageStarts(string board, int chapter, bool started, string refusal)
	{
		Menu();
		GameManager.Instance.StartStage(1, chapter);
		EngineHost.RunSeconds(1f);
		Window<DifficultyGUI>()?.Easy();
		Assert.True(EngineHost.RunUntil(() => Open(GUIManager.Instance.ScannerGUI), 20f));
		Object.FindObjectsOfType<ImageTargetBehaviour>()[0].TrackableName = board;
		Stages.See(true);
		EngineHost.RunSeconds(2f);
		Assert.Equal(started, GameManager.Instance.started);
		if (refusal == "code")
		{
			Assert.True(EngineHost.RunUntil(() => Window<UnlockGUI>(), 5f));
		}
		else if (refusal != null)
		{
			Assert.Equal(Localization.Get(refusal), Window<MessageBox>().Title.text);
		}
	}

	[Fact]
	public void TooCloseToTheBoardThePlayerIsToldToStepBack()
	{
		Menu();
		Chapters()[0].EnterPress();
		Assert.True(EngineHost.RunUntil(() => Open(GUIManager.Instance.ScannerGUI), 20f));
		Stages.See(true, new Vector3(0f, 1f, -0.8f));
		EngineHost.RunSeconds(4f);
		Assert.False(GameManager.Instance.started);
		Assert.True(GameManager.Instance.GobackLine.gameObject.activeSelf);
		Assert.True(Open(GUIManager.Instance.GetBackGUI));

		Stages.See(true);
		EngineHost.RunSeconds(1f);
		Assert.True(GameManager.Instance.started);
		Assert.False(Open(GUIManager.Instance.GetBackGUI));
	}

	// The player killed: with the revival's cost in gems the revival window opens and the stage goes on; without, the
	// stage is lost (its progress a share, not a division by zero lives).
	[Theory]
	[InlineData(3500, true)]
	[InlineData(100, false)]
	public void APlayerKilledIsOfferedARevivalForGemsOrLoses(int gems, bool revival)
	{
		Menu();
		TutorialWon();
		Battle(Chapters()[1]);
		User.Current.Gems = gems;
		Player.Instance.TakeDamage(null, 1000f, null);
		EngineHost.RunSeconds(2f);
		Assert.Equal(revival, Open(GUIManager.Instance.RevivalGUI));
		Assert.Equal(!revival, Open(GUIManager.Instance.StageFailedGUI));
		Assert.Equal(revival, Stage.Current.State == Stage.EndState.Playing);
		if (!revival)
		{
			Assert.InRange(Grader.Progress(), 0f, 1f);
			Assert.Equal(1, User.Current.GetChapterData(GameID.Robots, -4, 2).Loses);
			return;
		}
		((RevivalGUI)GUIManager.Instance.GetWindow(GUIManager.Instance.RevivalGUI)).Revive();
		Assert.Equal(gems - PowerManager.GetReviveCost(GameID.Robots), User.Current.Gems);
		Assert.False(Player.Instance.dead);
		Assert.Equal(Player.Instance.FullHP, Player.Instance.HP);
		EngineHost.RunSeconds(1f);
		Assert.False(Open(GUIManager.Instance.RevivalGUI));
		Assert.Equal(Stage.EndState.Playing, Stage.Current.State);
	}

	// One revival in single player, two in co-op, none without the gems (in versus too).
	[Theory]
	[InlineData(-4, 3500, true, false)]
	[InlineData(-6, 3500, true, true)]
	[InlineData(-4, 100, false, false)]
	[InlineData(-5, 100, false, false)]
	public void RevivalsAreCountedAndCostGems(int stage, int gems, bool first, bool second)
	{
		Menu();
		Battle(Chapters()[0]);
		User.Current.Gems = gems;
		GameManager.Instance.StageNumber = stage;
		Assert.Equal(first, GameManager.Instance.ShowRevival());
		Assert.Equal(second, GameManager.Instance.ShowRevival());
		Assert.Equal(first, GameManager.Instance.DidRevive());
	}

	[Theory]
	[InlineData(GameManager.Difficulty.Easy, 45)]
	[InlineData(GameManager.Difficulty.Medium, 70)]
	[InlineData(GameManager.Difficulty.Hard, 105)]
	public void TheStagesGemPrizeFollowsTheDifficulty(GameManager.Difficulty difficulty, int prize)
	{
		Menu();
		GameManager game = GameManager.Instance;
		game.StageNumber = 1;
		game.ChapterNumber = 2;
		game.difficulty = difficulty;
		var loaded = new ValueHolder<float>();
		game.StartCoroutine(game.CreateStageAsync(1, 2, loaded));
		Assert.True(EngineHost.RunUntil(() => loaded.value >= 1f, 2f));
		Assert.Equal(prize, Stage.Current.GemsPrize);
	}

	[Theory]
	[InlineData(81f, 3)]
	[InlineData(80f, 2)]
	[InlineData(51f, 2)]
	[InlineData(50f, 1)]
	[InlineData(1f, 1)]
	[InlineData(0.5f, 0)]
	public void StarsFromTheScore(float score, int stars)
	{
		Assert.Equal(stars, Grader.CalcStars(score));
	}

	[Theory]
	[InlineData(9, 3)]
	[InlineData(7, 2)]
	[InlineData(3, 1)]
	[InlineData(0, 0)]
	public void AChaptersStarsFromItsDifficultiesScores(int total, int stars)
	{
		Assert.Equal(stars, ChapterButtonGUI.Stars(total));
	}
}
