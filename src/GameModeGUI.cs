/*
 * Lets the player pick a game mode. The mode buttons first check hardware: gyro support for Basic
 * and a found controller for VR. Select then stores the mode through GameModeManager and runs the
 * one-shot OnSelect callback. When gameModeShowed is set, OnActive moves UI focus to the button
 * that matches the current device, and it swaps the Basic button between its active and disabled
 * versions by gyro support. Close changes where the window returns to when it was opened from the
 * unlock or store windows, or when VR is the mode.
 */
using System;
using UnityEngine;

public partial class GameModeGUI : InOutWindowGUI
{
	public override void OnActive()
	{
		base.OnActive();
		if (GUIManager.Instance.gameModeShowed)
		{
			// While the hand object is visible, focus goes to AR whatever the device is.
			if (this.hand.activeSelf)
			{
				UICamera.hoveredObject = this.AR.gameObject;
				UICamera.selectedObject = UICamera.hoveredObject;
			}
			else
			{
				if (GameManager.isGlasses)
				{
					UICamera.hoveredObject = this.Glasses.gameObject;
				}
				else if (GameManager.isVR)
				{
					UICamera.hoveredObject = this.VR.gameObject;
				}
				else
				{
					UICamera.hoveredObject = this.AR.gameObject;
				}
				UICamera.selectedObject = UICamera.hoveredObject;
			}
		}
		this.ActiveBasic.SetActive(GameManager.IsGyroSupported());
		this.DisabledBasic.SetActive(!GameManager.IsGyroSupported());
	}

	public void Select(GameModeManager.GameMode mode)
	{
		GameModeManager.LoadState(mode);
		// OnSelect is cleared before it is invoked, so each callback fires at most once, even if
		// it selects a mode again.
		Action onSelect = this.OnSelect;
		this.OnSelect = null;
		if (!GUIManager.Instance.gameModeShowed)
		{
			GUIManager.Instance.BackgroundWindow.ShowGameModeSelect();
			if (onSelect != null)
			{
				// When the mode screen has not been shown yet, the background switches to it
				// first, and the callback runs 0.7 s later.
				this.DelayAction(0.7f, onSelect);
			}
		}
		else if (onSelect != null)
		{
			onSelect();
		}
	}

	public void ControllerNeeded()
	{
		MessageBox.Open(Localization.Get("ActivationAlert_Title"), Localization.Get("GameMode_Controller"), null, true, false);
	}

	public void GyroMode()
	{
		if (!GameManager.IsGyroSupported())
		{
			MessageBox.Open(Localization.Get("GameMode_NotSupported_Title"), Localization.Get("GameMode_NotSupported"), null, true, false);
			return;
		}
		GUIManager.Instance.BackgroundWindow.ShowTop();
		this.Select(GameModeManager.GameMode.Basic);
	}

	public void VRMode()
	{
		if (!ControllerListener.FoundController)
		{
			this.ControllerNeeded();
			return;
		}
		GUIManager.Instance.BackgroundWindow.ShowTop();
		this.Select(GameModeManager.GameMode.VR);
	}

	public void InfoButton()
	{
		MessageBox.OpenYesNo(Localization.Get("GameMode_Info"), Localization.Get("GameMode_Message"), delegate(MessageBox.Button btn)
		{
			if (btn == MessageBox.Button.Yes)
			{
				Application.OpenURL("https://www.gamestudio.example");
			}
		});
	}

	public void ARMode()
	{
		GUIManager.Instance.BackgroundWindow.ShowTop();
		this.Select(GameModeManager.GameMode.AR);
	}

	public override void Open(WindowGUI origin, bool returnToOrigin = true)
	{
		this.backButton.SetActive(origin != null && returnToOrigin);
		base.Open(origin, returnToOrigin);
	}

	public void Update()
	{
		// ActiveGlasses is forced on every frame, so DisabledGlasses always ends up hidden.
		this.ActiveGlasses.SetActive(true);
		this.DisabledGlasses.SetActive(!this.ActiveGlasses.activeSelf);
	}

	public override void Close()
	{
		if (this.backWindow is UnlockGUI || this.backWindow is IAPStoreGUI)
		{
			this.backWindow = null;
			GUIManager.Instance.ShowStages();
		}
		// Both branches can run: in VR the menu is shown after any ShowStages call, and backWindow
		// is null before base.Close.
		if (GameModeManager.Mode == GameModeManager.GameMode.VR)
		{
			this.backWindow = null;
			GUIManager.Instance.ShowMenu(null, false);
		}
		base.Close();
	}

	public void Back()
	{
		this.Close();
	}

	public Action OnSelect;

	public bool fromBackground;

	public UIButton Glasses;

	public UIButton VR;

	public UIButton AR;

	private int oldMode;
}
