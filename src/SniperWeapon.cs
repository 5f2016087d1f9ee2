/*
 * Handles a sniper shot that lands instantly: Start moves the object to target, and Hit applies
 * the shot to a single collider.
 */
using UnityEngine;
public class SniperWeapon : Weapon
{
    public Vector3 target;

    public AudioClip headshotSound;
    public void Start()
    {
        transform.position = target;
    }
    public override void Hit(Destroyable dest, Collider clr, Collision cls)
    {
        // The guards run in order: missing or same-side targets, then disabled, dead or zero-HP
        // targets, then a disabled weapon or a collider on the ragdollMask layer.
        if (!dest || dest.side == Side)
        {
            return;
        }


        if (!dest.enabled || dest.dead || dest.HP <= 0)
        {
            return;
        }

        
        if (!enabled||clr.gameObject.layer == ragdollMask)
        {
            return;
        }

		if (clr.gameObject.GetComponent<HeadshotCollider> ()) {
			Extender.Play (headshotSound);
			// A headshot doubles Damage only while the hit events run; for example, 50 becomes 100
			// and then goes back to 50.
			Damage *= 2;
		}
        dest.CollisionEvent.Invoke(clr, cls);
        OnHit(dest, cls);
        dest.OnHit(this, cls, true);

		if (clr.gameObject.GetComponent<HeadshotCollider> ()) {
			Damage /= 2;
		}

    }
}
