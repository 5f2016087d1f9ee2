/*
 * When activated, waits exitDelay seconds unaffected by time scale, then shows the background,
 * closes and destroys the window, and after half a second starts survival, going through the code
 * screen first in demo mode.
 */
using UnityEngine;

public class SurvivalClearedGUI : InOutWindowGUI {

	public float exitDelay = 3f;

	public override void OnActive ()
	{
		base.OnActive ();
		Extender.DelayActionUnscaled(this, exitDelay, Next);
	}

	public override void Close ()
	{
		GUIManager.Instance.HideBlur(0f, 0f);
		ImmidiateCloseDestroy();
	}

	public void Next() {
		GUIManager.Instance.ShowBackgorund(true, true, () => {
			Close();
			this.GlobalDelayAction(0.5f, () => {
				if(GameManager.Instance.Demo)
					GUIManager.Instance.ShowCodeScreen(this, false, (w) => {
						GameManager.Instance.StartSurvival();
					});
				else
					GameManager.Instance.StartSurvival();
			});
		});
	}
}
