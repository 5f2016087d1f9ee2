/*
 * Fires a pooled weapon attached to the origin transform, provided canShoot allows it, and records
 * the shot time.
 */
using UnityEngine;

public class AttachedAttackScript : AttackScriptAnimated {
	public override void Do(Transform transformTarget, Vector3 target) {
		if(!canShoot)
			return;

		lastShoot = UnityEngine.Time.time;
		Vector3 toTarget = (target - origin.position).normalized;

        Weapon instance = PoolManager.Create(weapon) as Weapon;
		instance.gameObject.SetActive(true);
		// The parent is set before zeroing the local offsets, so the weapon sits exactly on origin
		// and then moves with it.
		instance.transform.parent = origin;
		instance.transform.localPosition = Vector3.zero;
		instance.transform.localRotation = Quaternion.identity;

		instance.Fire(transformTarget, target);
	}
}
