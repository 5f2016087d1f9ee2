/*
 * When CanShoot allows, Do plays a random call sound and spawns one Prefab under the current stage
 * at the player's position. The spawn is moved to local height zero, shifted one unit along the
 * player's flattened right direction, and kept at least 2.5 local units from the stage origin. The
 * spawned object gets no orders here, and CalledInStage stays set until a game restart clears it.
 */
using System;
using System.Collections;
using UnityEngine;

public class CallSupportJeep : AttackScript {
	public static bool CalledInStage;

	public KAudioClip[] callSounds;

	public override void Do (Transform targetTransform, Vector3 target) {
		if (CanShoot()) {
			callSounds[UnityEngine.Random.Range(0, callSounds.Length)].Play();
			StartCoroutine(call(Prefab));
		}
	}

	public void Start () {
		GameManager.OnGameRestart += () => CalledInStage = false;
	}

	IEnumerator call (GameObject prefab) {
		GAW.NewEventArea ("Event:SupportJeep");
		CalledInStage = true;
		lastShoot = Time.time;
		var ai = Instantiate(prefab);
		ai.transform.parent = GameManager.Instance.CurrentStage.transform;
		ai.transform.localScale = Prefab.transform.localScale;

		ai.transform.position = GameManager.Instance.Player.transform.position;
		var localPos = ai.transform.localPosition;
		localPos.y = 0;
		var right = GameManager.Instance.Player.transform.right.ZeroY().normalized;
		localPos += right;
		var l = localPos.magnitude;
		// Example: a shifted local position of (1,0,0) has length 1 and is scaled by 2.5 to
		// (2.5,0,0).
		if (l < 2.5f) {
			localPos *= (2.5f / l);
		}
		ai.transform.localPosition = localPos;
		yield break;
	}
}
