using UnityEngine;

public partial class MovementScript1
{
	public Vector3 direction;
}
