/*
 * Subscribes to login and connectivity events on Awake and unsubscribes in OnDestroy. Each time it
 * is enabled, a coroutine calls UpdateTimer every ten seconds while the object exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FreeGemGUI : MonoBehaviour
{
    public UILabel Time;
    public UIWidget ActiveWidget;
    public UIWidget UnactiveWidget;
    public UITweener hideTimeTween;

    bool hide;
    bool gettingGems;
    public AudioClip getSound;

    public void Awake()
    {
        hideTimeTween.gameObject.SetActive(false);

        User.OnLogin += onUserLogin;
        OfflineListener.AddListener(onInternetChange, true);
        // Runs the login handler once now, without waiting for the next login event.
        onUserLogin();
    }

    public void OnDestroy()
    {
        OfflineListener.RemoveListener(onInternetChange);
        User.OnLogin -= onUserLogin;
    }

    void onInternetChange(bool online)
    {
    }

    void onUserLogin()
    {
    }

    public IEnumerator TimerUpdater()
    {
        while (gameObject)
        {
            UpdateTimer();
            yield return new WaitForSeconds(10);
        }
    }

    public void UpdateTimer()
    {
    }

    public void OnEnable()
    {
        StartCoroutine(TimerUpdater());
    }

    void Update()
    {
    }

    public void TakeGem()
    {
        // Ignored while a gem grab is already in progress, or when the background window is not
        // top visible.
        if (gettingGems || !GUIManager.Instance.BackgroundWindow.TopVisible())
        {
            return;
        }

        gettingGems = true;
    }
}
