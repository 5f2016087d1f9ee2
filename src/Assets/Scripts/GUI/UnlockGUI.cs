/*
 * Activation window. When opened outside the menu, it blocks the game start and hides the scanner,
 * and Close lifts the block. Submit checks the entered code with TorderioLocal.LocalTest and
 * passes the result string to CodeCallback, which activates the user on "ok" or shows a message.
 * Back chooses between a supplied nextWindow callback, the back window and a fallback menu.
 */
using System;
using UnityEngine;

public class UnlockGUI : InOutWindowGUI
{
    public UIInput input;
    /// <summary>
    /// Captured in Open so Close knows whether it must set readyToStart back to true.
    /// </summary>
    private bool inmenu;
    public System.Action<WindowGUI> nextWindow{get;set;}
    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        base.Open(origin, returnToOrigin);
        this.inmenu = GameManager.IsInMenu();
        if (!this.inmenu)
        {
            GameManager.Instance.readyToStart = false;
            GameManager.Instance.HideScanner();
        }
    }
			
    public void Back()
    {
        // A supplied nextWindow callback takes priority over all other back navigation.
        if(this.nextWindow != null)
        {
            nextWindow(this);
        }
        else
        {
            // With no window to return to, multiplayer goes to the menu and single player to the
            // stages screen.
            if(backWindow == null)
            {
                if(GameManager.Instance.IsMultiplayer())
                {
                    GUIManager.Instance.ShowMenu(this);
                }
                else
                {
                    GUIManager.Instance.ShowStages();
                }
            }
            else
            {
                Close();
            }
        }
    }
			
    public override void Close()
    {
        base.Close();
				
        if(!this.inmenu)
        {
            GameManager.Instance.readyToStart = true;
        }
    }
			
    public void Demo()
    {
        Close();
        User.DemoUser();

        // If the current stage is not in the demo, every window is closed and the game state is
        // quit before the scanner is shown and the game restarted.
        if(!StagesData.Stage(Stage.Current.StageNumber).AvailableInDemo)
        {
            GUIManager.Instance.CloseAll();
            GameManager.Instance.QuitState();
        }
			
        GameManager.Instance.ShowScanner();
        GameManager.Instance.started = false;
        GameManager.Instance.StartGame();
    }
			
    public void Buy()
    {
        Close();
        Demo();
    }
			
    public void Submit()
    {
        if(string.IsNullOrEmpty(input.value))
        {
            InfoBox.Show(Localization.Get("ActivationAlert_Empty"), 2f, 0.5f);
            return;
        }

        bool suc;
        // Outcome mapping: suc true gives the reinstall error text, otherwise ll true gives "ok",
        // and anything else stays "unrecognized"; the result goes to CodeCallback with
        // RequestError.None.
        bool ll = TorderioLocal.LocalTest(input.value, out suc);
        string str = "unrecognized";
        if(suc)
        {
            str = "Error, please reinstall or update the game";
        }
        else
        {
            if(ll)
            {
                str = "ok";
            }
        }
        CodeCallback(RequestError.None, str);
    }

    public void GetNow()
    {
        User.GetNow();
    }

    public void CodeCallback(RequestError error, string str)
    {
        if(str == "ok")
        {
            User.ActiveUser();
			Back();
            Extender.GlobalDelayAction(this, 1f, ()=>
            {
                MessageBox.Open(Localization.Get("ActivationComplete_Title"), Localization.Get("ActivationComplete_Message"));
                MessageBox.ShowParticle();
            });
        }
        else
        {
            // An "Unauthorized" result shows no message.
            if(str == "Unauthorized")
            {
            }
            else if(str.Contains("unrecognized"))
            {
                InfoBox.Show(Localization.Get("Message_BadBoardID"), 2f, 0.5f);
            }
            else
            {
                InfoBox.Show(str, 2f, 0.5f);
            }
        }
    }
}
