/*
 * Arcade menu window that shows the user's best arcade score, its rank sprite and the score needed
 * for the next rank, with a button that starts an arcade game.
 */
using UnityEngine;

public class ArcadeMenuGUI : InOutWindowGUI {

	public UILabel Score;
	public UILabel ScoreTitle;
	public UISprite Rank;
	public UILabel NextRank;

	public override void Open (WindowGUI origin, bool returnToOrigin)
	{
		// When there is no origin to return to, the top bar is shown and the main menu, hidden and
		// deactivated, becomes the origin, so closing returns there.
		if (origin == null || !returnToOrigin)
		{
			GUIManager.Instance.ShowTop();
			
			WindowGUI menu = GUIManager.Instance.ShowMenu();
			menu.Hide();
			menu.gameObject.SetActive(false);
			origin = menu;
			returnToOrigin = true;
		}
		
		base.Open(origin, returnToOrigin);
		
		Show();
	}

	public void Back()
	{
		Close();
	}

	#region implemented abstract members of WindowGUI
	public override void Show ()
	{
		base.Show ();
		CalculateRank();
	}
	#endregion

	public void CalculateRank()
	{
		int score = User.Current.ArcadeScore;
		Score.text = score.ToString();
		int next;
		// A non-positive score is ranked as 0 and the rank sprite is hidden.
		if (score <= 0)
		{
			score = 0;
			Rank.alpha = 0f;
		}
		else
		{
			Rank.alpha = 1f;
		}
		Rank.spriteName = ArcadeRanks.GetRankSprite(score, out next);
		
		// At the last rank no next target is shown.
		if (Rank.spriteName == ArcadeRanks.LastRank)
		{
			NextRank.text = string.Empty;
		}
		else
		{
			NextRank.text = Localization.Get("Arcade_NextRank", new string[]{next.ToString()});
		}
		
		adjustScoreLabels();
	}

	public void adjustScoreLabels()
	{
		float wS = Score.printedSize.x * Score.transform.localScale.x;
		
		float wT = ScoreTitle.printedSize.x * ScoreTitle.transform.localScale.x;

		float w = wS + wT;
		float hw = 0.5f * w;

		Vector3 sp = Score.transform.localPosition;
		Vector3 tp = ScoreTitle.transform.localPosition;

		// Centres the title and score pair on x = 0, with the title left and the score right plus
		// a 10-unit gap. For example, wT 100 and wS 60 give hw 80, so the title is at x -30 and
		// the score at x 60.
		tp.x = -1 * (hw - wT * 0.5f);
		sp.x = hw - wS * 0.5f + 10f;

		Score.transform.localPosition = sp;
		ScoreTitle.transform.localPosition = tp;
	}

	public void SwitchRank()
	{
	}

	public void StartArcade()
	{
		GAW.NewEvent("Arcade:Started");
		GameManager.Instance.StartArcade();
	}
}
