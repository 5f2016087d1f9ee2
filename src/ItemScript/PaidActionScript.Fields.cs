using UnityEngine;

public partial class PaidActionScript
{
	public GameObject Prefab;
	public GameObject planePrefab;
	public GameObject plane2Prefab;
}
