/*
 * When CanShoot allows, Do records the shot time and creates an empty object with a Good-side
 * GodWeapon, placed one unit above the board origin in board space.
 */
using System.Collections;
using UnityEngine;

public class CallGod : AttackScript {
	public override void Do (Transform targetTransform, Vector3 target) {
		if (CanShoot()) {
			lastShoot = Time.time;
			StartCoroutine(call());
		}
	}

	public IEnumerator call () {
		var go = new GameObject();
		go.AddComponent<GodWeapon>().Side = Side.Good;
		go.transform.position = Board.Current.transform.TransformPoint(0, 1, 0);
		yield break;
	}
}
