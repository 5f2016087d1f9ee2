/*
 * A flying enemy that, when killed, either disappears at once or, by chance, goes into a spinning
 * crash that explodes once it touches ground. Death is registered as a death handler in Awake. The
 * dying flag it sets drives the crash forces in FixedUpdate and arms the ground check in
 * OnTriggerStay and OnCollisionStay. The player can also pick it up and throw it: GotPickedUp
 * attaches a temporary Weapon and AreaOfDamage, and GotThrown removes them and re-enables the AI
 * after 1.2 seconds.
 */
using UnityEngine;
using System.Collections;

public class AirFighter : Creature, IThrowable
{
	public GameObject Shadow;
	public GameObject ExplosionParticle;
	public GameObject throwExplosionParticle;
	public AudioClip explosionSound;
	/// <summary>
	/// Set by Death; turns on the crash forces and the ground-contact explosion check.
	/// </summary>
	private bool dying = false;
	private Rigidbody rigid;
	/// <summary>
	/// Makes the ground explosion happen only once, even though stay callbacks fire every physics
	/// step.
	/// </summary>
	private bool exploded = false;
	public float explosionDamage = 2;
	public float explosionForce = 6000;
	public float explosionRadius = 2;
	
	public override void Awake()
	{
		base.Awake();
		AddDeathHandle(Death, 0);
	}
	
	public bool Death(Weapon w, Collision c)
	{
		// With no weapon, or a weapon that has AreaOfDamage, the crash uses Chance(20); any other
		// weapon uses Chance(80).
		var def = true;
		if (w != null)
			def = w.GetComponent<AreaOfDamage>() != null;

		var explode = false;
		if (def)
		{
			explode = Randomer.Chance(20);
		}
		else
		{
			explode = Randomer.Chance(80);
		}

		if (explode)
		{
			// Clears the regular death particle, because a crashing fighter spawns
			// ExplosionParticle on ground contact instead.
			dest.DieParticle = null;
			var pos = Board.Current.transform.position;
			
			rigid = GetComponent<Rigidbody>();
			rigid.useGravity = true;
			rigid.drag = 0;
			rigid.angularDrag = 0;
			
			rigid.AddExplosionForce(100, transform.position, 0, 0.5f);
			dying = true;
		}
		else
		{
			Destroy(gameObject);
		}
		return true;
	}
	
	public void Update()
	{
		if (Shadow)
		{
			if (transform.position.y > Board.Current.transform.position.y)
			{
				Shadow.SetActive(true);
			}
		}
	}
	
	public void FixedUpdate()
	{
		if (dying)
		{
			// Pushes toward the board's centre, but within 0.6 board-local units the push is
			// reversed, so the wreck drifts around the centre instead of settling on it.
			var dir = (Board.Current.transform.position - transform.position).normalized;
			var lp = Board.Current.transform.InverseTransformPoint(transform.position);
			if (lp.magnitude < 0.6f)
			{
				dir = -dir;
			}
			// Constant lift partly offsets gravity while forward thrust and roll torque make the
			// fall spin.
			rigid.AddForce(0, 12, 0);
			rigid.AddRelativeForce(0, 0, 2.5f);
			rigid.AddRelativeTorque(0, 0, 30);
			rigid.AddForce(dir * 2.5f);
		}
	}
	
	public void OnTriggerStay(Collider other)
	{
		if (dying && !exploded)
		{
			if (other.gameObject.layer == LayerMask.NameToLayer("Ground"))
			{
				// Set before the delayed call so contacts during the waiting frame cannot queue a
				// second explosion.
				exploded = true;
				this.DelayFrame(() =>
				{
					Instantiate(ExplosionParticle, transform.position, Quaternion.identity);
					Destroy(gameObject);
				});
			}
		}
	}
	
	public void OnCollisionStay(Collision other)
	{
		// Solid collisions go through the same ground check as trigger contacts.
		OnTriggerStay(other.collider);
	}
	
	#region Creature starters
	public override IEnumerator LookAt(Transform target)
	{
		yield return 0;
		while (target != null)
		{
			Quaternion rotation = Quaternion.LookRotation(target.position - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
			yield return 0;
		}
	}
	
	public override IEnumerator LookAt(Vector3 target)
	{
		yield return 0;
		while (gameObject)
		{
			Quaternion rotation = Quaternion.LookRotation(target - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
			yield return 0;
		}
	}
	#endregion

	public void GotPickedUp()
	{
		ai.enabled = false;
		var w = GetComponent<Weapon>();
		// The components are built only when no Weapon exists yet, so being picked up twice does
		// not stack them.
		if (w == null)
		{
			w = gameObject.AddComponent<Weapon>();
			w.Damage = 1;
			w.Side = Side.Good;
			w.DestroyOnHit = true;
			w.Accuracy = 100;

			var a = gameObject.AddComponent<AreaOfDamage>();
			a.Damage = explosionDamage;
			a.force = explosionForce;
			a.shouldExplode = true;
			a.Radius = explosionRadius;
			
			// Any hit while thrown kills the fighter using the throw explosion particle.
			w.hitHandler.AddHandle((d, c) =>
				{
					dest.DieParticle = throwExplosionParticle;
					dest.Kill();
					return false;
				});
		}
	}
	
	public void GotThrown()
	{
		var delay = 1.2f;
		StartCoroutine(TurnOnAIAfterDelay(delay));
		StartCoroutine(LoseControl(delay));
	}
	
	public float GetForceForThrow()
	{
		return 5000;
	}

	IEnumerator TurnOnAIAfterDelay(float delayTime)
	{
		float time = 0;
		while (time < delayTime)
		{
			time += Time.deltaTime;
			yield return 0;
		}
		ai.enabled = true;
		gameObject.DestroyComponent<AreaOfDamage>();
		gameObject.DestroyComponent<Weapon>();
	}

	IEnumerator LoseControl(float delayTime)
	{
		float time = 0;
		while (time < delayTime)
		{
			time += Time.deltaTime;
			// Spins around the local x axis at 10000 degrees per second for the whole delay.
			transform.Rotate(Vector3.right * 10000 * Time.deltaTime);
			yield return 0;
		}
	}
}
