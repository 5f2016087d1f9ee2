/*
 * Enemy that only takes damage from weapons carrying an EMP component. Other weapons have their
 * Damage set to zero for the base hit and restored afterward.
 */
using UnityEngine;


public class EmpEnemy : Enemy
{
    public override void OnHit( Weapon weapon , Collision collision , bool destroy = true )
    {
        float damaege = weapon.Damage;
        if( weapon.GetComponent < EMP >() == null )
            weapon.Damage = 0;
        base.OnHit( weapon , collision , destroy );
        weapon.Damage = damaege;
    }
}
