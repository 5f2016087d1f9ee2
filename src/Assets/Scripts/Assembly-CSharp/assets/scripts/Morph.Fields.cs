using UnityEngine;

public partial class Morph
{
	public GameObject Target;
	public GameObject Particle;
}
