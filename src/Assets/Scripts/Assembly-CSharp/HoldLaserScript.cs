/*
 * Fires every attack on each Hold call once the first attack's cooldown has passed, taking one
 * round per attack and passing the aim through the crosshair before each shot.
 */
using UnityEngine;

public class HoldLaserScript : HoldAttackScript
{
    public override void HoldHandle(Transform target, Vector3 point)
    {
        for (int i = 0; i < Attacks.Length; i++)
        {
            AttackScript atk = Attacks[i];
            // Only Attacks[0].lastShoot is read, so all attacks share the first attack's cooldown.
            if (!canShootLaser())
                continue;

            if (!TakeAmmoReload())
                return;

            Player.Instance.crosshair.OnFire(ref target, ref point);

            atk.Do(target, point);
        }
    }
    bool canShootLaser() { return Attacks[0].lastShoot + attackCooldown <= Time.time; }
}
