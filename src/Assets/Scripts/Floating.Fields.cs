using UnityEngine;

// Fields of Floating that its code uses but no part declared.
public partial class Floating
{
	public Vector3 RandomForceMin;
	public Vector3 RandomForceMax;
}
