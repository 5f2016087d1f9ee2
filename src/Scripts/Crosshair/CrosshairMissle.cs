/*
 * Missile crosshair that plays its child UITweeners forward on LockIn and backward on LockOut,
 * with separate in and out speeds. Scale pulses and state visuals are relative to the Scaler size
 * captured in Awake rather than to one. Pulses on fire are throttled by a one-second cooldown.
 */
using Quavafen.Common.Extention;
using System.Collections.Generic;
using UnityEngine;

public partial class CrosshairMissle : Crosshair {
	
	
	public bool Locked;

	public float InTweenSpeed = 1;
    public float OutTweenSpeed = 1;

    private List<UITweener> tweens = new List<UITweener>();
    /// <summary>
    /// Time of the last fire pulse, compared with TWEEN_COOLDOWN in OnFire.
    /// </summary>
    private float tweenTime;//一定時間間隔でTweenScaleしたいので、Onfire時にクールダウンさせる
    private const float TWEEN_COOLDOWN = 1;//1秒

    /// <summary>
    /// Each tween's delay and duration are divided by OutTweenSpeed, and then the delays are
    /// mirrored as max − delay so the last to start now starts first. For example, with
    /// OutTweenSpeed 2, delays 0, 0.4 and 1.0 become 0, 0.2 and 0.5, then 0.5, 0.3 and 0.
    /// </summary>
    public void Awake() {//UITweenerを全て取得

        foreach (var item in GetComponentsInChildren<UITweener>())
        {
            item.delay /= OutTweenSpeed;
            item.duration /= OutTweenSpeed;
            tweens.Add(item);
        }
        // Base size for every scale tween in this class, replacing Vector3.one.
        originalSize = Scaler.gameObject.transform.localScale;
        float maxTime = 0;
        foreach (var tween in tweens) {
            if (tween.delay > maxTime) {
                maxTime = tween.delay;
            }
        }
        foreach (var tween in tweens) {
            tween.delay = maxTime - tween.delay;
        }
	}
	
	/// <summary>
	/// The Locked guard stops repeated calls from rescaling the tweens twice.
	/// </summary>
	public void LockIn() {
		if (Locked) 
			return;
		Locked = true;
		SetupTweens();
		foreach (var tween in tweens) {
			tween.ResetAndPlay(true, false, false);
		}
	}

	/// <summary>
	/// Must run after Locked is flipped. It scales by Out/In when locking and by In/Out when
	/// unlocking, then mirrors the delays against the maximum measured before the rescale.
	/// </summary>
	public void SetupTweens() {
		float maxTime = 0;
		foreach (var tween in tweens) {
			if (tween.delay > maxTime) {
				maxTime = tween.delay;
			}
		}
		foreach (var tween in tweens) {
			if (Locked) {
				tween.delay *= OutTweenSpeed / InTweenSpeed;
				tween.duration *= OutTweenSpeed / InTweenSpeed;
			} else {
				tween.delay *= InTweenSpeed / OutTweenSpeed;
				tween.duration *= InTweenSpeed / OutTweenSpeed;
			}
			tween.delay = maxTime - tween.delay;
		}
	}
	
	public void LockOut() {
		if (!Locked) 
			return;
		Locked = false;
		SetupTweens();
		foreach (var tween in tweens) {
			tween.ResetAndPlay(false, false, false);
		}
	}
	
	/// <summary>
	/// Pulses at most once per second. With the last pulse at 10.0, a shot at 10.5 is ignored and a
	/// shot at 11.2 pulses.
	/// </summary>
	public override void  OnFire(ref Transform targetTrasnform, ref Vector3 target) {
		if (Time.time - tweenTime > TWEEN_COOLDOWN)
		{
			tweenTime = Time.time;
			iTween.ScaleTo(Scaler.gameObject, originalSize * 1.4f, 0.1f);
			iTween.ScaleTo(Scaler.gameObject, iTween.Hash("scale", originalSize, "time", 0.1f, "delay", 0.1f));
		}
	}

	/// <summary>
	/// Objects tagged DontColor keep their color.
	/// </summary>
	private void ColorTo(GameObject obj, float time, Color color) {
		if (obj.tag != "DontColor") {
			TweenColor.Begin(obj, time, color);
		}
	}

	/// <summary>
	/// Same as the base class, but scales relative to originalSize, checks Sprite before coloring,
	/// and turns Pick green while shrinking it to 0.7.
	/// </summary>
	public override void  OnStateChange(CrosshairState oldState, CrosshairState newState) {
		iTween.Stop(Scaler.gameObject);
		if (Sprite) { 
			iTween.Stop(Sprite.gameObject);
		}
		switch (newState) {
			case CrosshairState.Normal : 
				iTween.ScaleTo(Scaler.gameObject, originalSize, 0.2f);
				if (Sprite) TweenColor.Begin(Sprite.gameObject, 0.3f, NormalColor);
				break;
			case CrosshairState.Pick : 
				if (Sprite) TweenColor.Begin(Sprite.gameObject, 0.3f, Color.green);
				iTween.ScaleTo(Scaler.gameObject, originalSize * 0.7f, 0.2f);
				break;
			case CrosshairState.Target : 
			case CrosshairState.TargetEnemy : 
				if (Sprite) TweenColor.Begin(Sprite.gameObject, 0.3f, TargetColor);
				iTween.ScaleTo(Scaler.gameObject, originalSize * 1.4f, 0.2f);
				iTween.ScaleTo(Scaler.gameObject, iTween.Hash("scale", originalSize, "time", 0.2f, "delay", 0.2f));
				break;
			case CrosshairState.TargetGood : 
				if (Sprite) TweenColor.Begin(Sprite.gameObject, 0.3f, TargetColor);
				iTween.ScaleTo(Scaler.gameObject, originalSize * 0.7f, 0.2f);
				break;
		}
	}	
}
