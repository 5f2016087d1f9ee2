/*
 * When CanShoot allows, Do spawns one ChopperAI from Prefab under the current stage, set level
 * with the player and kept at least 3 local units from the stage origin. It then tells the chopper
 * to defend a far point on the board-to-chopper side for time.
 */
using System.Collections;
using UnityEngine;

public class CallChopper : AttackScript {
	public AudioClip callSound;

	public float time;

	public override void Do (Transform targetTransform, Vector3 target) {
		if (CanShoot()) {
			StartCoroutine(call());
		}
	}

	IEnumerator call () {
		GAW.NewEventArea ("Event:Drone");
		lastShoot = Time.time;
		ChopperAI ai = Instantiate(Prefab).GetComponent<ChopperAI>();
		ai.transform.parent = GameManager.Instance.CurrentStage.transform;
		ai.transform.localScale = Prefab.transform.localScale;

		ai.transform.position = GameManager.Instance.Player.transform.position;
		var localPos = ai.transform.localPosition;
		localPos.y = 0;
		var l = localPos.magnitude;
		// Example: a local position of (1,0,1) has length about 1.41 and is scaled by about 2.12
		// to length 3.
		if (l < 3) {
			localPos *= (3f / l);
		}
		ai.transform.localPosition = localPos;
		// right is the unit direction from the board centre to the chopper, and the defend point
		// lies 1000 units along it and 500 up.
		var right = (ai.transform.position - Board.Current.transform.position).normalized;
		ai.Defend(Board.Current.transform.position + right * 1000f + Vector3.up * 500f, right, time);
		yield break;
	}
}
