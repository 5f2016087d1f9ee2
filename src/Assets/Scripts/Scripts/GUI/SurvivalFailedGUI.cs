/*
 * Failure window for survival: shows the wave reached. PlayAgain restarts behind a shatter effect.
 * Next closes after the background appears and starts survival, showing the code screen first in
 * demo mode.
 */
using UnityEngine;

public class SurvivalFailedGUI : InOutWindowGUI {
	public UILabel waveLabel;


	public void SetWaveEnd(int wave) {
		waveLabel.text = Localization.Get("Survival_Wave", new string[]{wave.ToString()});
	}

	public void PlayAgain() {
		GUIManager.Instance.ShowShatter(() => {
			Close();
			GameManager.Instance.RestartGame();
			GameManager.Instance.ReadyToStart();
		});
	}

	public override void Close ()
	{
		GUIManager.Instance.HideBlur(0f, 0f);
		ImmidiateCloseDestroy();
	}

	public void Next() {
		GUIManager.Instance.ShowBackgorund(true, true, () => {
			Close();
			if(GameManager.Instance.Demo)
				GUIManager.Instance.ShowCodeScreen(this, false, (w) => {
					GameManager.Instance.StartSurvival();
				});
			else
				GameManager.Instance.StartSurvival();
		});
	}
}
