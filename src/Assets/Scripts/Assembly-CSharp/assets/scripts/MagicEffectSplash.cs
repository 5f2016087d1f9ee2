/*
 * On every machine except the caster's, shows the screen effect over the main camera.
 */
using UnityEngine;

public class MagicEffectSplash : MagicEffect
{
	public ScreenEffect effect;

	public override void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		ShowEvent(user, null, Target.All);
		if (user != Player.Instance)
		{
			effect.Show(GameManager.Instance.mainCamera);
		}
	}
}
