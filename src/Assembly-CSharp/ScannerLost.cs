/*
 * Watches tracking during battle: once tracking has been lost for WaitTime seconds it shows the
 * scanner and hides the crosshair, and it reverses that when tracking returns, the game can start,
 * or play leaves battle outside pause.
 */
using UnityEngine;

public class ScannerLost : MonoBehaviour
{
	public float WaitTime;
	
	private bool timerStarted;
	private float lostTime;
	private bool scannerOn;

	public void Update()
	{
		// Pause is excluded, so pausing keeps the scanner visible.
		if (GameManager.State != GameState.Battle && scannerOn && GameManager.State != GameState.Pause)
		{
			GameGUI.Instance.CrosshairParent.gameObject.SetActive(true);
			GameManager.Instance.HideScanner();
			scannerOn = false;
			timerStarted = false;
		}
		
		// Records the moment tracking was first lost. The flag stops later frames from moving the
		// start time.
		if (!GameManager.Tracked() && GameManager.State == GameState.Battle && !timerStarted)
		{
			timerStarted = true;
			lostTime = Time.time;
		}
		
		if (timerStarted && !scannerOn && Time.time - lostTime >= WaitTime)
		{
			scannerOn = true;
			GameManager.Instance.ShowScanner();
			GUIManager.Instance.HideCrosshair(true);
			if (GameManager.Instance.IsSurvival())
			{
				// In survival the timer fades out while the scanner is shown, and fades back in
				// when it is hidden below.
				TweenAlpha.Begin(GameGUI.Instance.CrazyTimer.gameObject, 0.5f, 0f);
			}
		}

		if (GameManager.Tracked())
		{
			timerStarted = false;
		}

		if (GameManager.Instance.CanStart() || (Stage.Current != null && GameManager.Tracked()))
		{
			if (scannerOn)
			{
				scannerOn = false;
				GameManager.Instance.HideScanner();
				if(GameGUI.ShowCrosshair) GUIManager.Instance.ShowCrosshair(true);
				if (GameManager.Instance.IsSurvival())
				{
					TweenAlpha.Begin(GameGUI.Instance.CrazyTimer.gameObject, 0.5f, 1f);
				}
			}
		}
	}
}
