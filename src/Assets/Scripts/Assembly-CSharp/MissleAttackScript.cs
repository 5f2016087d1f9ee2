/*
 * Spawns a homing missile facing the aim point, gives it a creature to follow, and reports the
 * shot through shotEvent.
 */
using UnityEngine;

/// <summary>
/// Send a missile that trace player aim
/// </summary>
public class MissleAttackScript : AttackScript
{
    public override void Do(Transform transformTarget, Vector3 target, Vector3 direction)
    {
        if (!canShoot) return;

        lastShoot = Time.time;
        Vector3 targetPosition = target;
        Vector3 tmpDirection = (targetPosition - origin.position).normalized;

        Weapon proj = GameObject.Instantiate(weapon, origin.position, Quaternion.LookRotation(tmpDirection));
        // The homing target is the center of the Creature found above the given transform. With no
        // transform, it is the crosshair's target when that target is an Enemy; otherwise it is
        // not assigned here.
        HommingMissle hom = proj.GetComponent<HommingMissle>();

        // Align to target
        if (transformTarget)
        {
            Creature creature = transformTarget.GetComponentInParent<Creature>();
            if (creature)
                hom.target = creature.center.transform;
        }
        else if (Crosshair.TargetEnemy && Crosshair.TargetEnemy as Enemy)
            hom.target = (Crosshair.TargetEnemy as Enemy).creature.center.transform;

        if (shotEvent != null)
        {
            // Listeners receive this attack, the missile, the chosen homing target, the aim point
            // and the direction passed in.
            shotEvent(this, proj, hom.target, target, direction);
        }
    }
}
