/*
 * On every client, spawns one prefab per player: goodTactical for the caster and badTactical for
 * everyone else. Each prefab faces that player's position with y set to zero and is destroyed
 * after 3 seconds.
 */
using UnityEngine;

public partial class MagicEffectTacticalTrap : MagicEffect
{
	public override void ClientSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		ShowEvent(user, null, Target.All);
		foreach (NetworkPlayer player in NetworkPlayer.players)
		{
			GameObject prefab = badTactical;
			if (user.network == player)
			{
				prefab = goodTactical;
			}
			GameObject obj = spawn(prefab, player.transform.position.ZeroY());
			Object.Destroy(obj, 3f);
		}
	}

	/// <summary>
	/// The object sits at the stage origin, so using a player's flattened position as its forward
	/// vector turns it toward that player. The prefab's local scale is copied because parenting
	/// changes it.
	/// </summary>
	private GameObject spawn(GameObject prefab, Vector3 direction)
	{
		GameObject gameObject = Object.Instantiate(prefab, base.transform.position, Quaternion.identity);
		gameObject.transform.parent = Stage.Current.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.forward = direction;
		gameObject.transform.localScale = prefab.transform.localScale;
		return gameObject;
	}
}
