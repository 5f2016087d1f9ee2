/*
 * Breaks a Destroyable into ragdoll pieces when its DeathEvent fires. It uses the bodies listed in
 * rigids rather than searching children, and this transform serves as the centre. Unlike
 * RagdollEffect there is no delay, sound, animator handling or teardown: the pieces are freed and
 * pushed in the same call.
 */
using UnityEngine;
using System;


public class RagdollEffectDestroyable : MonoBehaviour {
    public float forceMultiplier;
    public bool fromCenter;
    public Rigidbody[] rigids;


    private void Start() {
        // Needs a Destroyable on the same object; GetComponent returns null otherwise and this
        // line throws.
        GetComponent<Destroyable>().DeathEvent += DeadRagdoll;
    }


    public void DeadRagdoll(Weapon w, Collision c) {
        float extraForce = 0f;
        // The push origin is this object unless a weapon supplies its own transform and optional
        // WeaponForce bonus.
        Transform t = transform;
        if (w != null) {
            t = w.transform;
            WeaponForce wf = w.GetComponent<WeaponForce>();
            if (wf) {
                extraForce += wf.Force;
            }
        }
        Vector3 pos = t.position;
        Vector3 dir = t.forward;


        foreach (Rigidbody rb in rigids) {
            if (rb.gameObject.layer == LayerMask.NameToLayer("Ragdoll")) {
                // Detachable parts are reparented under this object and toggled active below to
                // rerun their enable callbacks.
                if (rb.gameObject.GetComponent<DisconnectPart>()) {
                    rb.transform.parent = transform;
                }
                rb.isKinematic = false;
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
                if (rb.GetComponent<Collider>()) {
                    rb.GetComponent<Collider>().enabled = true;
                }
                if (rb.gameObject.GetComponent<DisconnectPart>()) {
                    rb.gameObject.SetActive(false);
                    rb.gameObject.SetActive(true);
                }
            }
        }
        // Toggling this object runs OnDisable and OnEnable on it and its children after the
        // release.
        gameObject.SetActive(false);
        gameObject.SetActive(true);

        Vector3 explosionPos = pos;

        Vector3 force = dir*0.3f + (transform.position - pos).normalized*0.7f;
        float forceY = force.y;
        force.Normalize();
        force.y = Mathf.Min(Mathf.Max(forceY, -0.1f), 0.1f);
        force.Normalize();
        force *= forceMultiplier;

        foreach (Rigidbody rb in rigids) {
            if (rb.gameObject.layer == LayerMask.NameToLayer("Ragdoll")) {
                // Same two push modes as RagdollEffect: a velocity change of forceMultiplier +
                // extraForce outward from this object, or an explosion ten times that strength
                // from the hit origin.
                if (fromCenter) {
                    rb.AddForce((rb.transform.position - transform.position).normalized*(forceMultiplier + extraForce),
                        ForceMode.VelocityChange);
                }
                else {
                    rb.AddExplosionForce((forceMultiplier + extraForce)*10f, pos, 0f, 0.6f);
                }
            }
        }
    }
}
