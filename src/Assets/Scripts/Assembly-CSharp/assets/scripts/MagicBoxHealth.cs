/*
 * Restores health to the local picker, capped at FullHP. For example, with HP 90, FullHP 100 and
 * health 40, the result is 100.
 */
using UnityEngine;

public class MagicBoxHealth : MagicBox
{
	public float health = 40f;

	public override void Pick()
	{
		NetworkPlayer.Instance.PickMagicBox(this);
	}

	public override void PickupActual(Player picker)
	{
		if (picker == Player.Instance)
		{
			Player.Instance.HP += health;
			Player.Instance.HP = Mathf.Min(Player.Instance.HP, Player.Instance.FullHP);
		}
	}
}
