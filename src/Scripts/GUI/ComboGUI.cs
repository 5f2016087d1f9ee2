/*
 * Shows Score in a label; call UpdateScore after changing Score.
 */
using UnityEngine;

public class ComboGUI : MonoBehaviour 
{
	public UILabel ScoreLabel;
	public int Score;

	public void Awake()
	{
		UpdateScore();
	}

	public void UpdateScore()
	{
		ScoreLabel.text = Score.ToString();
	}
}
