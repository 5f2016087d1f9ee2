/*
 * Fire moves this weapon onto the target point through DelayFrame.
 */
using UnityEngine;

public class TrailWeapon : Weapon {

    public override void Fire(Transform targetTransform, Vector3 target)
    {
        this.DelayFrame(delegate()
        {
            transform.position = target;
        });
	}
}
