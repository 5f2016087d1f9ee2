using UnityEngine;

// Fields of Destroyable that its own code and its subclasses read but no part declared.
public partial class Destroyable
{
	public GameObject DieParticle;
	public GameObject HitParticle;
	public GameObject destroyParticle;
	public GameObject dynamicCollider;
	public GameObject ScreenBigEffect;
	public GameObject[] destroyOnDeath = new GameObject[0];
	public GameObject gridOutObject;
}
