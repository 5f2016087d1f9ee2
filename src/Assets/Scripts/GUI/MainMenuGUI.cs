/*
 * Runs the main menu: the single player button opens game select, and SwitchUser logs the user
 * out. SwitchUser checks reachability, then startLogout shows a blocking message, waits half a
 * second and runs Logout, with logginingOut stopping overlapping runs. For an account user, Logout
 * saves locally, calls the server logout, and on code "200" logs out locally, then waits for
 * Facebook logout before closing every window and showing the welcome screen. A user with UserID
 * "-1" skips the server and goes straight to the welcome screen.
 */
using UnityEngine;
using System.Collections;

public class MainMenuGUI : InOutWindowGUI
{
    bool logginingOut;
    public void SinglePlayerPress()
    {
        GUIManager.Instance.ShowGameSelect(this);
    }

    public void MultiplayerPress()
    {
    }

    public void SwitchUser()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }
        StartCoroutine(startLogout());
    }

    public IEnumerator startLogout()
    {
        if (logginingOut)
            yield break;

        logginingOut = true;
        try
        {
            InfoBox.ShowBlock(Localization.Get("Menu_LogoutMessage"), null, 30f);

            yield return new WaitForSeconds(0.5f);

            yield return StartCoroutine(Logout());
        }
        finally
        {
            logginingOut = false;
            InfoBox.Unblock();
        }
    }

    public IEnumerator Logout()
    {
        if (User.Current.UserID != "-1")
        {
            User.Save(true); // save this on local risk

            Request req = new Request();
            yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.Logout(req));
            // Unauthorized errors show no message, and in that case the user stays logged in here.
            if (req.error == RequestError.Success)
            {
                if (req.json.ContainsKey("response_code") && req.json["response_code"].ToString() == "200")
                {
                    User.Logout();
                    StartCoroutine(waitForFBlogout());
                }
                else
                {
                    InfoBox.Show(Localization.Get("Menu_LogoutError"), 2f, 0.5f);
                }
            }
            else if (req.error != RequestError.Unauthorized)
            {
                InfoBox.Show(req.output, 2f, 0.5f);
            }
        }
        else
        {
            User.Logout();
            CloseAll();
            GUIManager.Instance.ShowWelcome();
            yield break;
        }
    }

    IEnumerator waitForFBlogout()
    {
        if (FBManager.IsLoggedIn)
            FBManager.Logout();

        // Polls each frame until Facebook reports logged out, then waits one more frame before
        // closing the windows.
        while (FBManager.IsLoggedIn)
            yield return 0;

        yield return 0;
        CloseAll();
        GUIManager.Instance.ShowWelcome(this, false);
    }
}
