/*
 * Opens the app's store page for updating: a market link on Android and a web store link on every
 * other platform.
 */
using UnityEngine;

public class NewVersionGUI : InOutWindowGUI
{
	public void UpdatePress()
	{
		if(Application.platform == RuntimePlatform.Android)
			Application.OpenURL("market://details?id=YOUR_PACKAGE_ID");
		else
			Application.OpenURL("https://itunes.apple.com/us/app/apple-store/idYOUR_APP_ID?mt=8");
	}
}
