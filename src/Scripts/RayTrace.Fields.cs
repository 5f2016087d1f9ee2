using UnityEngine;

public partial class RayTrace
{
	public GameObject plane;
}
