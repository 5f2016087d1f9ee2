using UnityEngine;

/// <summary>
/// You shot once and have to release, then you can shoot again (Like sniper weapon)
/// </summary>
public class AttackSniperScript : AttackScript
{
    public override void Do(Transform targetTransform, Vector3 target)
    {
        if (!canShoot) return;

        lastShoot = Time.time;
        Vector3 direction = (target - origin.position).normalized;

        // The projectile spawns facing the aim point and is also handed that point as its target.
        SniperWeapon proj = Instantiate(weapon, origin.position, Quaternion.LookRotation(direction)) as SniperWeapon;
        proj.target = target;
    }

}
