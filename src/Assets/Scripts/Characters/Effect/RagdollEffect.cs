/*
 * Turns a creature into a physics ragdoll when it dies. Start registers DeathHandle with the
 * Creature. When there is no weapon, or the weapon's layer matches Mask, DeathHandle starts the
 * DeadRagdoll coroutine. That coroutine suppresses the default death particle and replaces the
 * sound, then stops the animator, either after a Death animation or right away. It releases the
 * child rigidbodies on the "Ragdoll" layer and pushes them away from the hit point. If RigidTime
 * is not negative, it later marks the AI dead, runs GridOut and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;


[RequireComponent(typeof (Creature))]
public partial class RagdollEffect : MonoBehaviour {
    public float ForceMultiplier = 1f;
    public AudioClip Sound;
    public LayerMask Mask;
    public float RigidTime = 1.5f;
    public bool endWithDeath;
    public Transform AnimatorRoot;
    public float Delay;

    private Creature creature;
    public bool FromCenter;
    public bool _addBaseKinematic;


    public virtual void Start() {
        creature = gameObject.GetComponent<Creature>();
        if (creature != null) {
            // Order value 1 here; SlowMotionDeath registers with -1 on the same creature.
            creature.AddDeathHandle(DeathHandle, 1);
        }
    }


    public virtual bool DeathHandle(Weapon w, Collision c) {
        // A null weapon always ragdolls; otherwise Extender.Share decides from Mask and the
        // weapon's layer, and false is returned when it refuses.
        if (w == null || Extender.Share(Mask, w.gameObject.layer)) {
            StartCoroutine(DeadRagdoll(w, c));
            return true;
        }
        return false;
    }


    public virtual IEnumerator DeadRagdoll(Weapon w, Collision c) {
        Rigidbody rigid = GetComponent<Rigidbody>();

        // The root's isKinematic stays true only if the root is not on the Ragdoll layer, because
        // the release loop below clears it for every Ragdoll-layer body, including the root's own.
        if (rigid && _addBaseKinematic) {
            rigid.isKinematic = true;
        }


        // Enemy.OnDeath spawns DieParticle only when it is set, so clearing it keeps the default
        // particle from showing alongside this effect; a custom Sound likewise replaces the
        // default die sound.
        creature.dest.DieParticle = null;
        if (Sound) {
            creature.dest.DieSound = null;
            Extender.Play(Sound);
        }


        iTween.Stop(gameObject);
        float extraForce = 0f;
        // The push originates at the creature centre unless a weapon is known, in which case its
        // transform is used and any WeaponForce adds to the strength.
        Transform t = creature.center;
        if (w != null) {
            t = w.transform;
            WeaponForce wf = w.GetComponent<WeaponForce>();
            if (wf) {
                extraForce += wf.Force;
            }
        }
        Vector3 pos = t.position;
        Vector3 dir = t.forward;

        // With endWithDeath the Death animation plays for Delay seconds before the body goes limp
        // and Effect spawns; otherwise the animator freezes and Effect spawns at once, then Delay
        // passes before the bodies are released.
        if (endWithDeath) {
            creature.animator.SetTrigger("Death");
            yield return new WaitForSeconds(Delay);
        }
        else {
            creature.animator.enabled = false;
            creature.animator.speed = 0f;
            Instantiate(Effect, creature.center.position, Effect.transform.localRotation);
            yield return new WaitForSeconds(Delay);
        }

        // Repeated for the endWithDeath path, where the animator was still running during the
        // wait.
        creature.animator.enabled = false;
        creature.animator.speed = 0f;
        if (endWithDeath) {
            Instantiate(Effect, creature.center.position, Effect.transform.localRotation);
        }
        Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
        var joints = gameObject.GetComponentsInChildren<CharacterJoint>();

        foreach (Rigidbody rb in rigidbodies) {
            // Only bodies on the Ragdoll layer are released and pushed; other child rigidbodies
            // keep their settings.
            if (rb.gameObject.layer == LayerMask.NameToLayer("Ragdoll")) {
                // Detachable parts are moved directly under this root before being freed.
                if (rb.gameObject.GetComponent<DisconnectPart>()) {
                    rb.transform.parent = transform;
                }
                rb.isKinematic = false;
                // Velocities are cleared so the push below starts from rest rather than carrying
                // leftover motion.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                if (rb.GetComponent<Collider>()) {
                    rb.GetComponent<Collider>().enabled = true;
                }
                if (rb.gameObject.GetComponent<DisconnectPart>()) {
                    // Deactivating and reactivating runs the part's OnDisable and OnEnable again
                    // after its reparenting and physics change.
                    rb.gameObject.SetActive(false);
                    rb.gameObject.SetActive(true);
                }
            }
        }
        // Toggling the animator root runs OnDisable and OnEnable across its hierarchy now that the
        // animator is stopped.
        AnimatorRoot.gameObject.SetActive(false);
        AnimatorRoot.gameObject.SetActive(true);

        Vector3 explosionPos = pos;
        explosionPos.y = creature.center.transform.position.y - 0.1f;

        Vector3 force = dir*0.3f + (creature.center.position - pos).normalized*0.7f;
        float forceY = force.y;
        force.Normalize();
        force.y = Mathf.Min(Mathf.Max(forceY, -0.1f), 0.1f);
        force.Normalize();
        force *= ForceMultiplier;

        foreach (Rigidbody rb in rigidbodies) {
            if (rb.gameObject.layer == LayerMask.NameToLayer("Ragdoll")) {
                // FromCenter adds a mass-independent velocity change outward from the creature
                // centre; with ForceMultiplier 1 and a WeaponForce of 2 each part gains 3 units
                // per second.
                if (FromCenter) {
                    rb.AddForce(
                        (rb.transform.position - creature.center.position).normalized*(ForceMultiplier + extraForce),
                        ForceMode.VelocityChange);
                }
                else {
                    // Otherwise an explosion of strength (1 + 2) * 10 = 30 for the same numbers
                    // acts from the hit origin; a radius of 0 applies it regardless of distance,
                    // with 0.6 upward modifier.
                    rb.AddExplosionForce((ForceMultiplier + extraForce)*10f, pos, 0f, 0.6f);
                }
            }
        }
        // A negative RigidTime leaves the ragdoll in the scene indefinitely; otherwise teardown
        // waits RigidTime seconds, then the whole GridOut coroutine, before hiding and destroying
        // the object.
        if (RigidTime >= 0f) {
            yield return new WaitForSeconds((RigidTime));
            creature.ai.state = EntityState.Dead;
            yield return StartCoroutine(creature.GridOut());
            gameObject.SetActive(false);
            Destroy(gameObject, 1f);
        }
    }
}
