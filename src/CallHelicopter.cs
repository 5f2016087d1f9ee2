/*
 * Action plays callSound, waits one second, then spawns Prefab at the board origin with unit scale
 * and turns it to face horizontally away from the player. SendHeli runs Action only when CanDo
 * allows.
 */
using System.Collections;
using UnityEngine;

public class CallHelicopter : PaidActionScript {
	public AudioClip callSound;
	public AudioClip heliSound;

	public override void Action (Transform transform) {
		StartCoroutine(call());
	}

	IEnumerator call () {
		var tr = Extender.Play(callSound).transform;
		yield return new WaitForSeconds(1.0f); 
		GameObject go = Instantiate(Prefab);
		go.transform.parent = Board.Current.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		// Parenting the sound's transform to the spawned object makes the sound move with it.
		tr.parent = go.transform;
		var v = go.transform.position - GameManager.Instance.Player.transform.position;
		v.y = 0;
		v.Normalize();
		go.transform.rotation = Quaternion.LookRotation(v);
		yield break;
	}

	void SendHeli () {
		if (CanDo()) {
			Action(transform);
		}
	}
}
