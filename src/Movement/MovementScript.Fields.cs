using UnityEngine;

public partial class MovementScript
{
	public Vector3 direction;
	public Vector3 Origin;
}
