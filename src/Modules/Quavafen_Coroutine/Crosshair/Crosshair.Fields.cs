using UnityEngine;

// Fields of Crosshair that it, its subclasses and the player use but no part declared.
public partial class Crosshair
{
	public static GameObject Target;
	public static GameObject PickTarget;
	public static Vector3 TargetPoint;
}
