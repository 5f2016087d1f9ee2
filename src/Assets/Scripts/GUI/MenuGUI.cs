/*
 * Runs the game mode menu for the selected game. Open shows the top bar when there is no origin or
 * no return to it. Show closes this menu and asks GUIManager for one again when the glasses mode
 * differs from isVR. OnActive shows the classic crown when the furthest chapter is stage 5,
 * chapter 5 with a win. It plays a stamp animation if ShowClassicWin or ShowSurvivalWin set a flag
 * beforehand. The buttons route to the lobby, stages, survival, guide, settings and game select,
 * and the logout flow matches MainMenuGUI's but also raises EventLogout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuGUI : InOutWindowGUI
{
    public GameObject classicCrown;
    public GameObject classicCrownStamp;
    public GameObject classicCrownParticle;
    public GameObject survivalCrown;
    public GameObject survivalCrownStamp;
    public GameObject survivalCrownParticle;
    public string GuideWindow;

    public UIButton ArcadeButton;
    /// <summary>
    /// Set by ShowClassicWin or ShowSurvivalWin and cleared by the next OnActive, so each animation
    /// plays once.
    /// </summary>
    bool classicCrownAnim;
    bool survivalCrownAnim;
    

    public bool isVR;



public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);
        if (origin == null || !returnToOrigin)
        {
            GUIManager.Instance.ShowTop();
        }
    }

    public override void Show()
    {
        // On a mismatch this instance is destroyed at once and GUIManager.ShowMenu is called, so
        // this Show goes no further.
        if (GameManager.isGlasses != isVR)
        {
            ImmidiateCloseDestroy();
            GUIManager.Instance.ShowMenu(null, false);
            return;
        }

        base.Show();
    }

    
    public override void OnActive()
    {
        base.OnActive();
        ChapterData lastChapter = User.Current.GetMaxChapter(GameManager.Instance.selectedGame);
        // The classic crown shows only if the furthest chapter in the selected game has StageId 5,
        // ChapterId 5 and at least one win.
        bool sWinShow = lastChapter.StageId == 5 && lastChapter.ChapterId == 5 && lastChapter.Wins > 0;
        bool survWinShow = false;


        classicCrown.SetActive(sWinShow);

        if (classicCrownAnim)
        {
            classicCrownAnim = false;

            // The static crown is hidden, the stamp appears after 1 second and its particle 0.3
            // seconds later, 1.3 seconds in all.
            classicCrown.SetActive(false);
            this.DelayAction(1f, () =>
                {
                    classicCrownStamp.SetActive(true);
                    this.DelayAction(0.3f, () =>
                        {
                            classicCrownParticle.SetActive(true);
                        });
                });
        }
        else
        {
            // Without a pending animation, the stamp from an earlier animation is hidden.
            classicCrownStamp.SetActive(false);
        }

        survivalCrown.SetActive(survWinShow);

        if (survivalCrownAnim)
        {
            survivalCrownAnim = false;


            survivalCrown.SetActive(false);
            this.DelayAction(1f, () =>
                {
                    survivalCrownStamp.SetActive(true);
                    this.DelayAction(0.3f, () =>
                    {
                        survivalCrownParticle.SetActive(true);
                    });
                });
        }
        else
        {
            survivalCrownStamp.SetActive(false);
        }
    }

    public void ShowClassicWin()
    {
        classicCrownAnim = true;
    }
    public void ShowSurvivalWin()
    {
        survivalCrownAnim = true;
    }

    public void PlayMultiplayer()
    {
        GUIManager.Instance.OpenLobby();
    }

    public void Back()
    {
        GUIManager.Instance.ShowGameSelect(this);
    }

    public void PlaySurvival()
    {
        GameManager.Instance.StartSurvival();
    }

    public void PlayClick()
    {
        GUIManager.Instance.ShowStages();
    }

    public void Guide()
    {
        GUIManager.Instance.OpenWindow(GuideWindow, this);
    }
    public void Settings()
    {
        GUIManager.Instance.ShowSettings();
    }

    bool logginingOut;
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
        // A UserID of "-1" skips the server call; otherwise local data is saved before the
        // request.
        if (User.Current.UserID != "-1")
        {
            User.Save(true); // save this on local risk

            Request req = new Request();
            yield return ServerAPI.Instance.StartCoroutine(TorderioServerAPI.Logout(req));
            if (req.error == RequestError.Success)
            {
                if (req.json.ContainsKey("response_code") && req.json["response_code"].ToString() == "200")
                {
                    // EventLogout is raised while User.Current is still set, before User.Logout
                    // clears the session.
                    User.Current.EventLogout();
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
        
        // Waits each frame until Facebook reports logged out, then one more frame before closing
        // all windows and showing the welcome screen.
        while (FBManager.IsLoggedIn)
            yield return 0;

        yield return 0;
        CloseAll();
        GUIManager.Instance.ShowWelcome(this, false);
    }
}
