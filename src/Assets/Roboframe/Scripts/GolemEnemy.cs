/*
 * Makes a golem that has not got up immune to everything except artillery bombs; such hits only
 * play a one-frame hit animation.
 */
using UnityEngine;

public class GolemEnemy : Enemy
{

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        var beforeDmg = weapon.Damage;

        if (!(weapon is ArtilleryBomb) && !(creature as Golem).gotUp)
        {
            weapon.Damage = 0;
            creature.animator.SetInteger("Hit", 1);
            Extender.DelayFrame(this, () =>
            {
                creature.animator.SetInteger("Hit", 0);
            });
        }
        base.OnHit(weapon, collision, destroy);
        // Restores the damage value, because the weapon object is shared beyond this hit.
        weapon.Damage = beforeDmg;
    }
}
