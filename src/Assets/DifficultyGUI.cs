/*
 * Difficulty-selection window that, on activation, fills one entry per difficulty with the
 * chapter's stars or, in survival mode, the best wave reached and a crown. Selecting a difficulty
 * writes it to the GameManager and then invokes OnSelect, so OnSelect must be assigned before any
 * button is pressed. Back goes to the main menu in survival mode and to the stage list otherwise.
 */
using UnityEngine;

public partial class DifficultyGUI: InOutWindowGUI
{
	[System.Serializable]
	public partial class Difficulty
	{
		public UILabel label;
		public GameManager.Difficulty difficulty;
	}

	public System.Action OnSelect;
	public bool isSurvival = false;
	public UILabel title;
	public Difficulty[] difficulties;
	
	public void Back()
	{
		if (isSurvival)
		{
			GUIManager.Instance.ShowMainMenu(this);
		}
		else
		{
			GUIManager.Instance.ShowStages();
		}
	}

	/// <summary>
	/// A crown needs 36 waves normally and 8 in demo mode; for example, a score of 36 earns a crown
	/// outside demo mode and 35 does not.
	/// </summary>
	public bool HaveCrown(int score)
	{
		if (!GameManager.Instance.Demo)
			return score >= 36; //12 * 3
		
		return score >= 8;
	}
	
	public override void OnActive ()
	{
		base.OnActive ();
		
		ChapterData data = isSurvival ? User.Current.GetSurvivalChapter() : User.Current.GetChapterData(GameManager.Instance.selectedGame, GameManager.Instance.StageNumber, GameManager.Instance.ChapterNumber);

		foreach (var d in difficulties)
		{
			d.starsParent.SetActive(!isSurvival);
			d.survivalIcon.SetActive(isSurvival);
			d.label.gameObject.SetActive(isSurvival);
			d.survivalParticle.SetActive(false);
			if (isSurvival)
			{
				int score = (int)data.GetScore(d.difficulty);
				
				// The displayed wave is clamped to 0..35, so a higher score still shows as 35,
				// while the crown check uses the unclamped score.
				d.label.text = Localization.Get("Survival_Wave", new string[]{Mathf.Clamp(score, 0, 35).ToString()}).ToUpper();
				
				bool hasCrown = HaveCrown(score);
				
				d.survivalCrown.gameObject.SetActive(hasCrown);
				d.survivalIcon.SetActive(!hasCrown);
				
				// lastStage -2 together with this entry's difficulty identifies the survival run
				// just played; if it beat the previous score and earned a crown, the crown is
				// swapped for a particle and lastChapterScore is raised so the effect plays only
				// once.
				if (GameManager.Instance.lastStage == -2 && d.difficulty == GameManager.Instance.difficulty)
				{
					int oldScore = (int)GameManager.Instance.lastChapterScore;
					if (score > oldScore && hasCrown)
					{
						d.survivalCrown.gameObject.SetActive(false);
						d.survivalParticle.gameObject.SetActive(true);
						GameManager.Instance.lastChapterScore = score;
					}
				}
			}
			else
			{
				d.survivalCrown.gameObject.SetActive(false);
				
				int score = (int)data.GetScore(d.difficulty);
				// Star i lights when the score exceeds i; for example, a score of 2 lights stars 0
				// and 1.
				for (int i = 0; i < d.stars.Length; i++)
					d.stars[i].SetActive(score > i);
			}
		}
		
		// The coop title takes precedence over the survival title.
		if (GameManager.Instance.IsCoop())
		{
			title.text = Localization.Get("DifficultyGUI_Title").ToUpper();
		}
		else if (isSurvival)
		{
			title.text = Localization.Get("Menu_SurvivalBtn").ToUpper();
		}
		else
		{
			title.text = Localization.Get("DifficultyGUI_Level", new string[]{StagesData.StageChapterNumber(GameManager.Instance.StageNumber, GameManager.Instance.ChapterNumber).ToString()}).ToUpper();
		}
	}

	public void Easy()
	{
		GameManager.Instance.difficulty = GameManager.Difficulty.Easy;
		OnSelect();
	}
	
	public void Medium()
	{
		GameManager.Instance.difficulty = GameManager.Difficulty.Medium;
		OnSelect();
	}

	public void Hard()
	{
		GameManager.Instance.difficulty = GameManager.Difficulty.Hard;
		OnSelect();
	}

}
