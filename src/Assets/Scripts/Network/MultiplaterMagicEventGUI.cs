/*
 * A banner that names who cast a magic effect, shows its icon and names the target, then fades in
 * and out. The icon comes from the MagicEffectSettings component on the effect, which must be
 * present. The coroutine is started and stopped by name, so a second Show restarts the two-second
 * hold instead of running alongside the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiplayerMagicEventGUI : MonoBehaviour
{
    public UIWidget container;
    public UILabel userLabel;
    public UISprite magicSprite;
    public UILabel targetLabel;

    public void Show(string user, MagicEffect magic, string target)
    {
        userLabel.text = user;
        magicSprite.spriteName = magic.GetComponent<MagicEffectSettings>().icon;
        magicSprite.SetWidthKeepAspect(100);
        targetLabel.text = target;

        StopCoroutine("fadeInOut");
        StartCoroutine("fadeInOut");
    }

    public IEnumerator fadeInOut()
    {
        // Snapping to 0 makes a restarted banner fade in from invisible.
        container.alpha = 0;

        TweenAlpha.Begin(container.gameObject, 0.2f, 1);
        
        yield return new WaitForSeconds(2f);

        TweenAlpha.Begin(container.gameObject, 0.7f, 0);
    }
}
