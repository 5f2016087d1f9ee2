/*
 * Opens a hint window on Start and picks hintBasic or hintVR when one is set for the current game
 * mode, or hint otherwise. If DestroyOnHintClose is set, this object is destroyed when the window
 * closes. Otherwise it destroys itself at once. If DestroyHintOnDistroy is set, destroying this
 * object closes the window after DestroyDelay.
 */
using System;
using UnityEngine;

public class HintShower : MonoBehaviour
{
	public void Start()
	{
		if (GameModeManager.Mode == GameModeManager.GameMode.Basic && this.hintBasic)
		{
			this.window = GUIManager.Instance.OpenWindow(this.hintBasic, null, true, null);
		}
		else if (GameModeManager.Mode == GameModeManager.GameMode.VR && this.hintVR)
		{
			this.window = GUIManager.Instance.OpenWindow(this.hintVR, null, true, null);
		}
		else
		{
			this.window = GUIManager.Instance.OpenWindow(this.hint, null, true, null);
		}
		if (this.DestroyOnHintClose)
		{
			this.window.onWindowClose = (System.Action<WindowGUI>)Delegate.Combine(this.window.onWindowClose, new System.Action<WindowGUI>(this.OnWindowClose));
		}
		else
		{
			// When DestroyHintOnDistroy is also set, this immediate destroy means the hint stays
			// open for only DestroyDelay seconds.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void OnWindowClose(WindowGUI w)
	{
		// Unity's overloaded null checks catch this handler running after the component or its
		// object has already been destroyed.
		if (this != null && base.gameObject)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void OnDestroy()
	{
		if (this.DestroyHintOnDistroy)
		{
			Extender.GlobalDelayAction(this, this.DestroyDelay, delegate()
			{
				if (this.window)
				{
					// The handler is unhooked before closing, so the close event no longer reaches
					// this destroyed component.
					this.window.onWindowClose = (System.Action<WindowGUI>)Delegate.Remove(this.window.onWindowClose, new System.Action<WindowGUI>(this.OnWindowClose));
					this.window.Close();
				}
			});
		}
	}

	public WindowGUI hint;

	public WindowGUI hintBasic;

	public WindowGUI hintVR;

	private WindowGUI window;

	public float DestroyDelay;

	public bool DestroyOnHintClose = true;

	public bool DestroyHintOnDistroy = true;
}
