/*
 * Drives the login window for name and password sign-in and the Facebook sign-in. Login checks
 * reachability, then startLogin shows a blocking message, waits half a second and runs login.
 * login rejects empty fields and calls LoginNormal; a null output fires the login event and opens
 * the game mode menu. FacebooLogin waits for Facebook data, logs in on the server, then performs a
 * handshake with the returned id and token before storing the user. Every failure on that path
 * logs out of Facebook and shows a message. The logining flag stops overlapping attempts and
 * blocks register and password reset.
 */
using UnityEngine;
using System.Collections;

public class LoginGUI : InOutWindowGUI
{
    public GameObject BackButton;
    public UIInput UsernameInput;
    public UIInput PasswordInput;

    /// <summary>
    /// True while a login is in progress; startLogin, Register, ForgotPassword and FBConnect return
    /// early while it is set.
    /// </summary>
    bool logining;

    public void Back()
    {
        Close();
        GUIManager.Instance.ShowWelcome();
    }

    public void Login()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }
        StartCoroutine(startLogin());
    }

    IEnumerator startLogin()
    {
        if (logining)
            yield break;

        logining = true;

        // The finally block clears the flag and removes the blocking box after login() finishes,
        // on both the success and error paths.
        try
        {
            InfoBox.ShowBlock(Localization.Get("Login_Message"), null, 30f);

            yield return new WaitForSeconds(0.5f);

            yield return StartCoroutine(login());
        }
        finally
        {
            logining = false;
            InfoBox.Unblock();
        }
    }

    public void ShowLogin()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }
        GUIManager.Instance.ShowLogin(this);
    }

    public void ForgotPassword()
    {
        if (logining)
            return;

        GUIManager.Instance.OpenPasswordReset(this);
    }

    IEnumerator login()
    {
        // Empty fields end the attempt with a localized error before any request is sent.
        if (UsernameInput.value.Length == 0 || PasswordInput.value.Length == 0)
        {
            InfoBox.Show(Localization.Get("Login_Error"), 2f, 0.5f);
            yield break;
        }

        string pass = PasswordInput.value;

        Request req = new Request();
        yield return StartCoroutine(TorderioServerAPI.LoginNormal(UsernameInput.value, pass, req));

        // A null output means success; otherwise output holds the message shown to the user.
        if (req.output == null)
        {
            User.Current.EventLogin();
            GUIManager.Instance.ShowGameModeMenu(false, true);
        }
        else
        {
            InfoBox.Show(req.output, 2f, 0.5f);
        }
    }

    public void Regsiter()
    {
        if (logining)
            return;

        GUIManager.Instance.ShowRegister(this);
    }

    public void FBConnectPress()
    {
        FBConnect();
    }

    public void FBConnect()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(ServerAPI.NoInternetMessage, 2f, 0.5f);
            return;
        }

        if (logining)
            return;

        // Setting the flag here makes Register, ForgotPassword and further login presses return
        // early.
        logining = true;

        InfoBox.ShowBlock(Localization.Get("Login_Message"), null, 30f);
    }

    public IEnumerator FacebooLogin()
    {
        yield return StartCoroutine(FBManager.WaitForData());

        Request req = new Request();
        yield return StartCoroutine(TorderioServerAPI.LoginFacebook(FBManager.ID,
                                                                        FBManager.Token,
                                                                        FBManager.FirstName,
                                                                        FBManager.LastName,
                                                                        FBManager.Email,
                                                                        FBManager.BDay,
                                                                        FBManager.County,
                                                                        FBManager.Gender,
                                                                        ServerAPI.UDID,
                                                                        req));

        if (req.error == RequestError.Success)
        {
            // The response code is compared as text, so only the string "200" counts as success.
            if (req.json["response_code"].ToString() == "200")
            {
                var userInfo = req.json["user"] as System.Collections.Generic.Dictionary<string, object>;
                // The first response is kept because req is replaced for the handshake, and
                // User.Login is given this login response.
                var reqJson = req.json;

                // hanldshake
                req = new Request();
                yield return StartCoroutine(TorderioServerAPI.Handshake(userInfo["id"].ToString(), userInfo["token"].ToString(), req));
                if (req.error == RequestError.Success && req.json["response_code"].ToString() == "200")
                {

                    User.Login(reqJson, true);
                    User.FBData(FBManager.Picture as Texture2D);

                    // Waits SwitchTime plus 0.1 seconds before firing the login event and opening
                    // the game mode menu.
                    this.GlobalDelayAction(SwitchTime + 0.1f, () =>
                    {
                        User.Current.EventLogin();
                        GUIManager.Instance.ShowGameModeMenu(false, true);
                    });

                }
                else
                {
                    // When the handshake fails, the user is logged out of Facebook. If the request
                    // went through but the code was not "200", the server's response_text is
                    // shown; otherwise a localized error is shown.
                    FBManager.Logout();
                    
                    if (req.error == RequestError.Success)
                    {
                        InfoBox.Show(req.json["response_text"].ToString(), 2f, 0.5f);
                    }
                    else
                    {
                        InfoBox.Show(Localization.Get("Login_ResponseError"), 2f, 0.5f);
                    }
                }
            }
            else
            {
                // A login response whose code is not "200" shows the server's response_text.
                FBManager.Logout();

                InfoBox.Show(req.json["response_text"].ToString(), 2f, 0.5f);
            }

        }
        else
        {
            FBManager.Logout();

            InfoBox.Show(req.output, 2f, 0.5f);
        }
    }

    public void OpenLogin()
    {
        GUIManager.Instance.ShowLogin(this, false);
    }

    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);
        // The back button is hidden only if one is assigned.
        if (BackButton)
        {
            BackButton.SetActive(false);
        }

        // A user who is already logged in, when the window opens with no origin, goes straight to
        // the game mode menu.
        if (User.Current != null && origin == null)
        {
            GUIManager.Instance.ShowGameModeMenu(false, true);
        }
    }

    public override void Show()
    {
        base.Show();
    }

    public override void OnActive()
    {
        base.OnActive();
        if (UsernameInput)
        {
            // After 0.2 seconds the username field is filled with the last nickname used.
            this.DelayAction(0.2f, () => UsernameInput.value = User.LastNickname);
        }
    }
}
