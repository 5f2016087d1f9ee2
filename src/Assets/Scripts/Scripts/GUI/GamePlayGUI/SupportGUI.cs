/*
 * Calls UpdateButtons once on Start and again on every stage start.
 */
using UnityEngine;

public class SupportGUI : MonoBehaviour {

	public UISprite Button, Filler, Ready;

	public void Start () {
		GameManager.OnStageStart += () => {
			UpdateButtons();
		};
		UpdateButtons();
	}

	public void UpdateButtons() {
	}
}
