/*
 * Action plays callSound and spawns Prefab under the board at the player's position, dropped to
 * local height zero and kept at least 1.5 local units from the board origin, then turns it to look
 * at the board centre. SendSquad runs Action only when CanDo allows.
 */
using System.Collections;
using UnityEngine;

public class CallSquad : PaidActionScript {
	public AudioClip callSound;

	public override void Action (Transform transform) {
		StartCoroutine(call());
	}

	IEnumerator call () {
		Extender.Play(callSound);
		var go = Instantiate(Prefab);
		go.transform.parent = Board.Current.transform;
		go.transform.localScale = Prefab.transform.localScale;
		go.transform.position = GameManager.Instance.Player.transform.position;
		var localPos = go.transform.localPosition;
		localPos.y = 0;
		var l = localPos.magnitude;
		if (l < 1.5f) {
			localPos *= (1.5f / l);
		}
		go.transform.localPosition = localPos;
		go.transform.LookAt(Board.Current.transform.position);
		yield break;
	}

	/// <summary>
	/// This is the only call path shown here that checks CanDo before running Action.
	/// </summary>
	public void SendSquad () {
		if (CanDo()) {
			Action(transform);
		}
	}
}
