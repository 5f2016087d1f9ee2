// Plain stand-in for the game's Facebook sign-in wrapper: no Facebook SDK exists here, so no one is ever signed in.
// Init reports ready at once, the profile stays empty, WaitForData ends at once and Logout clears the profile.
using System;
using System.Collections;
using UnityEngine;

public static class FBManager
{
    public static bool IsLoggedIn;
    public static string ID = "", Token = "", Email = "", FirstName = "", LastName = "", BDay = "", County = "";
    public static char Gender;
    public static Texture2D Picture;

    public static void Init(Action onReady)
    {
        if (onReady != null)
        {
            onReady();
        }
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        ID = Token = Email = FirstName = LastName = BDay = County = "";
        Gender = '\0';
        Picture = null;
    }

    public static IEnumerator WaitForData()
    {
        yield break;
    }
}
