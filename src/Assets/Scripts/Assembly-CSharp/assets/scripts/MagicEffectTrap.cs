/*
 * Casts a ray from position along direction to the y=0 plane and spawns a trap there. For example,
 * position (0,10,0) with direction (0,-2,1) gives t=5 and the point (0,0,5).
 */
using UnityEngine;

public class MagicEffectTrap : MagicEffect
{
	public override void ServerSide(Player user, Vector3 position, Vector3 direction, GameObject target)
	{
		base.ServerSide(user, position, direction, target);
		float num = Vector3.Dot(-position, Vector3.up) / Vector3.Dot(direction, Vector3.up);
		Vector3 position2 = position + direction * num;
		(Stage.Current as StageMultiplayer).SpawnTrap(position2);
	}
}
