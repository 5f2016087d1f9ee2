/*
 * Base class for windows that animate in and out with UITweener lists and chain through
 * backWindow. Show marks the window visible and, four frames later, showWindow places it at its
 * depth, plays the in-tweens and calls OnActive. Hide clears visibility, plays the out-tweens
 * three frames later, shows the next window after SwitchTime and deactivates after OutTime. Close
 * hides toward backWindow, marks the window closed and destroys it once the out-tweens are done,
 * unless cached. While hidden, the window waits at z 100000, and a large collider blocks clicks
 * during the in-transition.
 */
using System;
using System.Collections.Generic;
using Tellatra;
using UnityEngine;

public class InOutWindowGUI : WindowGUI
{
    public List<UITweener> TweensIn;
    public List<UITweener> TweensOut;
	
    public float SwitchTime;
    public bool ResetTween;
    public AudioClip SoundIn;
    public AudioClip SoundOut;
    public bool SwitchBlock = true;
    private Collider switchCollider;
    public bool cached;

    public Action OnOpen;
    /// <summary>
    /// The depth is kept here and only written to the transform while visibleReal is set, so a
    /// hidden window is not pulled back into view.
    /// </summary>
    private float depth;

    private bool visibleReal;
	
	public void Awake()
	{
	    if (this.SwitchBlock)
	    {
	        var collider = base.gameObject.AddComponent<BoxCollider>();
	        this.switchCollider = collider;
            // The 10000 by 10000 box covers the whole GUI, so it catches clicks while it is
            // enabled. It is only enabled during the in-transition.
            collider.size = new Vector3(10000f,10000f,1f);
            collider.center = Vector3.zero;
            collider.enabled = false;
        }
	}

    public void SetDepth(float depth)
    {
        this.depth = depth;
        if (visibleReal)
        {
            this.transform.localPosition = this.transform.localPosition.WithZ(depth);
        }
    }
    public void ActiveButHide()
    {
        base.gameObject.SetActive(true);
        // Activating lets components run, while z 100000 keeps the window out of sight until
        // showWindow sets the real depth.
        this.transform.localPosition = this.transform.localPosition.WithZ(100000f);
    }

    public override void Open(WindowGUI origin, bool returnToOrigin = true)
    {
        // A closed window cannot be reopened; Open on it does nothing.
        if (this.closed)
        {
            return;
        }
        ActiveButHide();
        if (this.OnOpen!=null)
        {
            this.OnOpen.SafeCall();
        }
        if (returnToOrigin)
        {
            // The origin becomes the return target only when there is no back window or the
            // current one is already closed.
            if (this.backWindow == null || this.backWindow.closed)
            {
                this.backWindow = origin;
            }
        }
		
        if (origin != null)
        {
            // Opening back toward the window you return to hides that window but keeps it. Its
            // Hide(this) shows this window through nextShow.
            if (returnToOrigin && origin == this.backWindow)
            {
                if (!this.startHidden)
                    origin.Hide(this);
            }
            else
            {
                // Otherwise the origin's own back chain is closed up to this window before the
                // origin is handled.
                if (origin.backWindow != null)
                {
                    origin.backWindow.CloseAll(this);
                    origin.backWindow = null;
                }
                if (this.startHidden)
                {
                    origin.Close();
                }
                else if (origin.closed)
                {
                    this.Show();
                }
                else
                {
                    // This works when the origin is an InOutWindowGUI: its Close hides toward
                    // backWindow, so this window appears only after the origin's out-transition.
                    origin.backWindow = this;
                    origin.Close();
                }
            }
        }
        else if (!this.startHidden)
        {
            this.Show();
        }
	    if (this.startHidden)
	    {
	        // A start-hidden window is set to its end-of-out pose: in-tweens at 0 and disabled,
	        // out-tweens sampled at 1, so nothing plays until Show.
	        foreach (var tween in this.TweensIn)
	        {
	            tween.tweenFactor = 0;
	            tween.enabled = false;
	        }
	        foreach (var tween in this.TweensOut)
	        {
	            tween.tweenFactor = 1;
	            tween.Sample(1,true);
	            tween.enabled = false;
	        }
	    }
    }

	public void ImmidiateCloseDestroy()
	{
	    if (this.closed)
	    {
	        return;
	    }
	    // The back window is shown at once, with no out-tweens and no SwitchTime delay, and the
	    // object is destroyed immediately unless cached.
	    if (this.backWindow)
	    {
	        nextShow(this.backWindow);
	    }
        closed = true;
        this.onWindowClose(this);
        if (!cached)
            Destroy(base.gameObject);
	}

    public override void Close()
    {
        if (this.closed)
        {
            return;
        }
        // Hide must run before closed is set, because Hide returns early on a closed window.
        this.Hide(backWindow);
        closed = true;
        this.onWindowClose(this);
        // Destruction waits for the longest out-tween plus 0.5 seconds so the animation can
        // finish.
        float delay = this.OutTime()+0.5f;
        if (!cached)
            Extender.GlobalDelayActionUnscaled(base.gameObject,delay, () => Destroy(base.gameObject));
    }

    /// <summary>
    /// Closes this window and then each window down its back chain, stopping at until without
    /// closing it. A null until closes the whole chain.
    /// </summary>
    public override void CloseAll(WindowGUI until=null)
    {
        if (this == until)
        {
            return;
        }
        Close();
        if (backWindow != null && !backWindow.closed)
        {
            backWindow.CloseAll(until);
            backWindow = null;
        }
    }

    public virtual void OnActive()
    {
    }

    public override void Show()
    {
        // Repeated Show calls, or Show on a closed window, do not replay the sound or the tweens.
        if (this.visible || this.closed)
        {
            return;
        }
        this.visible = true;
        if (this.SoundIn != null)
        {
            // Range(0, 4) on ints gives 0 to 3, so the pitch is 1.0, 1.1, 1.2 or 1.3.
            Extender.Play(this.SoundIn, 0.5f, 0.1f, 1f + ((float) UnityEngine.Random.Range(0, 4))/10f);
        }
        foreach (UITweener tween in this.TweensOut)
        {
            tween.tweenFactor = 0;
            tween.enabled = false;
        }
        Extender.GlobalDelayFrame(this,4, showWindow);
        if (this.switchCollider)
        {
            switchCollider.enabled = true;
            // The blocker lifts 0.4 seconds before the in-tweens end but stays up for at least 0.4
            // seconds. InTime 1.0 gives 0.6, and InTime 0.7 gives 0.3, raised to 0.4. InTime 0.3
            // or less is left as it is.
            var delay = this.InTime();
            if (delay > 0.4f)
            {
                delay -= 0.4f;
                if (delay < 0.4f)
                    delay = 0.4f;
            }
            Extender.GlobalDelayActionUnscaled(this,delay, () =>
            {
                if (this && base.gameObject&&this.switchCollider)
                    this.switchCollider.enabled = false;
            }); 
        }
        Extender.GlobalDelayActionUnscaled(this,this.InTime(), () => this.InPlace = true);
    }

    private void showWindow()
    {
        // If Hide ran during the four-frame wait, visible is false and the show is dropped.
        if (this != null && this.visible && base.gameObject)
        {
            this.visibleReal = true;
            this.transform.localPosition = this.transform.localPosition.WithZ(depth);
            base.gameObject.SetActive(true);
            // The finally block makes sure OnActive runs even if starting a tween throws.
            try
            {
                foreach (UITweener tween in this.TweensIn)
                {
                    Extender.ResetAndPlay(tween, true, ResetTween, false);
                }
            }
            finally
            {
                this.OnActive();
            }
        }
    }

    private void hideWindow()
    {
        // A Show during the three-frame wait sets visible again and cancels the out-tweens.
        if (this != null && !this.visible && base.gameObject)
        {
            foreach (UITweener tween in this.TweensOut)
            {
                Extender.ResetAndPlay(tween, true, ResetTween, false);
            }
        }
    }

    /// <summary>
    /// Returns the latest end time among the out-tweens, duration plus delay, or 0 for an empty
    /// list. For example, tweens of (0.3 s, 0.1 s delay) and (0.5 s, no delay) give 0.5.
    /// </summary>
    public float OutTime()
    {
        float max = 0;
        foreach (UITweener tween in this.TweensOut)
        {
            if (tween.duration + tween.delay > max)
            {
                max = tween.duration + tween.delay;
            }
        }
        return max;
    }

    public float InTime()
    {
        float max = 0;
        foreach (UITweener tween in this.TweensIn)
        {
            if (tween.duration + tween.delay > max)
            {
                max = tween.duration + tween.delay;
            }
        }
        return max;
    }

    public void Hide(WindowGUI next, bool deactive)
    {
        if (!this.visible || this.closed)
        {
            return;
        }
        this.InPlace = false;
        this.visible = false;
        this.visibleReal = false;
        if (this.SoundOut != null)
        {
            Extender.Play(this.SoundOut, 0.5f, 0.1f, 1f + ((float) UnityEngine.Random.Range(0, 4))/10f);
        }
        foreach (UITweener tween in this.TweensIn)
        {
            tween.tweenFactor = 0;
            tween.enabled = false;
        }
        Extender.GlobalDelayFrame(this, 3, hideWindow);
        if (next != null)
        {
            // A SwitchTime of 0 shows the next window in the same call; otherwise the next window
            // is shown SwitchTime seconds later.
            if (this.SwitchTime == 0f)
            {
                this.nextShow(next);
            }
            else
            {
                Extender.GlobalDelayActionUnscaled(base.gameObject, SwitchTime,nextShow,next);
            }
        }
        // Deactivation is only scheduled while the object is active in the hierarchy. It waits for
        // OutTime so the out-tweens can play.
        if (deactive && base.gameObject.activeInHierarchy)
        {
            var delay = this.OutTime();
            Extender.DelayActionUnscaled(this,delay, hideDeactive);
        }
    }

    private void nextShow(WindowGUI next)
    {
        next.Show();
    }

    private void hideDeactive()
    {
        // Skipped if the window was shown again during the delay.
        if (this && base.gameObject && !this.visible)
        {
            base.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hiding through this overload always schedules deactivation.
    /// </summary>
    public override void Hide(WindowGUI next)
    {
        this.Hide(next, true);
    }
}
