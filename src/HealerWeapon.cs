/*
 * Healing area weapon whose trigger collider turns on after LoadingTime and off after a further
 * HealingTime. Living Destroyables on the same side get a Damage burst on entry and a steady
 * per-second heal while inside, with HP capped at FullHP.
 */
using UnityEngine;

public class HealerWeapon : Weapon {
	public float LoadingTime = 1f;
	public float HealingTime = 5f;
	public float HealingPerSecond = 10f;

	private float lastTriggerEnter = -100f;

	public override void Fire(Transform targetTransform, Vector3 target) {
        // The lifetime covers both phases plus one spare second. With the defaults this is 1+5+1 =
        // 7s.
        Destroy(gameObject, LoadingTime + HealingTime + 1f);
		Target = targetTransform;
		GetComponent<Collider>().enabled = false;

		Extender.DelayAction(this, LoadingTime, () => {
			GetComponent<Collider>().enabled = true;
			Extender.DelayAction(this, HealingTime, () => {
				GetComponent<Collider>().enabled = false;
				var ps = GetComponent<ParticleSystem>();
				if(ps) {
					ps.Stop(true);
				}
			});
		});
	}

	public void OnTriggerEnter(Collider colider) {
		// Entry bursts are limited to one every two seconds across all colliders. The -100 start
		// value lets the first burst through.
		if (Time.time - lastTriggerEnter < 2)
			return;
		var component = Destroyable.GetDestroyable(colider.gameObject);

		if (component && !component.dead && component.side == Side) {
			lastTriggerEnter = Time.time;
			component.HP = Mathf.Min(component.FullHP, component.HP + Damage);
		}
	}

	public void OnTriggerStay(Collider colider) {
		var component = Destroyable.GetDestroyable(colider.gameObject);
		if (component && !component.dead && component.side == Side) {
			// OnTriggerStay runs on physics steps, so fixedDeltaTime turns the per-second rate
			// into a per-step amount.
			float val = HealingPerSecond * Time.fixedDeltaTime;
			component.HP = Mathf.Min(component.FullHP, component.HP + val);
		}
	}

	public override void OnHit(Destroyable hit, Collision collision) {
		hitHandler.Handler(hit, collision);

		if(DestroyOnHit) {
            PoolManager.Recycle(gameObject, true);
		}
	}
}
