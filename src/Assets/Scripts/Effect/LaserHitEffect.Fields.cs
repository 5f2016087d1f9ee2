using UnityEngine;

// Fields of LaserHitEffect that its code uses but no part declared.
public partial class LaserHitEffect
{
	Vector3 originalScale;
}
