/*
 * When CanShoot allows, Do spawns a SupportAI mech from Prefab beside the player, kept at least
 * 1.5 local units from the stage origin, and has it defend a point near the board for cooldown.
 * CalledInStage is a static flag that each call sets and that a restart handler, added in Start,
 * clears.
 */
using System.Collections;
using UnityEngine;

public class CallMech : AttackScript {
	public static bool CalledInStage;

	public float cooldown;

	public AudioClip callSound;

	public override void Do (Transform targetTransform, Vector3 target) {
		if (CanShoot()) {
			StartCoroutine(call());
		}
	}

	public void Start () {
		// The flag is static, so every CallMech shares it, and only a game restart clears it.
		GameManager.OnGameRestart += () => CalledInStage = false;
	}

	IEnumerator call () {
		GAW.NewEventArea ("Event:Mech");
		CalledInStage = true;
		lastShoot = Time.time;
		SupportAI ai = Instantiate(Prefab).GetComponent<SupportAI>();
		ai.transform.parent = GameManager.Instance.CurrentStage.transform;
		ai.transform.localScale = Prefab.transform.localScale;

		ai.transform.position = GameManager.Instance.Player.transform.position;
		var localPos = ai.transform.localPosition;
		localPos.y = 0;
		var l = localPos.magnitude;
		// Example: a local distance of 1 is scaled by 1.5; a distance of 2 is left as it is.
		if (l < 1.5f) {
			localPos *= (1.5f / l);
		}
		ai.transform.localPosition = localPos;
		var right = (ai.transform.position - Board.Current.transform.position).normalized;
		// On stage 4 the point is 300/256 (about 1.17) units out with right as the direction;
		// other stages use 900/256 (about 3.52) units and -right.
		if (GameManager.Instance.StageNumber == 4) {
			ai.Defend(Board.Current.transform.position + right * 300f / 256f, right, cooldown);
		} else {
			ai.Defend(Board.Current.transform.position + right * 900f / 256f, -right, cooldown);
		}
		yield break;
	}
}
