/*
 * Shows a message label for a limited time, with an optional button callback. Show sets the text
 * and countdown and plays the tween forward; Update counts ShowTime down each frame and calls Hide
 * at zero, which plays the tween back.
 */
using System;
using UnityEngine;

public class GameMessageGUI : MonoBehaviour
{
	public void Show(string msg, Action btnCallback, float showTime = 2f)
	{
		this.Message.text = msg;
		this.ButtonCallback = btnCallback;
		// A ShowTime above zero means another message is still counting down, so replacing it does
		// not replay the error clip.
		if (this.error && this.ShowTime == 0f)
		{
			this.error.Play(1f, 0f, 1f);
		}
		this.ShowTime = showTime;
		this.showen = true;
		this.Tweener.ResetAndPlay(true, false, false);
	}

	public void Callback()
	{
		if (this.ButtonCallback != null)
		{
			this.ButtonCallback();
		}
	}

	public void Hide()
	{
		this.showen = false;
		this.Tweener.ResetAndPlay(false, false, false);
	}

	public void Update()
	{
		if (this.ShowTime > 0f)
		{
			this.ShowTime -= Time.deltaTime;
		}
		// The showen flag makes Hide run once per message. Resetting ShowTime to 0 lets the next
		// Show play the error clip.
		if (this.ShowTime <= 0f && this.showen)
		{
			this.ShowTime = 0f;
			this.Hide();
		}
	}

	public UILabel Message;

	public Action ButtonCallback;

	public UITweener Tweener;

	public AudioClip error;

	private bool showen;

	private float ShowTime;
}
