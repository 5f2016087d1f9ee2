/*
 * Base for projectile weapons that clone themselves when fired. Start plays the fire sound once an
 * instance exists. Create clones this component, aims the clone along dir and pushes it with a
 * force of dir × Speed. OnHit places an explosion effect at the collision contact, on the board,
 * or at the projectile's own position. It then plays the explosion sound and hands the hit on to
 * Weapon.OnHit.
 */
using UnityEngine;


public class NormalWeapon : Weapon
{
    public GameObject ExplosionParticle;
    public AudioClip AudioFire;
    public AudioClip ExplosionSound;
    public float FireVolume = 1;
    public float ExplosionVolume = 0.5f;
    public virtual void Start()
    {
        if (AudioFire)
        {
            // Runs in each clone made by Create, so the fire sound plays once per shot.
            Extender.PlayMax(AudioFire, 2, FireVolume);
        }
    }

    public override GameObject Create(Vector3 position, Vector3 dir)
    {
        NormalWeapon newWeapon = (NormalWeapon)Instantiate(this);
        newWeapon.transform.position = position;
        Vector3 ve = dir;
        newWeapon.transform.LookAt(position + ve * 10);
        newWeapon.GetComponent<Rigidbody>().AddForce(ve * Speed);
        return newWeapon.gameObject;
    }

    public override void OnHit(Destroyable hit, Collision collision)
    {
        if (ExplosionParticle != null)
        {
            // The effect is raised 20 units unless the projectile is already above y = 20, in
            // which case no offset is added.
            Vector3 newPos = new Vector3(0, 20, 0);
            if (transform.position.y > 20)
            {
                newPos = Vector2.zero;
            }
            if (collision != null)
            {
               
                // Only the first contact point is used, and the effect faces along that contact's
                // normal.
                PoolManager.Create(ExplosionParticle, collision.contacts[0].point + newPos, Quaternion.LookRotation(collision.contacts[0].normal));
            }
            else if (hit != null && hit.gameObject == Board.Current.gameObject)
            {
                Vector3 hitPosition = transform.position;
                // For board hits without a collision, the effect is dropped to the board's height
                // and turned to face the board's up direction.
                hitPosition.y = Board.Current.transform.position.y;
                PoolManager.Create(ExplosionParticle, hitPosition + newPos, Quaternion.LookRotation(Board.Current.transform.up));
            }
            else
            {
                PoolManager.Create(ExplosionParticle, transform.position + newPos, Quaternion.Inverse(transform.rotation));
            }
        }

		if (ExplosionSound != null) {
			Extender.PlayMax (ExplosionSound, 2, ExplosionVolume);
		}
        base.OnHit(hit, collision);
    }
}
