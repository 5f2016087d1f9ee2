/*
 * When CanShoot allows, Do plays one random call sound and spawns a HumanAI for each of Prefab and
 * Prefab2 that is set, the two on opposite sides of the player. Each unit starts at the player's
 * position, is shifted one unit sideways and kept at least 2.5 local units from the stage origin.
 * It then looks at a point 1.5 units from the board along its side and is given two defend points.
 * CalledInStage is static and only a game restart clears it.
 */
using System;
using System.Collections;
using UnityEngine;

public class CallSupport : AttackScript {
	public static bool CalledInStage;

	public KAudioClip[] callSounds;

	public override void Do (Transform targetTransform, Vector3 target) {
		if (CanShoot()) {
			// callSounds needs at least one entry; the integer Random.Range excludes its upper
			// bound, so every index it returns is valid.
			callSounds[UnityEngine.Random.Range(0, callSounds.Length)].Play();
			if (Prefab) {
				StartCoroutine(call(Prefab, true));
			}
			if (Prefab2) {
				StartCoroutine(call(Prefab2, false));
			}
		}
	}

	public void Start () {
		GameManager.OnGameRestart += () => CalledInStage = false;
	}

	IEnumerator call (GameObject prefab, bool left) {
		GAW.NewEventArea ("Event:Support");
		CalledInStage = true;
		lastShoot = Time.time;
		HumanAI ai = Instantiate(prefab).GetComponent<HumanAI>();
		ai.transform.parent = GameManager.Instance.CurrentStage.transform;
		ai.transform.localScale = prefab.transform.localScale;

		ai.transform.position = GameManager.Instance.Player.transform.position;
		var localPos = ai.transform.localPosition;
		localPos.y = 0;
		var right = GameManager.Instance.Player.transform.right.ZeroY().normalized;
		var forward = GameManager.Instance.Player.transform.forward.ZeroY().normalized;
		// Prefab is called with left true, so its unit takes -right, the opposite side from the
		// Prefab2 unit.
		if (left) {
			right = -right;
			forward = -forward;
		}
		localPos += right;
		var l = localPos.magnitude;
		if (l < 2.5f) {
			localPos *= (2.5f / l);
		}
		ai.transform.localPosition = localPos;
		var board = Board.Current.transform;
		var desirableDistance = 1.5f;
		var desirable = ai.transform.position;
		// The side direction is taken into board space, scaled to 1.5, and converted back to a
		// world point on the board.
		var ray = board.TransformPoint(board.InverseTransformDirection(right) * desirableDistance);
		ai.transform.LookAt(ray);
		ai.Defend(new[]
		          {
			          desirable,
			          ray
		          },
		          3f);
		yield break;
	}
}
