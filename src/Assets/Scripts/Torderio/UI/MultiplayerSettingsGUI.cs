/*
 * Low, Medium and High pass 25, 50 and 100 kills to Choose, which stores the target and sends it
 * through the start-multiplayer RPC. Back stops multiplayer and returns to the main menu.
 */
using UnityEngine;

public class MultiplayerSettingsGUI : InOutWindowGUI {

	public void Choose(int kills) {
		NetworkGame.TargetKills = kills;
		NetworkPlayer.Instance.CallRpcStartMultiplayer(kills);
	}

	public void Back() {
		NetworkGame.instance.StopMultiplayer ();
		GUIManager.Instance.ShowMainMenu (this);
	}

	public void Low() {
		Choose (25);
	}

	public void Medium() {
		Choose (50);
	}

	public void High() {
		Choose (100);
	}
}
