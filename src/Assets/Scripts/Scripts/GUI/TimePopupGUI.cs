/*
 * Every frame, shows the popup while under ten seconds of game time remain and hides it otherwise.
 */
using UnityEngine;

public class TimePopupGUI : PopupGUI {

	public void Update() {
		if(Check())
			Show();
		else
			Hide();
	}

	public override bool Check() {
		return GameTime.TimeLeft < 10f;
	}

	public override void Click ()
	{
	}
}
