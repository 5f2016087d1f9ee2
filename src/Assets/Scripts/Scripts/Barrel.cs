/*
 * A breakable barrel that tints toward red as its HP falls and plays a warning sound once below
 * 60% HP. On death it turns its child rigidbodies into loose pieces: they grow, throw, and are
 * blown apart by an explosion. Its own collider is disabled and its shadow fades out and is
 * removed.
 */
using UnityEngine;

public class Barrel : Breakable
{
	bool watchOut = true;
	public AudioClip WatchOutSound;
	public AudioClip BreakBoxes;

	public void TurnOnRigids()
	{
		Extender.Play(BreakBoxes, 1f, 0.2f, 1f);
		var rigids = GetComponentsInChildren<Rigidbody>();
		foreach (var r in rigids)
		{
			r.isKinematic = false;
			r.velocity = Vector3.zero;
			r.angularVelocity = Vector3.zero;
			r.gameObject.SetActive(false);
			r.gameObject.SetActive(true);
		}
		foreach (var r in rigids)
		{
			iTween.ScaleBy(r.gameObject, new Vector3(1.3f, 1.3f, 1.3f), 2f);
			var trh = r.GetComponent<Thrower>();
			if (trh)
			{
				trh.enabled = true;
			}
			r.isKinematic = false;
			r.velocity = Vector3.zero;
			r.angularVelocity = Vector3.zero;
			r.gameObject.SetActive(false);
			r.gameObject.SetActive(true);
		}
		if (GetComponent<Collider>())
		{
			GetComponent<Collider>().enabled = false;
		}
		if (Shadow)
		{
			StartCoroutine(Extender.Fade(Shadow, 0.5f, 1, 0, true, false, () => Destroy(Shadow)));
		}
	}

	public override void OnDeath()
	{
		TurnOnRigids();
		var rigids = GetComponentsInChildren<Rigidbody>();
		foreach (var r in rigids)
		{
			// Explosion force has no effect on kinematic bodies, so this must come after
			// TurnOnRigids has cleared isKinematic.
			r.AddExplosionForce(100000f, transform.position, 1000f);
		}
		base.OnDeath();
	}

	public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
	{
		if (weapon != null)
		{
			// The hit is reported before the laser and death checks, so those hits are still
			// recorded even though they do no damage.
			Grader.ReportHit(this, this, weapon);
		}
		if (weapon is LaserWeapon || dead)
		{
			return;
		}
		base.OnHit(weapon, collision, destroy);
		
		iTween.Stop(gameObject);
		// The green and blue channels are subtracted in proportion to HP lost. At half HP this
		// gives (1, 0.5, 0.5); at zero HP it gives pure red.
		var rnd = Color.white - new Color(0/255f, 255/255f, 255/255f, 0) * (1 - HP / FullHP);
		rnd.a = 1;
		iTween.ColorTo(gameObject, rnd, 0.2f);
		// The watchOut flag limits the warning to the first hit that takes HP below 60%.
		if ((HP / FullHP) < 0.6f && watchOut)
		{
			watchOut = false;
			Extender.Play(WatchOutSound, 1f, 0f, 1f);
		}
	}
}
