/*
 * Shows a single popup message with fade-in and fade-out, optionally with a loading indicator and
 * a full-screen block. Show and ShowBlock both go through show, which fades the label and sprite
 * in and schedules hide after the given time using unscaled time, so the popup still works while
 * the game is paused. The hide coroutine fades everything out, turns the popup off, and then runs
 * the callback passed to ShowBlock. The static blocked flag links Block and Unblock, so Unblock
 * only hides a box that is still blocking. Every public entry point depends on Instance, which
 * Awake sets and OnDestroy clears.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class InfoBox : MonoBehaviour
{
    public static InfoBox Instance = null;

    public UILabel   MessageLabel;
    public UISprite  MessageSprite;
    /// <summary>
    /// True from show until hide starts its fade-out; hide checks it so a message shown again
    /// during the fade keeps its popup active.
    /// </summary>
    private bool     showen;
    /// <summary>
    /// Guards against a second fade-out while one is already in progress.
    /// </summary>
    private bool     unblocking;
    private float    fadeInTime;
    private float    fadeOutTime;
    private Action   hideCallback;
    private Action   onClick;
    private static   bool     blocked;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public static void Show(string message, float time = 2f, float screenPosition = 0.5f, Action onClick = null, bool loading = false)
    {
        try
        {
            // A plain message cancels any pending block state and drops the previous block
            // callback, so that callback will not fire for this message.
            blocked = false;
            Instance.hideCallback = null;
            // Assigned before show, because show enables the sprite's collider only when onClick
            // is set.
            Instance.onClick      = onClick;
            Instance.show(message, time, screenPosition);

            if (loading == false)
            {
                Instance.Loading.GetComponent<UIWidget>().alpha = 0f;
            }
            else
            {
                TweenAlpha.Begin(Instance.Loading, 0.5f, 1f);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static void ShowBlock(string message, Action hideCallback, float time = 30f, bool loading = false)
    {
        try
        {
            // The callback is stored first so that whichever hide ends this message, from the
            // timer or from Unblock, runs it.
            Instance.hideCallback = hideCallback;

            Block();

            Instance.show(message, time, 0.5f);

            if (loading == false)
            {
                Instance.Loading.GetComponent<UIWidget>().alpha = 0f;
            }
            else
            {
                TweenAlpha.Begin(Instance.Loading, 0.5f, 1f);
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static void Hide()
    {
        if (Instance == null)
        {
            Debug.LogError("InfoBox is null");
            return;
        }

        try
        {
            Instance.StartCoroutine(Instance.hide());
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static void Block()
    {
        if (Instance == null)
        {
            Debug.LogError("InfoBox is null");
            return;
        }

        try
        {
            blocked = true;
            Instance.BlockCollider.SetActive(true);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    public static void Unblock()
    {
        try
        {
            // Calling Unblock twice, or without an earlier Block, does nothing.
            if (blocked == false)
            {
                return;
            }

            blocked = false;

            if (Instance == null)
            {
                Debug.LogError("InfoBox is null");
                return;
            }
            Instance.StartCoroutine(Instance.hide());
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private IEnumerator hide()
    {
        DebugEx.Log("Hide", showen, unblocking);

        // Waits 0.2 s of unscaled time before fading, then resets all the flags together; if the
        // box is not showing or is already fading, this part is skipped.
        if (showen && unblocking == false)
        {
            float time = Time.unscaledTime;

            while (true)
            {
                if (Time.unscaledTime - time >= 0.2f)
                {
                    blocked        = false;
                    unblocking     = true;
                    showen         = false;
                    BlockCollider.SetActive(false);
                    TweenAlpha.Begin(Loading, 0.5f, 0f);
                    TweenAlpha.Begin(MessageLabel.gameObject, 0.5f, 0f);
                    TweenAlpha.Begin(MessageSprite.gameObject, 0.5f, 0f);
                    fadeOutTime = Time.unscaledTime;
                    break;
                }
                else
                {
                    yield return 0;
                }
            }
        }

        // Waits for the 0.5 s fade-out to end; fadeOutTime is stored when the fade starts.
        while (Time.unscaledTime - fadeOutTime < 0.5f)
        {
            yield return 0;
        }

        if (showen == false)
        {
            PopupParent.SetActive(false);
        }

        unblocking = false;

        // The callback is cleared after it runs, so it fires at most once per ShowBlock.
        if (hideCallback != null)
        {
            hideCallback();
            hideCallback = null;
        }
    }

    public static bool InternetCheck()
    {
        // Only the device's reachability setting is checked here, with no request sent; when it is
        // unreachable, a localized notice is shown and the result is false.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            InfoBox.Show(Localization.Get("Message_InternetRequired"), 2f, 0.5f, null, false);
            return false;
        }

        return true;
    }

    public void OnClick()
    {
        if (this.onClick != null)
        {
            this.onClick();
        }
    }

    private void show(string message, float time, float screenPosition = 0.5f)
    {
        if (Application.isEditor)
        {
            DebugEx.Log("show", message, showen);
        }

        this.showen = true;

        this.PopupParent.SetActive(true);

        this.MessageLabel.text = message;

        this.MessageLabel  .alpha = 0f;
        this.MessageSprite .alpha = 0f;

        // screenPosition is the relative top anchor of the label, so 0.5 puts its top edge halfway
        // down its anchor target.
        this.MessageLabel.topAnchor.relative = screenPosition;

        MessageSprite.GetComponent<Collider>().enabled = this.onClick != null;

        TweenAlpha.Begin(this.MessageLabel.gameObject, 0.5f, 1f);
        TweenAlpha.Begin(this.MessageSprite.gameObject, 0.5f, 1f);

        this.fadeInTime = Time.unscaledTime;

        // Each show schedules its own hide after time seconds of unscaled time.
        this.GlobalDelayActionUnscaled(time, delegate()
        {
            Instance.StartCoroutine(Instance.hide());
        });
    }
}
