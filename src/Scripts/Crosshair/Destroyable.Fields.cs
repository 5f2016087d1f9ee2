using UnityEngine;

// Fields of Destroyable that its own code reads (OnDeath, OnHit) but no part declared.
public partial class Destroyable
{
	public GameObject DieParticle;
	public GameObject HitParticle;
}
