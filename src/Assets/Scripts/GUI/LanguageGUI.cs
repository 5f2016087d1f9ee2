/*
 * A language picker. Opened with no origin, it is the first-run screen: the back button is hidden,
 * Close is ignored, and LangChoose records the first open and moves on to the game mode menu.
 * Otherwise toggles set Localization.language, and Close saves the user if the language changed.
 */
using System;
using UnityEngine;

public class LanguageGUI : InOutWindowGUI
{
    public GameObject BackButton;
    public UIToggle[] Languages;
    public string[] LanguagesStrings;

    private bool changed;
    private bool startOfGame;

    public override void Open(WindowGUI origin, bool returnToOrigin=true)
    {
        // A null origin marks the first-run case.
        this.startOfGame = (origin == null);
        this.BackButton.SetActive(!this.startOfGame);
        base.Open(origin, returnToOrigin);
    }

    public override void OnActive()
    {
        base.OnActive();
        // Languages and LanguagesStrings are parallel arrays, so index i pairs a toggle with its
        // language code. Only the first match is ticked.
        for (int i = 0; i < this.LanguagesStrings.Length; i++)
        {
            if (LanguagesStrings[i] == Localization.language)
            {
                Languages[i].value=true;
                break; 
            }
        }
    }

    public void Next()
    {
        this.Close();
    }

    public override void Close()
    {
        // At first run, Close does nothing, so the screen cannot be left until a language is
        // chosen through LangChoose.
        if (this.startOfGame)
        {
            return;
        }
        if (User.Current != null && this.changed)
        {
            User.Save(true);
        }
        base.Close();
    }

    public static Texture2D GetFlag(string iso)
    {
        return Resources.Load<Texture2D>("GUI/Flags/" + iso);
    }

    public void LangChoose()
    {
        if (startOfGame)
        {
            User.SetFirstOpen();
            // startOfGame is cleared before showing the game mode menu, so a later Close is no
            // longer blocked.
            startOfGame = false;
            GUIManager.Instance.ShowGameModeMenu(this,true);
        }
        else
        {
            this.Close();
        }
    }

    public void OnTogglePress()
    {
        for (int i = 0; i < this.Languages.Length; i++)
        {
            // The first toggle that is on sets the language. Changed is marked so Close saves, and
            // User.OnChange lets listeners react when there is a current user.
            if (this.Languages[i].value)
            {
                Localization.language = LanguagesStrings[i];
                this.changed = true;
                if (User.Current != null)
                {
                    User.OnChange.Invoke();
                }
                break;
            }
        }
    }
}
