/*
 * Welcome window offering login, registration and a Facebook connect entry. Each of these actions
 * first checks Application.internetReachability and shows ServerAPI.NoInternetMessage instead when
 * there is no connection. Open skips the window when a user is already logged in and it was opened
 * without an origin.
 */
using UnityEngine;

public class WelcomeGUI : InOutWindowGUI
{
    /// <summary>
    /// Set by FBConnect; once true, later FBConnect calls return early, and it is not reset in this
    /// class.
    /// </summary>
    private bool logining;
			
    public void Back()
    {
        Close();
    }
			
    public void ShowLogin()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }

        GUIManager.Instance.ShowLogin(this, false);
    }
			
    public void ShowRegister()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }

        GUIManager.Instance.ShowRegister(this, false);
    }
			
    public void FBConnectPress()
    {
        this.FBConnect();
    }
			
    public void FBConnect()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }

        if(logining)
        {
            return;
        }

        logining = true;
        // Only the blocking login message is shown here; nothing else in this class acts on the
        // connect request.
        InfoBox.ShowBlock(Localization.Get("Login_Message"), null, 30);
    }
			
    public void OpenLogin()
    {
        this.Close();
        GUIManager.Instance.ShowLogin(null, true);
    }
			
    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);
        // With a current user and an origin, the window stays open; without an origin, it closes
        // and the main menu opens after SwitchTime.
        if(User.Current != null)
        {
            if(origin != null)
            {
            }
            else
            {
                Close();
                Extender.GlobalDelayAction(this, this.SwitchTime, () => 
                {
                    GUIManager.Instance.ShowMenu(null);
                });
            }
        }
    }
}
