/*
 * Handles a particle-based weapon's hits without calling NormalWeapon.OnHit. The hit is first
 * passed to hitHandler. The explosion effect is then placed using the same three cases as
 * NormalWeapon, but without the 20-unit raise, and the explosion sound is played through
 * Extender.Play. Start only caches the ParticleSystem.
 */
using UnityEngine;

public class ParticleWeapon : NormalWeapon
{

    ParticleSystem partSystem;
    public virtual void Start()
    {
        partSystem = GetComponent<ParticleSystem>();
    }
    
    public void Update()
    {

    }

    public override void OnHit(Destroyable hit, Collision collision)
    {
   // The hit goes to hitHandler before any effect spawns.
   hitHandler.Handler(hit, collision);

        if (ExplosionParticle != null)
            {
            if (collision != null)
            {
                PoolManager.Create(ExplosionParticle, collision.contacts[0].point, Quaternion.LookRotation(collision.contacts[0].normal));
            }
            else if(hit!=null && hit.gameObject == Board.Current.gameObject)
            {
                Vector3 hitPosition = transform.position;
                hitPosition.y = Board.Current.transform.position.y;
                PoolManager.Create(ExplosionParticle, hitPosition, Quaternion.LookRotation(Board.Current.transform.up));
            }
            else
            {
                PoolManager.Create(ExplosionParticle, transform.position, Quaternion.Inverse(transform.rotation));
            }
        } if (ExplosionSound != null)
        {
            // The sound is played through Extender.Play rather than PlayMax.
            Extender.Play(ExplosionSound, ExplosionVolume, 0);
        }
    }

}
