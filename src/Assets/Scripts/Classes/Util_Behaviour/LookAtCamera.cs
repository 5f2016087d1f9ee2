/*
 * Each late update, turns the object toward the player, keeping its own height when ZeroY is set,
 * then applies the Rotate offset.
 */
using UnityEngine;

public partial class LookAtCamera : MonoBehaviour 
{
	public bool ZeroY;

	public LookAtCamera()
	{
		Up = Vector3.up;
	}

	void LateUpdate()
	{
		var plateformPos = Player.Instance.transform.position;

		if (ZeroY)
			plateformPos.y = transform.position.y;

		transform.LookAt(plateformPos, Up);

		transform.Rotate(this.Rotate);
	}
}
