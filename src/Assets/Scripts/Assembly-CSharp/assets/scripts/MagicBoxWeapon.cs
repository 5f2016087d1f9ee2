/*
 * A weapon box that equips its weapon and refills ammo for the local picker. A shared static
 * timestamp limits how often pick requests are sent.
 */
using UnityEngine;

public class MagicBoxWeapon : MagicBox
{
	public static float lastPick = -1000f;

	public WeaponID weapon;

	public override void Pick()
	{
		// Pick sets lastPick one second back, so further requests are blocked for 0.5 seconds. For
		// example, a pick at t=10 blocks until t=10.5, and a confirmed Pickup at t=10.2 extends
		// the block to t=11.7.
		if (lastPick + 1.5f < Time.time)
		{
			lastPick = Time.time - 1f;
			NetworkPlayer.Instance.PickMagicBox(this);
		}
	}

	public override void Pickup(Player picker)
	{
		if (Player.Instance == picker)
		{
			lastPick = Time.time;
			Player.Instance.StopRestoreWeapon();
		}
		base.Pickup(picker);
	}

	public override void PickupActual(Player picker)
	{
		if (Player.Instance == picker)
		{
			picker.EquipWeapon(weapon, true);
			picker.firstConfig.Weapon.RefillAmmo();
		}
	}
}
