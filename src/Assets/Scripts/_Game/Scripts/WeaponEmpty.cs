/*
 * Fire only records the target and copies Origin's rotation.
 */
using UnityEngine;

public class WeaponEmpty : Weapon {

	public override void Fire(Transform targetTransform, Vector3 target) {
		Target = targetTransform;
		transform.rotation = Origin.rotation;
	}
}
