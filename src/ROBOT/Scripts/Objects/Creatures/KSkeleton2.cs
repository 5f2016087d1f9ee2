/*
 * Drives a bow-shooting skeleton variant's hit reactions, shooting sequence, hand aiming and
 * ragdoll death. Hits after death are ignored, and each accepted hit stores its point for the
 * ragdoll's explosion. Grenade hits also play the GrenadeHit clip and pass 2 as an extra Hit
 * argument. Attack shows the arrow when the "Arrow" curve rises, fires attack[type - 1] when
 * "Ready" rises and ends when "Ready" falls. LateUpdate turns the bow and arrow hands toward the
 * stored target in each frame that "Aiming" is positive.
 */
using System.Collections;
using UnityEngine;

public class KSkeleton2 : Creature {
	public GameObject Arrow;
	Vector3 lastHitPosition;
	public Transform ArrowHand;
	public Transform BowHand;
	public Transform AnimatorRoot;
	public AudioClip GrenadeHit;

	private Transform Target;
    private bool attacking;

    public override void Awake()
    {
        base.Awake();
        dest.HitEvent = (w, c) => {
            if (dest.dead) return;
            lastHitPosition = w.transform.position;
            if (w is Granade)
            {
                Extender.Play(GrenadeHit, 1f, 0f, 1f);
                StartCoroutine(Hit(w.transform.position, w.Damage, 2));
            }
            else StartCoroutine(Hit(w.transform.position, w.Damage));
        };
    }

	public override IEnumerator WakeUp(float time, float colliderTime = 0f) {
		// Wake-up takes one second longer than asked and uses 2 for the collider time whatever
		// colliderTime is passed.
		return base.WakeUp (time + 1, 2);
	}

	public override IEnumerator Attack (Transform target, int type = 1) {
		Target = target;
		attacking = true;

		Arrow.SetActive (false);
		animator.SetInteger ("Attack", 1);

		// The arrow stays hidden until the "Arrow" curve reaches 0.05, not from the moment Attack
		// starts.
		while (animator.GetFloat("Arrow") < 0.05f)
			yield return 0;
		Arrow.SetActive (true);

		while (animator.GetFloat("Ready") < 0.05f)
			yield return 0;
		animator.SetInteger ("Attack", 0);
		// type is 1-based, so type 1 runs attack[0]; the held arrow is hidden as the shot starts.
		StartCoroutine (attack [type - 1].Attack (target));
		Arrow.SetActive (false);

		while (animator.GetFloat("Ready") >= 0.05f)
			yield return 0;

		attacking = false;
	}

	public override IEnumerator Stand () {
		// No change if already standing; otherwise waits one frame after setting the parameter.
		if (animator.GetInteger ("Sit") == 0)
			yield break;
		animator.SetInteger ("Sit", 0);
		yield return 0;
	}

	public override IEnumerator Sit () {
		if (animator.GetInteger ("Sit") == 1)
			yield break;
		animator.SetInteger ("Sit", 1);
		yield return 0;
	}

	public override bool DefaultDeathHandle (Weapon w, Collision c) {
		if (w is Granade || w is LaserWeapon || w is SniperWeapon)
			StartCoroutine (DeadRagdoll (2, 4));
		else
			StartCoroutine (DeadRagdoll (2, 2));
		return true;
	}

	public override IEnumerator Dead(float time) {
		return DeadRagdoll (time, 4);
	}

	public IEnumerator DeadRagdoll(float time, float force = 4) {
		animator.enabled = false;
		animator.speed = 0;
		animator.StopPlayback ();

		Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody> ();
		foreach (Rigidbody body in bodies){
			body.isKinematic = false;
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}

		AnimatorRoot.gameObject.SetActive (false);
		AnimatorRoot.gameObject.SetActive (true);

		foreach (Rigidbody body in bodies) {
			// Gives 200000 × 4 / 256 = 3125 for grenade, laser and sniper kills and 200000 × 2 /
			// 256 = 1562.5 for others, within radius 200/256 ≈ 0.78 of the stored hit.
			body.AddExplosionForce (200000 * force / ROBOT_FANATASY_CONVERSTATION_RATIO, lastHitPosition, 200 / ROBOT_FANATASY_CONVERSTATION_RATIO);
		}

		yield return new WaitForSeconds (1.5f);
		yield return StartCoroutine (GridOut (1));
		// The state becomes Dead only after the 1.5 s wait and GridOut finish, just before
		// destruction.
		ai.state = EntityState.Dead;
		Destroy (gameObject);
	}

	public void LateUpdate () {
		// Skips aiming while frozen or dead, or when Attack has not yet set a target.
		if (Freeze.On || dest.HP <= 0)
			return;
		if (!Target)
			return;
		float aiming = animator.GetFloat ("Aiming");
		if (aiming <= 0f)
			return;
		if (aiming > 0.05f)
			aiming = 0.05f;
		// The weight is capped at 0.05 and divided by it, so 0.01 gives 0.2 and 0.05 or more gives
		// 1.
		aiming = Mathf.Lerp (0, 1, aiming / 0.05f);
		Vector3 target = Target.position - BowHand.transform.position;
		Vector3 forw = -BowHand.transform.right;
		float ang = Vector3.Angle (target, -BowHand.transform.right);
		// The angle is unsigned, so a target direction whose y is below the aim axis's y makes it
		// negative before the world-Y turn.
		if (target.y < forw.y)
			ang = -ang;
		BowHand.transform.Rotate(0, ang * aiming, 0, Space.World);

		target = Target.position - ArrowHand.transform.position;
		forw = -ArrowHand.transform.right;
		ang = Vector3.Angle (target, -ArrowHand.transform.right);
		if (target.y < forw.y)
			ang = -ang;
		var handRot = ArrowHand.localRotation;
		// LookAt with the hand's own down vector as up, then a 90° yaw, gives the full aim; the
		// lerp below applies only the aiming share of it over the animated rotation.
		ArrowHand.transform.LookAt (Target, -ArrowHand.transform.up);
		ArrowHand.transform.Rotate (0, 90, 0);
		ArrowHand.localRotation = Quaternion.Lerp (handRot, ArrowHand.localRotation, aiming);
	}

	const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

	void UNetVersion () {}
	public override bool OnSerialize (UnityEngine.Networking.NetworkWriter writer, bool forceAll) {
		bool result = false;
		// Returns the base result; no fields of this class's own are written.
		result = result || base.OnSerialize(writer, forceAll);
		return result;
	}

	public override void OnDeserialize (UnityEngine.Networking.NetworkReader reader, bool initialState) {
		base.OnDeserialize(reader, initialState);
	}
}
