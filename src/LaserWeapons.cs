/*
 * SplitWeapon holds a laser prefab and a Destroyable; its OnHit only calls the base handler.
 */
using UnityEngine;

public class SplitWeapon : Weapon
{

    public LaserWeapon Prefab;
    public Destroyable Last;
    public override void OnHit(Destroyable hit, Collision collision) {
        base.OnHit(hit, collision);
    }


}
