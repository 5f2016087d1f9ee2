using UnityEngine;

// Fields of CrosshairMissle that its code uses but no part declared.
public partial class CrosshairMissle
{
	Vector3 originalSize;
}
