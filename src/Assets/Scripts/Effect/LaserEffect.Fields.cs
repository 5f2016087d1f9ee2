using UnityEngine;

// Fields of LaserEffect that its code uses but no part declared.
public partial class LaserEffect
{
	public GameObject Effect;
}
