using UnityEngine;

public partial class TestEasing
{
	Vector3 start;
	Vector3 end;
}
