/*
 * A projectile or hit body. Fire sends it toward a target with optional scatter. Trigger and
 * collision events go through Hit, which filters targets before calling this weapon's OnHit and
 * then the target's OnHit. OnHit runs the hit handlers, then disables the weapon at once or on the
 * next Update when HitMultiple is set. Disable recycles it to the pool if DestroyOnHit is set.
 */
using UnityEngine;

public class Weapon : MonoBehaviour {
	public float Accuracy = 100;

	public bool DestroyOnHit = true;

	public float Damage;

	public float Speed;

	public Side Side;

	public bool HitMultiple = false;

	public SmartEventList<Destroyable, Collision> hitHandler;


	[HideInInspector]
	public Transform Target;

	[HideInInspector]
	public Transform Origin;

	protected bool disableNext = false;

	[HideInInspector]
	public int ragdollMask = 0;

	public void Awake() {
        hitHandler = new SmartEventList<Destroyable, Collision>();
        gameObject.EnableRenderers();
        ragdollMask = LayerMask.NameToLayer("Ragdoll");
    }

    public virtual void Fire(Transform targetTransform, Vector3 target) {
		Target = targetTransform;

		Rigidbody body = GetComponent<Rigidbody>(); 
		body.velocity = Vector3.zero;
		Vector3 force = transform.forward * Speed; 
		force = (target - transform.position).normalized * Speed;
		// Below 100 accuracy the direction becomes transform.forward with random pitch and yaw of
		// up to 10 × (1 - Accuracy/100) degrees. Accuracy 70 gives ±3°.
		if (Accuracy < 100) {
			float angle = 10f * (1f - Accuracy / 100f);
			Vector3 rotateVector = Quaternion.Euler(Random.Range(-angle, angle), 0, 0) * transform.forward;
			rotateVector = Quaternion.Euler(0, Random.Range(-angle, angle), 0) * rotateVector;
			force = rotateVector * Speed;
		}
		// The added velocity is force / mass × 0.02; Speed 50 on a mass of 1 gives 1.
		body.velocity += (force / body.mass * 0.02f);
	}


	public virtual void OnTriggerEnter(Collider cldr) {
		Hit(Destroyable.GetDestroyable(cldr.gameObject), cldr, null);
	}

	public virtual void OnCollisionEnter(Collision collision) {
		Hit(Destroyable.GetDestroyable(collision.gameObject), collision.collider, collision);
	}

    /// <summary>
    /// Skips missing, disabled, dead or zero-HP targets, a disabled weapon, the ragdoll layer and
    /// targets that refuse this weapon. Cls is null for trigger hits.
    /// </summary>
    public virtual void Hit(Destroyable dest, Collider clr, Collision cls) {
        if (!dest) { 
            return;
        }
        if (!dest.enabled || dest.dead || dest.HP <= 0) return;
        if (!enabled || clr.gameObject.layer == ragdollMask) return;

        if (dest.IsCollideable(this) == false) return;

        dest.CollisionEvent.Invoke(clr, cls);

        OnHit(dest, cls);
        dest.OnHit(this, cls);
    }

	public virtual GameObject Create(Vector3 position, Vector3 dir) {
		return null;
	}


	public virtual void Disable() {
		disableNext = false;
		enabled = false; 
        GetComponent<Collider>().enabled = false;
        if (DestroyOnHit) {
            PoolManager.Recycle(gameObject, true);
        }
    }

	public void Update () {
		if (disableNext) Disable();
	}

	public virtual void OnHit(Destroyable hit, Collision collision) {
		hitHandler.Handler(hit, collision);
		// Deferring the disable keeps the weapon enabled, so further contacts in the same step can
		// still hit.
		if (HitMultiple) {
            disableNext = true;
        }else{
            Disable();
        }
	}
}
