/*
 * At the start of a hold, refreshes the crosshair target and fires each attack that can shoot
 * once, all at the same target; release is ignored.
 */
using UnityEngine;

/// <summary>
/// Launch the attacks once on the first hold
/// </summary>
public class LauncherAttackScript : HoldAttackScript
{

    public float force = 10;

    public override void HoldHandle(Transform target, Vector3 point)
    {
        if (FirstHold())
        {
            bool firstDo = false;

            for (int i = 0; i < Attacks.Length; i++)
            {
                if (!Attacks[i].canShoot)
                    continue;

                // If no round is left and no reload is possible, the volley ends; an attack that
                // cannot shoot is only skipped.
                if (!TakeAmmoReload())
                    return;

                AttackScript atk = Attacks[i];

                if (!firstDo)
                {
                    // The target is refreshed and passed through OnFire once before the first
                    // shot, and every attack then uses that target and point.
                    Player.Instance.crosshair.UpdateTarget();
                    Player.Instance.crosshair.OnFire(ref target, ref point);
                    firstDo = true;
                }

                GAW.NewEventArea("Event:Launcher");
                atk.Do(target, point);

                atk.lastShoot = Time.time;
            }
        }
    }

    public override void ReleaseHandle()
    {
    }
}
