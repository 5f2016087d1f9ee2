using UnityEngine;

public partial class WeaponGravity
{
	public GameObject gravityParticle;
	public Vector3 gravityParticlePosition;

	private GameObject gravityInstance;
	private Vector3 objectOriginalPosition;
}
