/*
 * Action plays callSound and spawns two Prefab tanks under the board. Their positions come from a
 * temporary helper object that sits at the board origin and looks horizontally toward the player,
 * and the helper is destroyed once both tanks are placed. SendTanks runs Action only when CanDo
 * allows.
 */
using System.Collections;
using UnityEngine;

public class CallTanks : PaidActionScript {
	public AudioClip callSound;

	public AudioClip tanksSound;

	public override void Action (Transform transform) {
		StartCoroutine(call());
	}

	IEnumerator call () {
		Extender.Play(callSound);
		var t = Board.Current.transform;
		var v = GameManager.Instance.Player.transform.position - t.position;
		v.Normalize();
		// LookRotation uses only the direction, so zeroing y after normalising still gives a level
		// facing.
		v.y = 0;
		var go = new GameObject ("TransformHelper");
		go.transform.parent = t;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		go.transform.rotation = Quaternion.LookRotation(v, go.transform.up);

		var tank1 = Instantiate(Prefab);
		tank1.transform.parent = Board.Current.transform;
		tank1.transform.localScale = Prefab.transform.localScale;
		// The helper has unit local scale under the board, so these offsets (3 left and right, 3
		// forward, 0.1 up) come out in board-scaled units.
		tank1.transform.position = go.transform.TransformPoint(-3, 0.1f, 3);

		var tank2 = Instantiate(Prefab);
		tank2.transform.parent = Board.Current.transform;
		tank2.transform.localScale = Prefab.transform.localScale;
		tank2.transform.position = go.transform.TransformPoint(3, 0.1f, 3);

		Destroy(go);
		yield break;
	}

	void SendTanks () {
		if (CanDo()) {
			Action(transform);
		}
	}
}
