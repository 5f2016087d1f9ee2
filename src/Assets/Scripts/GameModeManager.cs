/*
 * Keeps the game mode in a static field, saves it as an int under the "GameMode" PlayerPrefs key,
 * and maps it onto GameManager's isVR and isGlasses flags. Init restores the saved mode. LoadState
 * applies a mode, saves it, and rebuilds the cameras when a GameManager instance exists.
 */
using UnityEngine;

public class GameModeManager
{
    public enum GameMode
    {
        AR,
        Basic,
        VR
    }

    public static GameMode Mode;

    public static void SaveState()
    {
        PlayerPrefs.SetInt("GameMode", (int)Mode);
    }

    public static void Init()
    {
        Mode = (GameMode)PlayerPrefs.GetInt("GameMode", 0);
        // With no current user, Mode becomes AR, so the final LoadState applies AR.
        if (User.Current == null)
        {
            LoadState(GameMode.AR);
        }

        // A saved VR mode is never restored at startup; Basic is used instead.
        if (Mode == GameMode.VR)
        {
            Mode = GameMode.Basic;
        }

        LoadState(Mode);
    }

    public static void LoadState(GameMode gameMode)
    {
        Mode = gameMode;

        switch (Mode)
        {
            case GameMode.Basic:
                GameManager.isVR = true;
                GameManager.isGlasses = false;
                break;
            case GameMode.AR:
                GameManager.isVR = false;
                GameManager.isGlasses = false;
                break;
            case GameMode.VR:
                GameManager.isVR = true;
                GameManager.isGlasses = true;
                break;
        }
        SaveState();
        if (GameManager.Instance)
        {
            GameManager.Instance.SetupCameras();
        }
    }
}
