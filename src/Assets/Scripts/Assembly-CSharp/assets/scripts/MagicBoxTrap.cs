/*
 * Applies the trap at once instead of flying an item to the picker. The box shrinks over 0.4
 * seconds, spawns a puff when there is no picker or an electric effect when there is one, and is
 * then destroyed.
 */
using UnityEngine;

public partial class MagicBoxTrap : MagicBox
{
	public override void Pickup(Player picker)
	{
		PickupActual(picker);
		if (!picker)
		{
			TweenScale.Begin(center.gameObject, 0.4f, Vector3.zero);
			Object.Instantiate(puffEffect, center.position, Quaternion.identity);
			Object.Destroy(base.gameObject, 0.4f);
		}
		else
		{
			TweenScale.Begin(center.gameObject, 0.4f, Vector3.zero);
			Object.Instantiate(electrickEffect, center.position, Quaternion.identity);
			Object.Destroy(base.gameObject, 0.4f);
		}
	}

	public override void PickupActual(Player picker)
	{
		if (picker == Player.Instance)
		{
			// Firing is blocked for 5 seconds, and only on the victim's own machine.
			Player.Instance.CanFire = false;
			Player.Instance.DelayAction(5f, delegate
			{
				Player.Instance.CanFire = true;
			});
			GameObject gameObject = Object.Instantiate(uiEffect);
			// Parenting after instantiation keeps the world transform, so the prefab's local
			// position, scale and rotation are copied to place the effect relative to the player.
			gameObject.transform.parent = Player.Instance.transform;
			gameObject.transform.localPosition = uiEffect.transform.localPosition;
			gameObject.transform.localScale = uiEffect.transform.localScale;
			gameObject.transform.localRotation = uiEffect.transform.localRotation;
		}
	}
}
