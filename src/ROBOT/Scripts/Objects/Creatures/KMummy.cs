/*
 * Runs a mummy creature's hit and death handling. Start installs a hit handler that stores a point
 * just behind each weapon, and both death routines use that point. DeadLaser tints, grows and
 * shakes the body, plays sounds and spawns particles there. Dead turns the body into a ragdoll
 * blown out from it.
 */
using System.Collections;
using UnityEngine;

public class KMummy : Creature {
	public GameObject GroundParticle;
	public GameObject FireParticle;
	Vector3 lastHitPosition;
	public Transform AnimatorRoot;
	public Transform TorchHand;
	public AudioClip LaserSound;

	public override void Start () {
		base.Start ();
		dest.HitEvent = (w, c) => {
			// Steps back along the weapon's forward by 50/256, about 0.195: with forward (0,0,1),
			// a hit at z = 1 is stored at z ≈ 0.805.
			lastHitPosition = w.transform.position - w.transform.forward * 50 / 256;
			StartCoroutine (Hit (w.transform.position, w.Damage));
		};
	}

	public IEnumerator DeadLaser() {
		var clip = (AudioClip)null;
		if (dest.DieSound != null && dest.DieSound.Length > 0)
			clip = dest.DieSound [Random.Range (0, dest.DieSound.Length)];
		// The die sound and particle are moved into locals and cleared on dest; the locals are
		// played and spawned at the end of this routine, about 0.7 s later.
		dest.DieSound = null;
		GameObject particle = dest.DieParticle;
		dest.DieParticle = null;

		yield return new WaitForSeconds (0.1f);

		animator.SetInteger ("Walk", 0);
		animator.SetInteger ("Hit", 4);
		iTween.ColorTo (gameObject, Color.red, 0.5f);
		iTween.ScaleTo (gameObject, transform.localScale * 1.3f, 0.5f);
		iTween.ShakePosition (gameObject, Vector3.up * 40, 0.4f);

		yield return new WaitForSeconds (0.2f);

		Extender.Play (LaserSound, 0.8f, 0, 1);

		yield return new WaitForSeconds (0.4f);

		Extender.Play (clip, 0.8f, 0, 1);

		ai.enabled = false;
		Instantiate (particle, lastHitPosition, Quaternion.LookRotation (transform.up));
		Instantiate (GroundParticle, transform.position, Quaternion.identity);
		gameObject.SetActive (false);
		ai.state = EntityState.Dead;
	}

	public override IEnumerator WakeUp(float time, float colliderTime = 0) {
		// The base wake-up gets 1.1 s more and the collider 0.1 s more than requested, while the
		// body turns toward the current stage.
		return ai.Parallel (
			base.WakeUp (time + 1.1f, colliderTime + 0.1f),
			RotateTo (Stage.Current.transform)
		);
	}

	public override IEnumerator Dead(float time) {
		animator.enabled = false;
		animator.speed = 0;
		animator.StopPlayback ();
		Rigidbody[] bodies = gameObject.GetComponentsInChildren<Rigidbody> ();
		CharacterJoint[] joints = gameObject.GetComponentsInChildren<CharacterJoint> ();

		foreach (Rigidbody body in bodies){
			body.isKinematic = false;
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}

		AnimatorRoot.gameObject.SetActive (false);
		AnimatorRoot.gameObject.SetActive (true);
		if (FireParticle) {
			FireParticle.gameObject.SetActive (false);
		}

		ai.enabled = false; 
		foreach (Rigidbody body in bodies) {
			// Force 100000/256 ≈ 390.6 within radius 200/256 ≈ 0.78 of the last hit; bodies
			// outside that radius get no push.
			body.AddExplosionForce (100000 / 256f, lastHitPosition, 200 / 256f);
		}
		yield return StartCoroutine (FadeOut (0.5f));
		gameObject.SetActive (false);
		ai.state = EntityState.Dead;
	}

	void UNetVersion () {}
	public override bool OnSerialize (UnityEngine.Networking.NetworkWriter writer, bool forceAll) {
		bool result = false;
		// Returns the base serializer's result; nothing of this class's own is written.
		result = result || base.OnSerialize(writer, forceAll);
		return result;
	}

	public override void OnDeserialize (UnityEngine.Networking.NetworkReader reader, bool initialState) {
		base.OnDeserialize(reader, initialState);
	}
}
