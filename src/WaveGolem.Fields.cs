using UnityEngine;
using System.Collections.Generic;

public partial class WaveGolem
{
	public GameObject[] EnemiesPrefab;
	public List<GameObject> Objects;
}
