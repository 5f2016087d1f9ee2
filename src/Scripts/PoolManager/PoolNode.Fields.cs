using System.Collections.Generic;
using UnityEngine;

public partial class PoolNode
{
	public GameObject Prefab;
	public List<GameObject> Objects = new List<GameObject>();
}
