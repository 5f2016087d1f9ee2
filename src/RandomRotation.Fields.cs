using UnityEngine;

public partial class RandomRotation
{
	public Vector3 from;
	public Vector3 to;
}
