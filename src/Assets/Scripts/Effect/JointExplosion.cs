/*
 * Turns a grenade kill into a full-body ragdoll blast. Start registers DeathHandle with the
 * Creature. For a Granade, DeathHandle picks the blast point and starts DeadRagdoll. That
 * coroutine stops the animator, makes every child rigidbody dynamic, moves the animator root's
 * hierarchy to the "BodyParts" layer and blows the bodies apart. After 1.5 seconds it runs
 * grid-out, marks the creature dead and destroys the object.
 */
using UnityEngine;
using System.Collections;

public class JointExplosion : MonoBehaviour {
	private Creature creature;

	// Use this for initialization
	public void Start () {
		creature = base.gameObject.GetComponent<Creature>();
		if(creature != null) creature.AddDeathHandle(DeathHandle);
	}

	public bool DeathHandle(Weapon w, Collision c) {
		if(w is Granade) {
			// The point falls back in order: the first collision contact, else the weapon
			// position, else the creature centre.
			Vector3 position = creature.center.position;

			if ( w != null )
				position = w.transform.position;

			if ( c != null )
				position = c.contacts[0].point;

			StartCoroutine(DeadRagdoll(position));
			return true;
		}
		return false;
	}
	public IEnumerator DeadRagdoll(Vector3 position, float force = 1f) {
		creature.animator.enabled = false;
		creature.animator.speed = 0f;
		creature.animator.StopPlayback();

		Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
		CharacterJoint[] characterJoints = gameObject.GetComponentsInChildren<CharacterJoint>();

		foreach (Rigidbody rigidbody in rigidbodies) {
			// Motion is zeroed before the blast so every body starts from rest.
			rigidbody.isKinematic = false;
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
		}

		creature.animatorRoot.gameObject.SetActive(false);
		creature.animatorRoot.gameObject.SetActive(true);
		creature.animatorRoot.gameObject.SetLayerRecursive(LayerMask.NameToLayer("BodyParts"));

		foreach (Rigidbody rigidbody in rigidbodies) {
			// With the default force of 1, each body gets 200000 units of force within a 200-unit
			// radius.
			rigidbody.AddExplosionForce(200000f*force, position, 200f);
		}

		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine( creature.GridOut(1f, true) );

		creature.ai.state = EntityState.Dead;
		Destroy(gameObject);
	}
}
