/*
 * Registers a singleton in Awake and, from Start, loads asset bundles level1 to level10 from the
 * streaming assets folder one after another, but only in demo mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BundleLoader : MonoBehaviour
{
    public static BundleLoader Instance;

    void Awake()
    {
        Instance = this; 
    }

    void Start()
    {
        TryLoad();
    }

    /// <summary>
    /// Returns true only when an instance exists and demo mode started the load. Otherwise it
    /// starts nothing.
    /// </summary>
    public static bool TryLoad()
    {
        if (Instance == null) return false;
        if (GameManager.Instance.Demo)
        { 
            Instance.StartCoroutine(Instance.Load());
            return true;
        }
        return false;
    }

    IEnumerator Load()
    {
        yield return 0;

        for (int i = 0; i < 10; i++)
        {
            WWW www = new WWW("file://" + Application.streamingAssetsPath + "/level" + (i + 1).ToString() + ".unity3d");
            // Each request finishes before the next begins.
            yield return www;
            if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
            {
            }
        }
    }
}
