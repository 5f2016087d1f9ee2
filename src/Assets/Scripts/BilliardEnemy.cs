/*
 * Handles hits through the base enemy logic with the weapon's damage set to zero, then restores
 * it.
 */
using UnityEngine;

public class BilliardEnemy : Enemy
{
	public bool Opened;

	public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
	{
		var dam = weapon.Damage;
		weapon.Damage = 0;
		base.OnHit(weapon, collision, destroy);
		weapon.Damage = dam;
	}
}
