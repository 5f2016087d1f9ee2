/*
 * Forwards collisions to the base class and also spawns the player-weapon effect wherever a
 * Good-side weapon enters the trigger.
 */
using UnityEngine;

public class ShieldPasser : CollisionPasser
{
    public ParticleSystem _generatorEffect;
    public ParticleSystem _playerWeaponEffect;

    public override void OnParticleCollision(GameObject particle)
    {
        base.OnParticleCollision(particle);
    }

    public override void OnTriggerEnter(Collider collision)
    {
        base.OnTriggerEnter(collision);
        Weapon weapon = collision.GetComponent<Weapon>();
        if (weapon && weapon.Side == Side.Good)
        {
            // Rotated with LookRotation of the negated forward, so the effect faces against the
            // weapon's forward axis, at the point where the weapon entered.
            Instantiate(_playerWeaponEffect, collision.transform.position, Quaternion.LookRotation(-weapon.transform.forward));
        }
        else if (weapon && weapon.Side == Side.Bad)
        {
        }
    }

    public override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
    }
}
