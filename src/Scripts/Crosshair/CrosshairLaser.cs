/*
 * On fire, refreshes the target at once, restarts its tweens and the GUI zoom, and aims at
 * TargetPoint.
 */
using UnityEngine;
using Quavafen.Common.Extention;

public class CrosshairLaser : Crosshair {
	

	public UITweener[] tweens;

	public bool TurningRed = true;
	
	public override void  OnFire(ref Transform targetTrasnform, ref Vector3 target) {
		UpdateTarget();
		foreach (var tween in tweens) {
			tween.ResetAndPlay(true, true, false);
		}
		GameGUI.Instance.ZoomTween.ResetAndPlay(true, true, false);
		target = TargetPoint;
	}
}
