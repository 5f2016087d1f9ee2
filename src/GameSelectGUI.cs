/*
 * Lets the player pick a game. The two game buttons set GameManager's selected game and open the
 * menu, while SwitchUser starts a logout chain. startLogout blocks the UI with a message and
 * ignores repeat calls. Logout saves the user and asks the server to log out. waitForFBlogout
 * waits until FBManager reports logged out, then returns to the welcome screen.
 */
using System.Collections;
using UnityEngine;

public class GameSelectGUI : InOutWindowGUI
{
	public void FantasyPress()
	{
		GameManager.Instance.selectedGame = GameID.Fantasy;
		GUIManager.Instance.ShowMenu(this, false);
	}

	public void RobotsPress()
	{
		GameManager.Instance.selectedGame = GameID.Robots;
		GUIManager.Instance.ShowMenu(this, false);
	}

	public void Back()
	{
		GUIManager.Instance.ShowMainMenu(this);
	}

	public void SwitchUser()
	{
		// Being offline is checked before the coroutine starts, so no blocking message appears.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f, null, false);
			return;
		}
		base.StartCoroutine(this.startLogout());
	}

	public IEnumerator startLogout()
	{
		if (this.logginingOut)
		{
			yield break;
		}
		this.logginingOut = true;
		try
		{
			InfoBox.ShowBlock(Localization.Get("Menu_LogoutMessage"), null, 30f, true);
			yield return new WaitForSeconds(0.5f);
			yield return base.StartCoroutine(this.Logout());
		}
		finally
		{
			this.logginingOut = false;
			InfoBox.Unblock();
		}
		yield break;
	}

	public IEnumerator Logout()
	{
		// A UserID of "-1" skips the server call and goes straight to the local logout below.
		if (User.Current.UserID != "-1")
		{
			User.Save(true);
			Request req = new Request();
			yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.Logout(req));
			if (req.error == RequestError.None)
			{
				if (req.json.ContainsKey("response_code") && req.json["response_code"].ToString() == "200")
				{
					User.Logout();
					base.StartCoroutine(this.waitForFBlogout());
					yield break;
				}
				InfoBox.Show(Localization.Get("Menu_LogoutError"), 2f, 0.5f, null, false);
				yield break;
			}
			else if (req.error != RequestError.Unauthorized)
			{
				InfoBox.Show(req.output, 2f, 0.5f, null, false);
				yield break;
			}
		}
		User.Logout();
		base.CloseAll(null);
		GUIManager.Instance.ShowWelcome(null, true);
		yield break;
	}

	private IEnumerator waitForFBlogout()
	{
		if (FBManager.IsLoggedIn)
		{
			FBManager.Logout();
		}
		while (FBManager.IsLoggedIn)
		{
			yield return 0;
		}
		// One more frame passes after the session ends, before all windows are closed.
		yield return 0;
		base.CloseAll(null);
		GUIManager.Instance.ShowWelcome(this, false);
		yield break;
	}

	private bool logginingOut;
}
