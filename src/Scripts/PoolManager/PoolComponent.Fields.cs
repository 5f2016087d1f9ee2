using UnityEngine;

public partial class PoolComponent
{
	public GameObject poolObject;
}
