/*
 * Keeps a fixed number of screenshot slots, each marked empty, user-taken or automatic, and writes
 * each capture to a PNG file named after its slot. Capture picks a slot through FindAvailable,
 * marks it, and starts a coroutine on the GameManager that brackets the capture with the
 * PreScreenShot and PostScreenShot hooks. CleanSS empties all slots at each stage start, and the
 * texture loaders read back the first SSCount files by slot index.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System;


public class ScreenShotManager : MonoBehaviour
{

    public static int maxCount = 3;
    /// <summary>
    /// One entry per slot, sized from maxCount in Start, so a changed maxCount takes effect only
    /// there.
    /// </summary>
    static SSType[] Photos;

    public enum SSType
    {
        None,
        User,
        Auto
    }

    RenderTexture screenRedner;
    public static Action PreScreenShot = delegate { };
    public static Action PostScreenShot = delegate { };

    public void Start()
    {
        float a = (1024.0f / (float)Screen.width);
        if (a>1)
        {
            a=1;
        }
        Photos = new SSType[maxCount];
        CleanSS();
        GameManager.OnStageStart += delegate
        {
            CleanSS();
        };
        GameManager.OnLevelStart += delegate
        {
            tookPicture = false;
        };
        StartCoroutine(AutoSS());
    }

    public void OnDestroy()
    {
        // The hooks are static and outlive this component, so they are reset to empty delegates.
        PostScreenShot = PreScreenShot = delegate { };
    }

    static bool tookPicture=false;

    /// <summary>
    /// Returns the first empty slot. Automatic captures get -1 when no slot is empty, while user
    /// captures first overwrite an automatic slot and then cycle through all slots with userIndex.
    /// Example with three user slots and userIndex 0: successive calls return 0, 1, 2, then 0
    /// again.
    /// </summary>
    public static int FindAvailable(bool byUser = true)
    {
        for (int i = 0; i < Photos.Length; i++)
        {
            if (Photos[i] == SSType.None)
                return i;
        }

        if (!byUser)
        {
            return -1;
        }

        for (int i = 0; i < Photos.Length; i++)
        {
            if (Photos[i] == SSType.Auto)
                return i;
        }

        var tmp = userIndex;

        userIndex++;

        userIndex = userIndex % Photos.Length;

        return tmp;
    }

    public static int SSCount()
    {
        int count = 0;

        for (int i = 0; i < Photos.Length; i++)
        {
            if (Photos[i] != SSType.None)
                ++count;
        }
        return count;
    }

    /// <summary>
    /// Empties every slot and restarts the round-robin index at 0.
    /// </summary>
    public static void CleanSS(bool byUser = true)
    {

        for (int i = 0; i < Photos.Length; i++)
        {
            Photos[i] = SSType.None;
        }

        userIndex = 0;
    }
    static List<string> Paths = new List<string>();
    static int userIndex = 0;
    public IEnumerator AutoSS()
    {
        yield break;
    }

    public static bool Capture(bool byUser = true)
    {
        int i = FindAvailable(byUser);
        if (i == -1)
            return false;

        if (byUser)
            Photos[i] = SSType.User;
        else
            Photos[i] = SSType.Auto;

        // The file name comes from the slot index, so reusing a slot overwrites its earlier
        // picture.
        CaptureScreenshot("./" + GetName(i));
        return true;
    }

    public void ThumbnailReady(string filePath)
    {
        Paths.Add(filePath);
    }

    public static void CaptureScreenshot(string filename)
    {
        GameManager.Instance.StartCoroutine(captureScreenShot(filename));
    }

    static IEnumerator captureScreenShot(string filename)
    {
        PreScreenShot();
        // Waits one frame so that changes made by PreScreenShot can be drawn before the capture is
        // requested.
        yield return 0;
        ScreenCapture.CaptureScreenshot(filename);
        PostScreenShot();

    }

    public static void CaptureScreenshot2(string filename)
    {
        GameManager.Instance.StartCoroutine(captureScreenShot2(filename));
    }

    static IEnumerator captureScreenShot2(string filename)
    {
        // ReadPixels reads the frame buffer, so it has to run after rendering for the frame has
        // finished.
        yield return new WaitForEndOfFrame();

        Texture2D screenshot = new Texture2D(Screen.width,
                                             Screen.height,
                                             TextureFormat.RGB24,
                                             false);
        screenshot.filterMode = FilterMode.Bilinear;
        screenshot.ReadPixels(new Rect(0,
                                       0,
                                       Screen.width,
                                       Screen.height),
                              0,
                              0);
        screenshot.Apply(false, false);

        byte[] bytes = screenshot.EncodeToPNG();
        // The PNG bytes are already encoded, so the texture can be destroyed before the file is
        // written.
        Destroy(screenshot);
        File.WriteAllBytes(filename, bytes);
        bytes = null;

    }

    public static Texture2D[] GetTextures()
    {
        // Reads indices 0 to count-1, which holds because slots fill from the first empty one and
        // are only ever emptied all at once.
        int count = SSCount();

        Texture2D[] ret = new Texture2D[count];

        for (int i = 0; i < count; i++)
        {
            Texture2D texture = new Texture2D(0, 0);
            texture.LoadImage(File.ReadAllBytes(GetPath(i)));
            // Uploads the pixels to the GPU and drops the texture's CPU copy.
            texture.Apply(false, true);
            ret[i] = texture;
        }

        return ret;
    }

    public static void GetTexturesAsync(System.Action<Texture2D> onTextureLoad, bool wait, out int count)
    {
        // count is set before any load starts so the caller knows how many callbacks to expect,
        // though a failed load invokes none.
        count = SSCount();

        GameManager.Instance.StartCoroutine(getTexturesAsync(onTextureLoad, wait, count));
    }

    static IEnumerator getTexturesAsync(System.Action<Texture2D> onTextureLoad, bool wait, int count)
    {
        for (int i = 0; i < count; i++)
        {
            // With wait, files load one after another in slot order; without it, all loads start
            // at once and may finish in any order.
            if (wait)
            {
                yield return GameManager.Instance.StartCoroutine(LoadTexture(onTextureLoad, new WWW("file://" + GetPath(i))));
            }
            else
            {
                GameManager.Instance.StartCoroutine(LoadTexture(onTextureLoad, new WWW("file://" + GetPath(i))));
            }
        }
    }

    static IEnumerator LoadTexture(System.Action<Texture2D> onTextureLoad, WWW www)
    {
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogError("Couldn't load ScreenShot " + www.error);
            yield break;
        }

        var texture = www.texture;
        onTextureLoad.Invoke(texture);
        www.Dispose();
    }


    public static string GetPath(int index)
    {
        return Application.persistentDataPath + "/" + GetName(index);
    }


    public static string GetName(int index)
    {
        return "ScreenShot-" + index + ".png";
    }
}
