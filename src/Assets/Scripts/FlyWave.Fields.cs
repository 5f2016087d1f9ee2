using UnityEngine;

// Fields of FlyWave and FlyWave.Row that FlyWave uses but no part declared (Particles and EnemiesPosition come from Level).
public partial class FlyWave
{
	public partial class Row
	{
		public GameObject[] EnemiesPrefab = new GameObject[0];
	}

	Vector3 SpawnDir;
}
