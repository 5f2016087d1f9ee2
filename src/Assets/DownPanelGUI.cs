/*
 * Bottom panel whose pause button toggles the game's pause, ignoring clicks while a main window is
 * open and for half a second after each click.
 */
using UnityEngine;

public class DownPanelGUI : InOutWindowGUI 
{
	bool pauseLock = false;

	public override void  Show ()
	{
		pauseLock = false;
		base.Show ();
	}

	public void PauseClick()
	{
		if (pauseLock || GUIManager.Instance.MainWindow != null)
			return;
		
		// Both branches release the lock after an unscaled 0.5 s, so the delay does not depend on
		// the game's time scale.
		pauseLock = true;
		if (GameManager.Instance.IsPaused())
		{
			this.GlobalDelayActionUnscaled(0.5f, () =>
				{
					pauseLock = false;
				});
		}
		else
		{
			this.GlobalDelayActionUnscaled(0.5f, () =>
				{
					pauseLock = false;
				});
		}
		GameManager.Instance.PauseClick();
	}
}
