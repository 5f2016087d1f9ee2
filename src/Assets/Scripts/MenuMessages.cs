/*
 * Runs the post-login menu sequence once for each login: it waits for a user and for the static
 * CanShow gate, grants the first-login welcome gems, checks for a new version, and then either
 * prompts for an update or downloads messages and pages through them in a MessageBox. The running
 * flag stops overlapping runs, and lastRun lets a resume from pause start the sequence again after
 * 10 minutes. Login and logout events start and stop the sequence.
 */
using System;
using System.Collections;
using UnityEngine;

public class MenuMessages : MonoBehaviour
{
    private bool running;
    /// <summary>
    /// Gate that other code sets; every step re-waits on it because a popup may have opened between
    /// steps.
    /// </summary>
    public static bool CanShow = false;
    private DateTime lastRun;
    private static MenuMessages instance;

    public void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("MenuMessages Instance is already exists");
        }

        instance = this;
    }

    public void OnDestroy()
    {
        instance = null;
    }

    public void Start()
    {
        this.OnLogin();

        User.OnLogout += OnLogout;
        User.OnLogin  += OnLogin;
    }

    public void OnDestory()
    {
        User.OnLogout -= OnLogout;
        User.OnLogin  -= OnLogin;
    }

    public void OnApplicationPause(bool appPaused)
    {
        if (!appPaused)
        {
            // lastRun defaults to DateTime.MinValue, so a resume before any run has finished also
            // calls OnLogin, which running keeps from starting a second listener.
            if (this.lastRun.AddMinutes(10.0) < DateTime.Now)
            {
                this.OnLogin();
            }
        }
    }

    public void OnLogout()
    {
        // Unity's overloaded equality treats a destroyed component as null, so a user event that
        // fires after destruction returns here.
        if (this == null)
        {
            return;
        }

        this.running = false;
        // Stopping by name works only because OnLogin starts the coroutine with the same string.
        this.StopCoroutine("MessageListener");
        MenuMessages.StopQueue();
    }

    public void OnLogin()
    {
        if (this == null || User.Current == null)
        {
            return;
        }

        if (!this.running)
        {
            this.running = true;
            this.StartCoroutine("MessageListener");
            MenuMessages.StartQueue();
        }
    }

    public static void StopQueue()
    {
        try
        {
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public static void StartQueue()
    {
        try
        {
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }
    }

    public IEnumerator MessageListener()
    {
        yield return 0;
        bool cont = false;
        while (User.Current == null)
        {
            yield return 0;
        }

        while (!CanShow)
        {
            yield return 0;
        }

        if (User.Current.firstLogin && User.Current.GotWelcomePrize == false)
        {
            // The flag is set before the popup opens, so the prize is granted only once even if
            // the popup is never closed.
            User.Current.GotWelcomePrize = true; 

            this.DelayAction(0.5f, delegate
            {
                GUIManager.Instance.ShowGem( delegate
                {
                    // cont is released only from the gem popup's close callback, which pauses the
                    // sequence until the player dismisses it.
                    cont = true;
                }, Localization.Get("WelcomeGift_Title"), Localization.Get("Gems_Message", User.Current.Gems.ToString()), null);
            });
        }
        else
        {
            cont = true;
        }

        while (!cont)
        {
            yield return 0;
        }

        while (!CanShow)
        {
            yield return 0;
        }

        // Resetting Checked makes CheckVersion run a fresh check on each sequence.
        VersionChecker.Checked = false;
        yield return base.StartCoroutine(VersionChecker.CheckVersion());

        while (!CanShow)
        {
            yield return 0;
        }

        if (VersionChecker.NewVersion)
        {
            GUIManager.Instance.ShowNewVersion();
        }
        else
        {
            User.Current.ReadMessages = false;
            yield return base.StartCoroutine(this.GetMessages());
        }

        this.running = false;
        this.lastRun = DateTime.Now;
    }

    public IEnumerator GetMessages()
    {
        yield return 0;

        // Retries every 5 seconds until the server answers; the loop ends if this object is
        // destroyed.
        while (gameObject)
        {
            while (User.Current == null)
            {
                yield return new WaitForSeconds(5f);
            }

            while (!CanShow)
            {
                yield return 0;
            }

            yield return base.StartCoroutine(Messages.GetMessages());

            if (Messages.GotAnswer)
            {
                User.Current.ReadMessages = true;
                break;
            }

            yield return new WaitForSeconds(5f);
        }

        while (!CanShow)
        {
            yield return 0;
        }

        if (Messages.All.Count > 0)
        {
            Message message = Messages.All.Pop(); 
            MessageBox.Open(string.Empty, message.Text, new Action<MessageBox.Button>(this.nextMessage), true, false);
            changeMessageTitle(message);
            // CloseAfterPress is true only when no message remains after this one, so earlier
            // button presses move on to the next message.
            MessageBox.CloseAfterPress(Messages.All.Count == 0);

            changeButtonText(message);
        }
    }

    private void changeButtonText(Message current)
    {
		// A message with gems always shows the collect button with particles, even when more
		// messages follow.
		if(current.Gems > 0)
		{
			MessageBox.ChangeButtonText(Localization.Get("Messages_CollectBtn"), null, null);

			MessageBox.ShowParticle();

			return;
		}
		else
		{
	        if (Messages.All.Count > 0)
	        {
	            MessageBox.ChangeButtonText(Localization.Get("Messages_NextBtn"), null, null);
	        }
	        else
	        {
                MessageBox.ChangeButtonText(Localization.Get("Messages_CloseBtn"), null, null);
	        }
        }
    }

    private void changeMessageTitle(Message current)
    {
        if (Messages.TotalReceived == 0)
        {
            MessageBox.ChangeTitle(current.Title);
            MessageBox.HideSideText();
        }
        else
        {
            MessageBox.ChangeTitle(current.Title);
            // The counter uses the count after the pop: with 3 received, the first message leaves
            // 2 in All and shows "1/3".
            MessageBox.ShowSideText((Messages.TotalReceived - Messages.All.Count).ToString() + "/" + Messages.TotalReceived.ToString());
        }
    }

    private void nextMessage(MessageBox.Button btn)
    {
        if (Messages.All.Count > 0)
        {
            Message message = Messages.All.Pop(); 
            MessageBox.CloseAfterPress(Messages.All.Count == 0);
            changeMessageTitle(message);
            MessageBox.ChangeText(message.Text);
            changeButtonText(message);
        }
        else
        {
            // A press after the last message marks all messages.
            Messages.MarkAllMessages();
        }
    }
}
