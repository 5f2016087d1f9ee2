/*
 * On Start, subscribes OnShoot to the attached HoldAttackScript's OnShot event and records whether
 * it has a fire rate. Each shot starts the tween coroutine while ended is true; the coroutine
 * returns at once, in glasses mode or not.
 */
using UnityEngine;
using System.Collections;

public class ShootFOV : MonoBehaviour {
	bool ended = true;

	public AnimationCurve curve;
	public float targetFov;
	public float duration;
	public bool resetOnShot;
	
	bool hasDelay;

	HoldAttackScript hold;

	public void Start() {
		ended = true;
		hold = GetComponent<HoldAttackScript>();
		hold.OnShot += OnShoot;
		hasDelay = hold.fireRate > 0;
	}

	public void OnShoot() {
		if(ended)
			StartCoroutine(tween());
	}

	public IEnumerator tween() {
		if(GameManager.isGlasses)
			yield break;
        yield break;
    }
}
