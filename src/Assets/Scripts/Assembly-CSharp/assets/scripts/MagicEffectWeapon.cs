/*
 * Equips a random weapon from the list for the local player and cancels any pending weapon
 * restore. The empty ServerSide override skips the base reset of NetworkmagicFiller.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagicEffectWeapon : MagicEffect
{
	public List<WeaponID> weapon;

	public override void LocalSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		// Random.Range with integer arguments excludes its upper bound, so every index of the list
		// can be chosen.
		WeaponID id = weapon[Random.Range(0, weapon.Count)];
		Player.Instance.EquipWeapon(id, true);
		Player.Instance.StopRestoreWeapon();
	}

	public override void ServerSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
	}
}
