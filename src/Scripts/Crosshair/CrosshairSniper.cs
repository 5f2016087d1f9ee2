/*
 * Sniper crosshair with a narrower 0.05 sphere cast that uses the exact hit point. On fire it
 * hands back both the target transform and the point. ZoomIn and ZoomOut stop both zoom coroutines
 * by name before starting one, so at most one of those runs on this object. Each coroutine scales
 * the camera FOV multiplier and tweens the Scaler. While InZoom is true, state changes only
 * recolor the sprite, so the zoomed scale is kept.
 */
using UnityEngine;
using System.Collections;
using Quavafen.Common.Extention;

public class CrosshairSniper : Crosshair {
	
	public float ZoomMultiplier = 5;
	public float ZoomTime = 0.15f;
	public AudioClip ZoomInSound;
	public AudioClip ZoomOutSound;
	
	public bool InZoom;
	
	public float originalFov {
		get {
			return GameManager.Instance.fov;
		}
	}
	
	
	/// <summary>
	/// The FOV multiplier is lerped from 1 to ZoomMultiplier by elapsed time over ZoomTime. With
	/// ZoomTime 0.15 and ZoomMultiplier 5, it is 3 at 0.075 s. The exact value is set after the
	/// loop.
	/// </summary>
	IEnumerator zoomIn() {
		if (!InZoom) {
			// Start zoom into target
			InZoom = true;
			// First start sound
			Extender.Play(ZoomInSound, 1, 0, 1);
			Camera cam = GameManager.Instance.mainCamera;
			GameGUI.Instance.FadeInCrosshair(0.4f, 0.8f);
			iTween.ScaleTo(Scaler.gameObject, new Vector3(4, 4, 4), 0.4f  * Time.timeScale);
			TweenRotation.Begin(Scaler.gameObject, 0.3f, Quaternion.Euler(0, 0, -90));
			float start = 0;
			while (start < ZoomTime * Time.timeScale) {
				GameManager.Instance.SetFovMultiplier(Mathf.Lerp(1, ZoomMultiplier, start / ZoomTime));
				start += Time.deltaTime;
				yield return 0;
			}
			GameManager.Instance.SetFovMultiplier(ZoomMultiplier);
		}
	}
	
	/// <summary>
	/// The loop runs for 1.8 × ZoomTime to match the scale and rotation tweens. Mathf.Lerp clamps
	/// t, so the multiplier reaches 1 once ZoomTime has passed and then holds there. InZoom is
	/// cleared only at the end, so visuals stay suppressed until then.
	/// </summary>
	IEnumerator zoomOut() {
		if (InZoom) {
			if (ZoomOutSound) { 
				Extender.Play(ZoomOutSound, 1, 0, 1);
			}
			Camera cam = GameManager.Instance.mainCamera;
			Camera cam2 = GameManager.Instance.rightCamera;
			// Start zoom out of target
			float time = ZoomTime * 1.8f;
			iTween.ScaleTo(Scaler.gameObject, Vector3.one, time);
			TweenRotation.Begin(Scaler.gameObject, time, Quaternion.Euler(0, 0, -0.01f));
			GameGUI.Instance.FadeOutCrosshair(0.4f);
			float start = 0;
			while (start < time) {
				GameManager.Instance.SetFovMultiplier(Mathf.Lerp(ZoomMultiplier, 1, start / ZoomTime));
				start += Time.deltaTime;
				yield return 0;
			}
			GameManager.Instance.SetFovMultiplier(1);
			
			InZoom = false;
		}
	}
	
	/// <summary>
	/// Casts again at fire time, so the shot uses the current aim and not the last 0.3 s poll.
	/// </summary>
	public override void OnFire(ref Transform targetTrasnform, ref Vector3 target) {
		UpdateTarget();
		targetTrasnform = TargetEnemyTransform;
		target = TargetPoint;
	}
	
	/// <summary>
	/// Unlike the base version, this uses a 0.05 radius, always takes hit.point with no 0.4
	/// minimum, and does not set RaycastData.
	/// </summary>
	public override void UpdateTarget() {
		RaycastHit[] hits = Physics.SphereCastAll(new Ray(Player.Instance.transform.position,Player.Instance.transform.forward), 0.05f);
		System.Array.Sort(hits, delegate(RaycastHit hit1,RaycastHit hit2) { return hit1.distance.CompareTo(hit2.distance); } );
		
		Crosshair.State = CrosshairState.Normal;
		Crosshair.Target = null;
		Crosshair.TargetPoint = DefaultPoint;
		Enemy targetEnemy = null;
		Crosshair.TargetEnemy = null;
	    Crosshair.PickTarget = null;
		foreach (var hit in hits) {
			GameObject targetObject = hit.collider.gameObject;
			MainTarget mainTarget = targetObject.GetComponent<MainTarget>();
			if (mainTarget != null) {
				targetObject = mainTarget.MainObject;
			}
			Destroyable dest = targetObject.GetComponent<Destroyable>();
			if (dest != null && dest.side != Side.Good && dest.enabled && Crosshair.TargetEnemy == null) {
				
				if ((dest as Destroyable) is Unbreakable) {
				} else {
					Crosshair.State = CrosshairState.Target;
				}

				if (dest is MagicBox) {
					Crosshair.PickTarget = targetObject;
				}

				Crosshair.Target = targetObject;
				Crosshair.TargetEnemy = dest;
				Crosshair.TargetPoint = hit.point;
				if (PickTarget == null) {
					break;
				}
			}
		}
		
		if (Crosshair.PickTarget != null) {
			Crosshair.State = CrosshairState.Pick;
		}
		
		if (Crosshair.LastState != Crosshair.State) {
			if (Crosshair.LastState == CrosshairState.Pick) { 
				GameGUI.Instance.HidePickupArm();
			}
			if (Crosshair.State == CrosshairState.Pick) { 
				GameGUI.Instance.ShowPickupArm();
			}
			OnStateChange(Crosshair.LastState, Crosshair.State);
			Crosshair.LastState = Crosshair.State;
		}
	}
	
	public override void  OnEquip() {
		base.OnEquip();
		TweenRotation.Begin(Scaler.gameObject, 0.4f, Quaternion.Euler(0, 0, 180));
	}
	
	/// <summary>
	/// The zoom-out coroutine is hosted on GameManager so it keeps running after this crosshair
	/// stops being used.
	/// </summary>
	public override void  OnDequip() {
		if (InZoom) {
			GameManager.Instance.StartCoroutine(zoomOut());
		}
	}
	
	/// <summary>
	/// Stopping by name only affects coroutines started by name on this behaviour.
	/// </summary>
	public void ZoomIn() {
		StopCoroutine("zoomOut");
		StopCoroutine("zoomIn");
		StartCoroutine("zoomIn");
	}
	
	public void ZoomOut() {
		StopCoroutine("zoomIn");
		StopCoroutine("zoomOut");
		StartCoroutine("zoomOut");
	}

	/// <summary>
	/// Target states only recolor. Other states apply the base visuals only when not zoomed, which
	/// keeps the 4× zoom scale.
	/// </summary>
	public override void OnStateChange(CrosshairState oldState, CrosshairState newState) {
		if (newState == CrosshairState.TargetEnemy || newState == CrosshairState.Target) {
			TweenColor.Begin(Sprite.gameObject, 0.3f, TargetColor);
		} else if (!InZoom) {
			base.OnStateChange(oldState, newState);
		}
	}
}
