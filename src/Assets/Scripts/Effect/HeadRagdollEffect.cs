/*
 * Turns a sniper headshot into a ragdoll death. Start registers DeathHandle with the Creature.
 * DeathHandle claims the death by returning true only when the weapon's layer is in Mask and the
 * hit collider has a HeadshotCollider. DeadHeadRagdoll then waits Delay, frees the headshot
 * rigidbodies and pushes the Ragdoll-layer bodies. After waiting RigidTime, it marks the creature
 * dead, runs its grid-out and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class HeadRagdollEffect : RagdollEffect {
	private Creature creature;

	public override void Start () {
		creature = base.gameObject.GetComponent<Creature>();
		if(creature != null) creature.AddDeathHandle(DeathHandle);
	}
	public override bool DeathHandle(Weapon w, Collision c) {
		Debug.Log("HeadLess");
		if(w && c != null && Mask.Share(w.gameObject.layer)) {
			Debug.Log("Death handle Head Collider - " + c.collider.ToString());
			if(w is SniperWeapon && c.collider.GetComponent<HeadshotCollider>()) {
				StartCoroutine(DeadHeadRagdoll(w, c));
				return true;
			}
		}
		return false;
	}
	public IEnumerator DeadHeadRagdoll(Weapon w, Collision c) {
		creature.dest.DieParticle = Effect;
		iTween.Stop(gameObject);

		// A WeaponForce on the weapon adds its Force to every push below.
		WeaponForce fM = w.GetComponent<WeaponForce>();
		float fAdd = 0f;

		if ( fM != null )
			fAdd += fM.Force;

		// The shot position and direction are read before the Delay wait, so the pushes use where
		// the weapon was when it hit.
		Vector3 position = w.transform.position;
		Vector3 dir = w.transform.forward;

		yield return new WaitForSeconds( Delay );

		Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
		CharacterJoint[] characterJoints = gameObject.GetComponentsInChildren<CharacterJoint>();

		foreach (Rigidbody rigidbody in rigidbodies) {
			// Only rigidbodies carrying a HeadshotCollider become dynamic with zeroed motion. A
			// DisconnectPart body is reparented to this object and toggled inactive and active
			// again.
			if (rigidbody.gameObject.GetComponent<HeadshotCollider>()) {
				if ( rigidbody.gameObject.GetComponent<DisconnectPart>() )
					rigidbody.transform.parent = transform;

				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;

				if ( rigidbody.GetComponent<Collider>() )
					rigidbody.GetComponent<Collider>().enabled = true;

				if ( rigidbody.gameObject.GetComponent<DisconnectPart>() ) {
					rigidbody.gameObject.SetActive(false);
					rigidbody.gameObject.SetActive(true);
				}
			}
		}

		AnimatorRoot.gameObject.SetActive(false);
		AnimatorRoot.gameObject.SetActive(true);

		Vector3 end = position;
		end.y = creature.center.transform.position.y-0.1f;

		Vector3 endDir = dir*0.3f + (creature.center.position - position).normalized * 0.7f;
		float yy = endDir.y;

		endDir.Normalize();
		endDir.y = Mathf.Min( Mathf.Max(yy, -0.1f), 0.1f);
		endDir.Normalize();

		endDir = endDir * ForceMultiplier;

		foreach (Rigidbody rigidbody in rigidbodies) {
			if ( rigidbody.gameObject.layer == LayerMask.NameToLayer("Ragdoll") ) {
				if ( FromCenter ) {
					// VelocityChange ignores mass and pushes each body straight out from the
					// creature's centre.
					rigidbody.AddForce( (rigidbody.transform.position - creature.center.position).normalized * (ForceMultiplier + fAdd), ForceMode.VelocityChange );
				}
				else {
					// With ForceMultiplier 5 and fAdd 3, the force is 80. A zero radius applies
					// the full force regardless of distance, and 0.6 adds upward lift.
					rigidbody.AddExplosionForce( (ForceMultiplier+fAdd)*10f, position, 0f, 0.6f );
				}
			}
		}

		yield return new WaitForSeconds(RigidTime);

		creature.ai.state = EntityState.Dead;
		yield return StartCoroutine( creature.GridOut(1f, true) );

		Destroy(gameObject);
	}
}
