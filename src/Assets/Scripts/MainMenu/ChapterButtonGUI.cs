/*
 * Stage-map chapter button. UpdateStatus uses the user's progress to show the chapter as closed,
 * locked or open, and open chapters get up to three stars and a crown from their summed
 * per-difficulty scores. For the chapter just played, it compares against the pre-run total, swaps
 * newly earned stars or the crown for particles and sends StagesGUI_WaitForPrize upwards.
 * EnterPress checks IsOpen and CanPlay, then starts the stage after 0.3 s.
 */
using UnityEngine;

public partial class ChapterButtonGUI : MonoBehaviour
{
	public UILabel starsLabel;
	public UILabel label;
	public UISprite star1;
	public UISprite star2;
	public UISprite star3;
	public UIWidget GlowUI;
	public UIWidget separator;
	public UIWidget crown;
	public int stage = 1;
	public int chapter = 1;
	/// <summary>
	/// The flag is static, so one press blocks every button until the next UpdateStatus clears it.
	/// </summary>
	public static bool entered = false;
	
	public void Load(int stage, int chapter)
	{
		this.stage = stage;
		this.chapter = chapter;
	}
	
	public void UpdateStatus()
	{
		entered = false;

		separator.gameObject.SetActive(chapter > 1);
		
		GetComponent<UIButton>().enabled = true;
		GlowUI.gameObject.SetActive(true);
		starsParent.SetActive(!IsTutorial());

		if (IsOpen())	//Open
		{

			StageData stageData = StagesData.Stage(stage);
			

			int maxChapters = stageData.ChaptersNames.Length;
			
			close.SetActive(false);

			int number = StagesData.StageChapterNumber(stage, chapter);

			// A non-positive display number keeps the chapter locked even though IsOpen passed.
			if (number > 0) //UNlocked levelss
			{
				open.SetActive(true);
				
				ChapterData chapterData = User.Current.GetChapterData(GameManager.Instance.selectedGame, stage, chapter);
				
				int easyS = (int)chapterData.GetScore(GameManager.Difficulty.Easy);
				int medS = (int)chapterData.GetScore(GameManager.Difficulty.Medium);
				int hardS = (int)chapterData.GetScore(GameManager.Difficulty.Hard);
				// The crown requires a total of 9.
				int totalScore = easyS + medS + hardS;
				
				// Outside VR, until the board or teaser has been seen, the total counts as 0 so no
				// stars show.
				if (!GameManager.isVR && !StagesGUI.SawBoardOrTeaser())
				{
					totalScore = 0;
				}
				
				int stars = Stars(totalScore);
				
				star1.gameObject.SetActive (stars > 0);
				star2.gameObject.SetActive(stars > 1);
				star3.gameObject.SetActive(stars > 2);
				crown.gameObject.SetActive(totalScore == 9);
				star1Particle.gameObject.SetActive(false);
				star2Particle.gameObject.SetActive(false);
				star3Particle.gameObject.SetActive(false);
				crownParticle.gameObject.SetActive(false);
				
				// Rebuilds the pre-run total using lastChapterScore in place of the played
				// difficulty's score. For example, with easy 2, medium 3 and hard 3 after playing
				// Hard with lastChapterScore 1, the old total is 6 (2 stars) and the new total is
				// 8 (3 stars), so star3 becomes a particle.
				int oldTotalScore = 0;
				
				switch (GameManager.Instance.difficulty)
				{
				case GameManager.Difficulty.Easy:
					oldTotalScore = medS + hardS + (int)GameManager.Instance.lastChapterScore;
					break;
				case GameManager.Difficulty.Medium:
					oldTotalScore = easyS + hardS + (int)GameManager.Instance.lastChapterScore;
					break;
				case GameManager.Difficulty.Hard:
					oldTotalScore = medS + easyS + (int)GameManager.Instance.lastChapterScore;
					break;
				}
				
				int oldStars = Stars(oldTotalScore);
				
				if (GameManager.Instance.lastStage == stage && GameManager.Instance.lastChapter == chapter)
				{
					if (oldTotalScore != totalScore)
					{
						
						if (totalScore == 9)
						{
							crown.gameObject.SetActive(false);
							crownParticle.gameObject.SetActive(true);
							gameObject.SendMessageUpwards("StagesGUI_WaitForPrize", SendMessageOptions.DontRequireReceiver);
						}
						
						// Only the highest newly reached star is animated.
						if (stars > oldStars)
						{
							if (stars == 1)
							{
								star1.gameObject.SetActive(false);
								star1Particle.gameObject.SetActive(true);
							}
							if (stars == 2)
							{
								star2.gameObject.SetActive(false);
								star2Particle.gameObject.SetActive(true);
							}
							if (stars == 3)
							{
								star3.gameObject.SetActive(false);
								star3Particle.gameObject.SetActive(true);
							}
							gameObject.SendMessageUpwards("StagesGUI_WaitForPrize", SendMessageOptions.DontRequireReceiver);
						}
					}
					// Storing the current score prevents the same gain from animating again on the
					// next refresh.
					GameManager.Instance.lastChapterScore = chapterData.GetScore(GameManager.Instance.difficulty);
				}
				
				label.text = number.ToString();
				
			}
			else //Lock levels
			{
				open.SetActive(false);
			}
		}
		else //Close
		{
			open.SetActive(false);
			close.SetActive(true);
		}
	}

	public static int TotalScore(int stageNumber, int chapterNumber)
	{
		ChapterData chapterData = User.Current.GetChapterData(GameManager.Instance.selectedGame, stageNumber, chapterNumber);
		
		int easyS = (int)chapterData.GetScore(GameManager.Difficulty.Easy);
		int medS = (int)chapterData.GetScore(GameManager.Difficulty.Medium);
		int hardS = (int)chapterData.GetScore(GameManager.Difficulty.Hard);

		return easyS + medS + hardS;
	}

	/// <summary>
	/// Totals 1-3 give 1 star, 4-7 give 2 and 8 or more give 3; for example, 4 gives 2.
	/// </summary>
	public static int Stars(int totalScore)
	{
		if (totalScore > 7)
			return 3;
		else if (totalScore > 3)
			return 2;
		else if (totalScore > 0)
			return 1;

		return 0;
	}

	public bool IsDemo()
	{
		return stage == -4;
	}

	/// <summary>
	/// When StagesGUI.ShowDemo is true, only demo-stage (-4) chapters open: the first always, and
	/// later ones once the previous chapter has a win and, outside VR, the board or teaser was
	/// seen. Otherwise chapters up to the user's current stage and chapter are open.
	/// </summary>
	public bool IsOpen()
	{
		if (StagesGUI.ShowDemo())
		{
			if (IsDemo())
			{
				if (chapter == 1)
					return true;
				else if (!GameManager.isVR && !StagesGUI.SawBoardOrTeaser())
					return false;
				
				return User.Current.GetChapterData(GameManager.Instance.selectedGame, stage, chapter - 1).Wins > 0;
			}
			
			return false;
		}
		else 
		{
			bool open = User.Current.Stage > stage || (User.Current.Stage == stage && User.Current.Chapter >= chapter);
			return open; 
		}
		
	}

	/// <summary>
	/// Demo-stage chapters after the first need a win on the previous chapter, tutorial chapters
	/// are always playable, and other chapters cannot be played in demo mode.
	/// </summary>
	public bool CanPlay()
	{
		if (IsDemo())
		{
			if (chapter == 1)
				return true;
			
			return User.Current.GetChapterData(GameManager.Instance.selectedGame, stage, chapter - 1).Wins > 0;
		}
		
		if (IsTutorial())
			return true;
		
		if (GameManager.Instance.Demo)
			return false;
		
		return true;
	}

	public void EnterPress()
	{
		if (entered)
			return ;
		
		if (IsOpen())
		{
			if (CanPlay())
			{
				entered = true;
				this.DelayAction(0.3f, StartStage);
			}
			else
				ShowCodeOrNotOpen();
		}
		else 
		{
			ShowCodeOrNotOpen();
		}
	}
	
	public void ShowCodeOrNotOpen()
	{
		
		// A non-demo chapter in demo mode opens the code screen over the main window when not in
		// VR and the board was shown; every other case shows the not-open message.
		bool showCode = GameManager.Instance.Demo && !IsDemo();
		if (showCode)
		{
			if (GameManager.isVR)
			{
				MessageBox.Open(Localization.Get("NotOpen_Title"), Localization.Get("NotOpen_Message"), null, true, false);
				return ;
			}
			else if (User.BoardShown)
			{
				GUIManager.Instance.ShowCodeScreen(GUIManager.Instance.MainWindow, true);
				return ;
			}
		}
		
		MessageBox.Open(Localization.Get("NotOpen_Title"), Localization.Get("NotOpen_Message"), null, true, false);
	}
	
	public void StartStage()
	{
		GameManager.Instance.StartStage(stage, chapter);
	}





	public bool IsTutorial()
	{
		// Tutorial chapters are the first chapter of stage 1 and of the demo stage -4.
		return (stage == 1 && chapter == 1) || (stage == -4 && chapter == 1);
	}
}
