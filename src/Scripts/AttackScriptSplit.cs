using UnityEngine;

/// <summary>
/// attack script that extends burst attack script, attempts to create 3 or 5 shots rather than one shot at a set time.
/// </summary>
public class AttackScriptSplit : AttackScriptBrustAnimatedMuzzleManual
{
    /// <summary>
    /// chance that 4 side shots will be added to the center, otherwise 2 added to the center.
    /// </summary>
    public float chance5ways = 50;

    /// <summary>
    /// overridden do function that adds additional gun shots, does draw from burst fire functions.
    /// </summary>
    /// <param name="transformTarget">transform to target</param>
    /// <param name="target">location to fire too</param>
    /// <param name="direction">direction fired (may be ignored depending on weapon used)</param>
    public override void Do(Transform transformTarget, Vector3 target, Vector3 direction)
    {
        // The side shots below are made directly, so they skip the canShoot check and do not raise
        // shotEvent.
        base.Do(transformTarget, target, direction);
        if (Randomer.Chance(chance5ways))
        {
            // Yaw turns about world Y: ±10 and ±20 degrees around the centre shot here, ±15 in the
            // three-way case.
            CreateAndShotBullet(transformTarget, target, Quaternion.Euler(0, -10, 0) * direction);
            CreateAndShotBullet(transformTarget, target, Quaternion.Euler(0, 10, 0) * direction);
            CreateAndShotBullet(transformTarget, target, Quaternion.Euler(0, -20, 0) * direction);
            CreateAndShotBullet(transformTarget, target, Quaternion.Euler(0, 20, 0) * direction);
        }
        else
        {
            CreateAndShotBullet(transformTarget, target, Quaternion.Euler(0, 15, 0) * direction);
            CreateAndShotBullet(transformTarget, target, Quaternion.Euler(0, -15, 0) * direction);
        }
    }
}
