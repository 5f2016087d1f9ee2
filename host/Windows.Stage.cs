// The stage windows' own lines: what their code needs beyond the references Windows fills (the stage carousel and its
// chapter buttons, the difficulty rows, the pause toggles, the results window, the scanner and get-ready labels).
using System.Linq;
using UnityEngine;

public static class StageWindows
{
	public static void Register()
	{
		Carousel(Windows.Get<StagesGUI>("StagesGUI"));
		Difficulties(Windows.Get<DifficultyGUI>("DifficultyWindow"));
		Pause(Windows.Get<PauseGUI>("PauseWindow"));
		Results(Windows.Get<EndLevelGUI>("EndStageWindow"));
		Label(Windows.Get<InOutWindowGUI>("ScannerGUI"), "Scan the board");
		Label(Windows.Get<InOutWindowGUI>("ScannerVRGUI"), "Scan the board");
		Label(Windows.Get<InOutWindowGUI>("GetReadyGUI"), "Get ready");
		Windows.Get<InOutWindowGUI>("GetReadyGUI").gameObject.AddComponent<DestroyOnAction>().Delay = 2.5f;
		Label(Windows.Get<InOutWindowGUI>("GetBackGUI"), "Step back");
		Label(Windows.Get<InOutWindowGUI>("StageFailedGUI"), "Stage failed");
		Label(Windows.Get<InOutWindowGUI>("RevivalGUI"), "Revive");
		Chapters.EndWindows();
	}

	// StagesGUI: the scroll view (a clipped panel) holding the grid of stage cards that it centres, the arrows, and
	// the stage card prefab with its chapter buttons.
	static void Carousel(StagesGUI stages)
	{
		stages.gameObject.AddComponent<UIKeyNavigation>();
		stages.stagesScroll.gameObject.AddComponent<UIPanel>();
		stages.GridParent.SetParent(stages.stagesScroll.transform, false);
		stages.GridParent.gameObject.AddComponent<UIGrid>();
		stages.GridParent.gameObject.AddComponent<UICenterOnChild>();
		stages.leftArrow.gameObject.AddComponent<UIButton>();
		stages.rightArrow.gameObject.AddComponent<UIButton>();

		// The stage card and its chapter button are prefabs of their own.
		StageButtonGUI card = stages.stageButtonPrefab;
		EngineHost.MakePrefab(card.gameObject).AddComponent<UIWidget>();
		card.chaptersGrid.transform.SetParent(card.container, false);
		ChapterButtonGUI chapter = card.chapterPrefab;
		EngineHost.MakePrefab(chapter.gameObject).AddComponent<UIButton>().onClick.Add(new EventDelegate(chapter, "EnterPress"));
		Prefabs.Fill(chapter, 0);
	}

	// DifficultyGUI: one row per difficulty with its three stars and the survival marks.
	static void Difficulties(DifficultyGUI window)
	{
		window.difficulties = new[] { GameManager.Difficulty.Easy, GameManager.Difficulty.Medium, GameManager.Difficulty.Hard }.Select(d =>
		{
			GameObject row = Prefabs.Child(d.ToString(), window.gameObject);
			var difficulty = new DifficultyGUI.Difficulty
			{
				difficulty = d,
				label = Prefabs.Add<UILabel>("Label", row),
				starsParent = Prefabs.Child("Stars", row),
				survivalIcon = Prefabs.Child("SurvivalIcon", row),
				survivalCrown = Prefabs.Child("SurvivalCrown", row),
				survivalParticle = Prefabs.Child("SurvivalParticle", row)
			};
			difficulty.stars = Enumerable.Range(1, 3).Select(i => Prefabs.Add<UISprite>("Star" + i, difficulty.starsParent).gameObject).ToArray();
			return difficulty;
		}).ToArray();
	}

	// PauseGUI: its settings toggles call back into it.
	static void Pause(PauseGUI pause)
	{
		foreach (var toggle in new[] { (pause.SoundOnV, "ToggleAudio"), (pause.FlashOnV, "ToggleFlash"), (pause.ExtendedOnV, "ToggleExtended"), (pause.MusicToggle, "ToggleMusic") })
		{
			toggle.Item1.onChange.Add(new EventDelegate(pause, toggle.Item2));
		}
	}

	// EndLevelGUI: its sounds play on its own audio source; the buttons are enabled once the score is counted.
	static void Results(EndLevelGUI results)
	{
		results.gameObject.AddComponent<AudioSource>();
		results.BackButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(results, "Menu"));
		results.AgainButton.AddComponent<UIButton>().onClick.Add(new EventDelegate(results, "PlayAgain"));
		results.ParticleDooDoo.AddComponent<AudioSource>();
	}

	static void Label(InOutWindowGUI window, string text)
	{
		Prefabs.Add<UILabel>("Label", window.gameObject).text = text;
	}
}
