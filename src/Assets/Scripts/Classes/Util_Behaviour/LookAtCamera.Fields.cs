using UnityEngine;

// Fields of LookAtCamera that its code uses but no part declared (Up is set in its constructor).
public partial class LookAtCamera
{
	public Vector3 Up;
	public Vector3 Rotate;
}
