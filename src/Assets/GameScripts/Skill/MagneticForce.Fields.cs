using System.Collections.Generic;
using UnityEngine;

public partial class MagneticForce
{
	public GameObject _glowingExplosion;

	private GameObject[] _objects;
	private List<Vector3> _randomDirection;
}
