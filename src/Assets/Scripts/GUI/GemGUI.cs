/*
 * A reward window that, when opened, spawns a particle effect under ParticleParent and shows it
 * once the in-transition is done, then plays ParticleSound. Collect runs the one-shot Callback and
 * closes the window.
 */
using System;
using Tellatra;
using UnityEngine;

public class GemGUI : InOutWindowGUI
{
    public GameObject ParticleDooDoo;
    public Action Callback;
    public UILabel TitleLabel;
    public UILabel MessageLabel;
    public Transform ParticleParent;
    public AudioClip ParticleSound; 

    public override void Open(WindowGUI origin, bool returnToOrigin)
    {
        if (ParticleDooDoo)
        {
            // The clone starts inactive at the prefab's local position. It is switched on
            // InTime()+0.2 seconds later, so it appears after the longest in-tween has finished.
            GameObject particle = Extender.InstantiateChild(this, ParticleDooDoo, ParticleParent, false);
            particle.transform.localPosition = ParticleDooDoo.transform.localPosition;
            particle.SetActive(false);
            Extender.GlobalDelayActionUnscaled(this, InTime()+0.2f, () =>
            {
                particle.SetActive(true);
                Extender.GlobalDelayActionUnscaled(this, 0.2f, () =>
                {
                    // The sound comes a further 0.2 seconds after the particle appears. With
                    // InTime() of 0.5, that is 0.9 seconds after Open.
                    Extender.Play(ParticleSound);
                });
            });
        }

        base.Open(origin, returnToOrigin);
    }

    public void SetTitleSprite(string spriteName)
    {
		TitleLabel.alpha = 0;
    }

    public void SetMessageLabel(string txt)
    {
        MessageLabel.text = txt;
    }

    public void Collect()
    {
        if (this.Callback != null)
        {
            this.Callback();
            // Clearing Callback after calling it means a second Collect before the window is gone
            // does not grant the reward twice.
            this.Callback = null;
        }
        base.Close();
    }
}
