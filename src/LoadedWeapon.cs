/*
 * A weapon that charges and then burns. Fire keeps the collider off for LoadingTime, turns it on
 * for FireTime, then turns it off and stops the particles. The object is destroyed one second
 * after both phases. While the collider is on, OnTriggerEnter deals a full Damage hit to a live
 * Destroyable on another side. OnTriggerStay drains DamagePerSecond per fixed step, calling OnHit
 * instead once that would use up the remaining HP.
 */
using UnityEngine;

public class LoadedWeapon : Weapon {
	public float LoadingTime = 1f;
	public float FireTime = 5f;
	public float DamagePerSecond = 10f;
	public ParticleSystem particle;

	/// <summary>
	/// Starts far in the past so the first qualifying trigger always passes the two-second check in
	/// OnTriggerEnter.
	/// </summary>
	private float lastTriggerEnter = -100f;

	public override void Fire(Transform targetTransform, Vector3 target) {
        Destroy(gameObject, LoadingTime + FireTime + 1f);
		Target = targetTransform;
		GetComponent<Collider>().enabled = false;

        Extender.DelayAction(this, LoadingTime, () => {
			GetComponent<Collider>().enabled = true;
			Extender.DelayAction(this, FireTime, () => {
				GetComponent<Collider>().enabled = false;
				if (!particle) {
					particle = GetComponent<ParticleSystem>();
				}
				if (particle) {
					particle.Stop(true);
				}
			});
		});
	}

	public void OnTriggerEnter(Collider colider) {
		if (Time.time - lastTriggerEnter < 2)
			return;
		var component = Destroyable.GetDestroyable(colider.gameObject);
		if (component && !component.dead && component.side != Side) {
			lastTriggerEnter = Time.time;
			component.TakeDamage(this, Damage, null, true);
		}
	}

	public void OnTriggerStay(Collider colider) {
		var com = Destroyable.GetDestroyable(colider.gameObject);
		if (com && !com.dead && com.side != Side) {
			var val = DamagePerSecond * Time.fixedDeltaTime;
			if (val >= com.HP) {
				com.OnHit(this, null, true);
			}
			else {
				com.HP -= val;
			}
		}
	}

	public override void OnHit(Destroyable hit, Collision collision) {
		hitHandler.Handler(hit, collision);

		if (DestroyOnHit) {
            PoolManager.Recycle(gameObject, true);
		}
	}
}
