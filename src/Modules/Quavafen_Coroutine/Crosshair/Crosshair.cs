/*
 * Shared aiming logic for every crosshair. OnEnable starts OnHover, which calls UpdateTarget every
 * 0.3 s during battle and polls every 0.05 s otherwise. UpdateTarget sphere-casts forward from the
 * player and takes the nearest enabled, non-Good Destroyable, following any MainTarget redirect.
 * It fills static fields shared by all crosshair instances and calls OnStateChange only when the
 * state differs from LastState. OnStateChange tweens color and scale, while Update spins the
 * Scaler every frame at a rate chosen by state and firing. Subclasses override OnFire,
 * UpdateTarget and OnStateChange.
 */
using Quavafen.Common.Extention;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Crosshair : MonoBehaviour {
	public UIWidget Sprite;
    public Transform Scaler;
	public float Speed;
	/// <summary>
	/// Static, so it is shared by all crosshairs; UpdateTarget sets it to null whenever no valid
	/// hit is found.
	/// </summary>
	public static Destroyable TargetEnemy;
	public static RaycastHit RaycastData;
	public static CrosshairState State;
	/// <summary>
	/// Previous state seen by UpdateTarget; it is compared with State so that transition visuals
	/// run once per change.
	/// </summary>
	protected static CrosshairState LastState;
	public static Color TargetColor = new Color(1, 0, 0, 0.4f);
	public static Color NormalColor = new Color(0.8f, 0, 1, 0.25f);
	
	/// <summary>
	/// Fallback aim point 16 units straight ahead of the player, used whenever the cast finds
	/// nothing valid.
	/// </summary>
	public static Vector3 DefaultPoint {
		get {
			return Player.Instance.transform.position + Player.Instance.transform.forward * 16;
		}
	}

	/// <summary>
	/// For an Enemy this returns its creature's center transform instead of its root; it is null
	/// when nothing is targeted.
	/// </summary>
	public static Transform TargetEnemyTransform {
		get {
			if (TargetEnemy) {
				if (TargetEnemy is Enemy) {
					return (TargetEnemy as Enemy).creature.center;
				} else {
					return TargetEnemy.transform;
				}
			}
			return null;
		}
	}

	void OnDestroy()
    {
        Target = null;
    }

	/// <summary>
	/// Replays the transition into the current shared State, so a newly equipped crosshair shows
	/// the same look as the one before it.
	/// </summary>
	public virtual void OnEquip() { 
		OnStateChange(LastState, State);
	}
	
	public virtual void OnDequip() { 
	}
	
	/// <summary>
	/// Unity stops coroutines on disable, so the hover loop is restarted on each enable.
	/// </summary>
	public void OnEnable() { 
		StartCoroutine(OnHover());
	}
	
	/// <summary>
	/// The base does nothing. The ref parameters let overrides write the shot's target transform
	/// and point.
	/// </summary>
	public virtual void OnFire(ref Transform targetTrasnform, ref Vector3 target) { 
	}
	
	public virtual void UpdateTarget() {
		// SphereCastAll returns hits in no set order, so they are sorted by distance to make the
		// first qualifying hit the nearest.
		RaycastHit[] hits = Physics.SphereCastAll(new Ray(Player.Instance.transform.position,Player.Instance.transform.forward), 0.15f);//プレイヤーから光線を飛ばして、当たったものを返す
		System.Array.Sort(hits, delegate(RaycastHit hit1,RaycastHit hit2) { return hit1.distance.CompareTo(hit2.distance); } );//プレイヤーから光線を飛ばして当たったオブジェクトを近い順にソート
		
		// Resets to defaults before scanning, so a frame with no valid hit clears the previous
		// target.
		State = CrosshairState.Normal;
		Target = null;
		TargetPoint = DefaultPoint;
		TargetEnemy = null;
	    PickTarget = null;
		
		foreach (var hit in hits) {//当たったオブジェクト達1つ1つを検索
			GameObject targetObject = hit.collider.gameObject;
			MainTarget mainTarget = targetObject.GetComponent<MainTarget>();//コライダーにターゲットコンポーネントが付いている場合
			if (mainTarget != null) {//ターゲットコンポーネントのMainObjectをセット
				targetObject = mainTarget.MainObject;
			}
			Destroyable dest = targetObject.GetComponent<Destroyable>();//targetObjectにコンポーネントすると、破壊可能の場合、破壊できるコンポーネントをセットし、
			// The TargetEnemy == null test means only the first qualifying hit is taken. Good-side
			// and disabled Destroyables are skipped.
			if (dest != null && dest.side != Side.Good && dest.enabled && TargetEnemy == null) {
				// An Unbreakable still becomes Target, but the state stays Normal.
				if (!(dest is Unbreakable)) {
					State = CrosshairState.Target;//クロスヘアの状態を物体に攻撃可能にするか、ターゲットに設定する
				}
				
				if (dest is MagicBox) {
					PickTarget = targetObject;
				}
				
				Target = targetObject;
				RaycastData = hit;
				TargetEnemy = dest;
				
				// Very close hits are pushed out to 0.4 units ahead. For example, a hit at
				// distance 0.2 gives TargetPoint = player position + forward × 0.4.
				if (hit.distance > 0.4f) {
					TargetPoint = hit.point;
				} else {
					TargetPoint = Player.Instance.transform.position + Player.Instance.transform.forward * 0.4f;
				}
				// Once TargetEnemy is set, the condition above fails for every later hit. The
				// MagicBox case keeps looping, but it still ends with the nearest hit as target.
				if (PickTarget == null) {
					break;
				}
			}
		}
		
		// Pick overrides Target, so a MagicBox always shows the pickup state.
		if (PickTarget != null) {
			State = CrosshairState.Pick;
		}

		// The pickup arm is hidden or shown only on transitions into or out of Pick.
		if (LastState != State) {
			if (LastState == CrosshairState.Pick) { 
				GameGUI.Instance.HidePickupArm();
			}
			if (State == CrosshairState.Pick) { 
				GameGUI.Instance.ShowPickupArm();//マジックボックスなら、照準を拾うようにクロスヘアをセットし、GameGuiに表示
			}
			OnStateChange(LastState, State);//現在のクロスヘアの状態をセット
			LastState = State;
		}
	}
	
	/// <summary>
	/// Waits two frames before the first update, and then loops while the game object still exists.
	/// </summary>
	public IEnumerator OnHover() {//クロスヘアの情報を更新
		yield return 0;
		yield return 0;
		while (gameObject != null) {
			if (GameManager.State != GameState.Battle) {//シーンがバトルでない時
				yield return new WaitForSeconds(0.05f);
			} else {
				UpdateTarget();//クロスヘアの情報を更新
				yield return new WaitForSeconds(0.3f);//バトル中は、0.3秒待つ
			}
		}
	}

	/// <summary>
	/// Running tweens are stopped first so the new ones do not fight them. Target pulses to 1.4 and
	/// returns to 1 after 0.2 s, TargetGood shrinks to 0.7, and Pick leaves the visuals unchanged.
	/// </summary>
	public virtual void  OnStateChange(CrosshairState oldState, CrosshairState newState) { 
		iTween.Stop(Scaler.gameObject);
		if (Sprite) { 
			iTween.Stop(Sprite.gameObject);
		}
		switch (newState) {
			case CrosshairState.Normal : 
				iTween.ScaleTo(Scaler.gameObject, Vector3.one, 0.2f);
				TweenColor.Begin(Sprite.gameObject, 0.3f, NormalColor);
				break;
			case CrosshairState.Pick : 
				break;
			case CrosshairState.Target : 
			case CrosshairState.TargetEnemy : 
				TweenColor.Begin(Sprite.gameObject, 0.3f, TargetColor);
				iTween.ScaleTo(Scaler.gameObject, new Vector3(1.4f, 1.4f, 1.4f), 0.2f);
				iTween.ScaleTo(Scaler.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "delay", 0.2f));
				break;
			case CrosshairState.TargetGood : 
				TweenColor.Begin(Sprite.gameObject, 0.3f, TargetColor);
				iTween.ScaleTo(Scaler.gameObject, new Vector3(0.7f, 0.7f, 0.7f), 0.2f);
				break;
		}
	}

	/// <summary>
	/// The spin rate is Speed times a factor: Normal 1 (15 while firing), Target 6 (17 while
	/// firing), Pick and TargetGood -4. With Speed 30, idle Normal turns 30°/s and firing Normal
	/// turns 450°/s.
	/// </summary>
	public virtual void  Update() {
		if (GameManager.State != GameState.Battle)
			return;

		Transform trans = Scaler.transform;//クロスヘアのUI
		switch (State) {
		case CrosshairState.Normal : 
			if (Player.Instance.isFiring) {
				trans.Rotate(0, 0, Time.deltaTime * Speed * 15);
			} else { 
				trans.Rotate(0, 0, Time.deltaTime * Speed);
			}
			break;
		case CrosshairState.Pick : 
		    trans.Rotate(0f, 0f, Time.deltaTime * - Speed * 4f);
		    break;
		case CrosshairState.Target : 
		case CrosshairState.TargetEnemy : 
			if (Player.Instance.isFiring) {
				trans.Rotate(0, 0, Time.deltaTime * Speed * 17);
			} else { 
				trans.Rotate(0, 0, Time.deltaTime * Speed * 6);
			}
		    break;
		case CrosshairState.TargetGood : 
		    trans.Rotate(0f, 0f, Time.deltaTime * - Speed * 4f);
		    break;
		}
	}
}
