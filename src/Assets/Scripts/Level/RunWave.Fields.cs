using System.Collections.Generic;
using UnityEngine;

public partial class RunWave
{
	public partial class Row
	{
		public GameObject[] EnemiesPrefab = new GameObject[0];
		public List<GameObject> Objects;
	}

	Vector3 SpawnDir;
	static Vector3 lastPosition;
}
