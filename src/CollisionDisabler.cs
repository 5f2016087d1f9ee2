/*
 * Turns off every collider on this object and its children when it starts, then turns them back on
 * after disableTime seconds, using a coroutine Start.
 */
using UnityEngine;
using System.Collections;

public class CollisionDisabler : MonoBehaviour {
	public float disableTime = .5f;
	
	void Awake() {
	}

	IEnumerator Start() {
		var colliders = GetComponentsInChildren<Collider>();
		foreach(var c in colliders) {
			c.enabled = false;
		}
		yield return new WaitForSeconds(disableTime);
		foreach(var c in colliders) {
			c.enabled = true;
		}
	}
}
