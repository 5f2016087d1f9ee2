using UnityEngine;

// Fields of CreateDelay that its code uses but no part declared.
public partial class CreateDelay
{
	public GameObject Prefab;
}
