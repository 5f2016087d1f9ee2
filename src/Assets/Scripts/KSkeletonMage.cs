/*
 * Skeleton mage creature that dies as a physics ragdoll. Hit events record where the weapon
 * struck, and the death routine blasts every child Rigidbody away from that point. It then fades
 * out through GridOut and destroys itself. Grenades, laser and sniper weapons throw the ragdoll
 * twice as hard as other weapons.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using EntityEnums;
using ConstructorEnums;
using UnityEngine.AI;

public class KSkeletonMage : Creature
{
	Vector3 lastHitPosition;
	public Transform AnimatorRoot;
	public AudioClip GrenadeHit;
	public override void Awake()
	{
		base.Awake();
		// Hits arriving after death are ignored, and grenades also play a sound and use hit
		// animation type 2.
		dest.HitEvent = delegate (Weapon w, Collision c) {
			if (dest.dead)
			{
				return;
			}
			lastHitPosition = w.transform.position;
			if (w is Granade)
			{
				Extender.Play(GrenadeHit);
				StartCoroutine(Hit(w.transform.position, w.Damage, 2));
			}
			else
			{
				StartCoroutine(Hit(w.transform.position, w.Damage));
			}
		};
	}

	public override IEnumerator Hit(Vector3 position, float damage)
	{
		lastHitPosition = position;
		return base.Hit(position, damage);
	}

	public override bool DefaultDeathHandle(Weapon w, Collision c)
	{
		if (w is Granade || w is LaserWeapon || w is SniperWeapon)
		{
			StartCoroutine(DeadRagdoll(2f, 4f));
		}
		else
		{
			StartCoroutine(DeadRagdoll(2f, 2f));
		}
		return true;
	}

	public override IEnumerator Dead(float time)
	{
		return DeadRagdoll(time);
	}

	private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

	public IEnumerator DeadRagdoll(float time, float force = 4f)
	{
		// With the animator off and the bodies non-kinematic, physics moves the bones.
		animator.enabled = false;
		animator.speed = 0;
		animator.StopPlayback();
		Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody body in bodies)
		{
			body.isKinematic = false;
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
		AnimatorRoot.gameObject.SetActive(false);
		AnimatorRoot.gameObject.SetActive(true);
		foreach (Rigidbody body in bodies)
		{
			// Force scales with the multiplier: 4 gives 2000 and 2 gives 1000, within 50/64 (about
			// 0.78) units of the last hit.
			body.AddExplosionForce(500f * force, lastHitPosition, 50f / 64f);
		}
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(GridOut());
		ai.state = EntityState.Dead;
		Destroy(gameObject);
	}

	public override IEnumerator WakeUp(float time, float colliderTime = 0f)
	{
		// Wakes one second later than asked and always uses a collider time of 2.
		return base.WakeUp(time + 1f, 2f);
	}

	public override IEnumerator Stand()
	{

		// Only changes Sit and waits 0.1 s when it differs from the wanted value.
		if (animator.GetInteger("Sit") != 0)
		{
			animator.SetInteger("Sit", 0);
			yield return new WaitForSeconds(0.1f);
		}
	}

	public override IEnumerator Sit()
	{

		if (animator.GetInteger("Sit") != 1)
		{
			animator.SetInteger("Sit", 1);
			yield return new WaitForSeconds(0.1f);
		}
	}
}
