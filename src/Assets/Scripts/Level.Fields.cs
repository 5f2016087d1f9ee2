using UnityEngine;

// Fields of Level that it and its waves use but no part declared.
public partial class Level
{
	public GameObject[] Particles = new GameObject[0];
	public Vector3[] EnemiesPosition;
}
