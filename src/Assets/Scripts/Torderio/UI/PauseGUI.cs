/*
 * Pause window that stops the game while it is open and resumes it on close. It mirrors the
 * settings in its toggles and handles the quit, restart and store buttons. Refresh copies the
 * settings into the toggles, and each guarded handler writes back only when toggle and setting
 * disagree.
 */
using UnityEngine;

public class PauseGUI : InOutWindowGUI
{
	public UIToggle SoundOnV;
	public UIToggle FlashOnV;
	public UIToggle ExtendedOnV;
	public UIToggle MusicToggle;

	public void Awake()
	{
		GAW.NewEventArea ("Event:Pause");

		base.Awake ();

		Refresh();
	}

	public override void Show() {
		base.Show();
	}

	/// <summary>
	/// Pauses before the base open runs, then hides the crosshair; Close reverses both.
	/// </summary>
	public override void Open(WindowGUI origin, bool returnToOrigin = true)
	{
		GameManager.Instance.Pause(true);
		base.Open(origin, returnToOrigin);
		GUIManager.Instance.HideCrosshair(false);
	}

	public override void Close() {
		GameManager.Instance.Unpause();
		GUIManager.Instance.ShowCrosshair(false);
		base.Close();
	}

	public void Refresh()
	{
		SoundOnV.value = Torderio.Settings.Sound;
		ExtendedOnV.value = Torderio.Settings.ExtendedTracking;
		FlashOnV.value = Torderio.Settings.Flash;
		MusicToggle.value = Torderio.Settings.Music;
	}

	public void ToggleAudio()
	{
		// Returns when the setting already matches, so change events raised when Refresh writes
		// the toggles don't flip the settings.
		if (Torderio.Settings.Sound == SoundOnV.value)
			return;

		Torderio.Settings.Sound = !Torderio.Settings.Sound;
	}

	public void ToggleMusic()
	{
		if (Torderio.Settings.Music == MusicToggle.value)
			return;
		Torderio.Settings.SetMusic (MusicToggle.value);
	}

	public void ToggleBleeding()
	{
		// Unlike the other handlers, this one flips the setting on every call without comparing it
		// to a toggle.
		Torderio.Settings.Bleeding = !Torderio.Settings.Bleeding;
	}

	public void ToggleExtended()
	{
		if (Torderio.Settings.ExtendedTracking == ExtendedOnV.value)
			return;
		
		Torderio.Settings.SetExtendedTracking(!Torderio.Settings.ExtendedTracking);
	}

	public void ToggleFlash()
	{
		if (Torderio.Settings.Flash == FlashOnV.value)
			return;
		
		Torderio.Settings.SetFlash(!Torderio.Settings.Flash);
	}

	public void MenuClick()
	{
		// Only a Yes press in the confirmation continues; all open windows are closed first.
		MessageBox.OpenYesNo(Localization.Get("ExitGame_Title"), Localization.Get("ExitGame_Message"), delegate(MessageBox.Button btn) {
			if(btn == MessageBox.Button.Yes)
			{
				GAW.NewEventArea("Event:Quit Game");
				GUIManager.Instance.CloseAll ();
				// With no stage, or one not yet started, the game state is left directly.
				// Otherwise the match ends over the network in multiplayer, or the stage ends as a
				// quit in single player.
				if(Stage.Current == null || !Stage.Current.Started) {
					GameManager.Instance.QuitState();
				} else {
					if(GameManager.Instance.IsMultiplayer()) {
						NetworkPlayer.Instance.CallCmdMatchEnded(null);
					} else {
						Stage.Current.End(Stage.EndState.Quit);

					}
				}
			}
		});
	}

	public void RestartClick()
	{
		if (Stage.Current != null)
			Stage.Current.Restart ();
	}

	public void StoreClick()
	{
		GUIManager.Instance.OpenStore(null, null);
	}
}
