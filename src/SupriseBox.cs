/*
 * A Destroyable box carrying a prize weapon ID. Start turns its child colliders off for one second
 * and schedules destroyEffect after DestroyTime. If the box is still alive by then, destroyEffect
 * enables the grid effect, spawns the destroy particle and removes the box a second later.
 */
using System.Collections;
using UnityEngine;

public class SupriseBox : Destroyable {
	public WeaponID Prize;
	public GridEffectNew gridOut;
	public float DestroyTime = 7f;

	public override void OnDeath() {
		base.OnDeath();
	}

	public void destroyEffect() {
		if (dead)
			return;
		gridOut.enabled = true;
		Instantiate(destroyParticle, transform.position, Quaternion.identity);
		Destroy(gameObject, 1f);
	}

	public IEnumerator Start() {
		Collider[] cls = GetComponentsInChildren<Collider>();
		cls.Foreach(c => c.enabled = false);
		Extender.DelayAction(this, DestroyTime, destroyEffect);
		yield return new WaitForSeconds(1);
		cls.Foreach(c => c.enabled = true);
	}
}
