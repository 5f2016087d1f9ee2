/*
 * Steers a physics-driven missile toward a target. Start fans the missile out from the player's
 * facing, pushes it off with StartForce and sets targeting after 0.2 seconds; until then
 * FixedUpdate only thrusts forward. After that it adds a steering force toward a point led ahead
 * of a moving target, turns the nose with torque and caps the speed.
 */
using System.Collections;
using UnityEngine;

public class HommingMissle : MonoBehaviour {
    public Transform target;
    public float StartForce;
    public float Force = 30f;
    public float TorqueForce = 50f;
    public float MaxVelocity = 2f;
    public float MaxSteering = 15f;
    public bool targeting;

    private Rigidbody rigidTarget;
    private Rigidbody rigidbody;
    private float timeAlive;

    public IEnumerator Start() {
        if (target == null)
            target = GetComponent<Weapon>().Target;        

        Vector3 right = Player.Instance.transform.forward;
        // Cross y is positive when the missile faces to the right of the player's forward, so it
        // yaws 15 degrees further to that side and pitches up 5; otherwise it turns the other way.
        if (Vector3.Cross(right, transform.forward).y > 0) {
            transform.Rotate(-5, 15, 0);
        }else {
            transform.Rotate(-5, -15, 0);
        }

        if (target) {
            rigidTarget = target.GetComponent<Rigidbody>();
            if (rigidTarget == null) {
                Destroyable d = Destroyable.GetDestroyable(target.gameObject);
                if (d)
                    rigidTarget = d.GetComponent<Rigidbody>();
            }
        }
        rigidbody = GetComponent<Rigidbody>();
        rigidbody.AddForce(transform.forward * StartForce);
        yield return new WaitForSeconds(0.2f);
        targeting = true;
    }

    public void FixedUpdate() {
        if (!target) {
            if (targeting)
                rigidbody.AddForce(transform.forward * Force);
            return;
        }

        if (!targeting) {
            rigidbody.AddForce(transform.forward * Force);
            return;
        }

        Vector3 targetPos = target.position;
        if (rigidTarget) {
            Vector3 distance = target.position - transform.position;
            // The lead grows with distance: at 1 unit or less there is none, and at 4 or more it
            // is 0.2 s of target velocity; at 2.5 units mod is 0.5, a lead of 0.1 s.
            float mod = Mathf.Clamp01((distance.magnitude - 1) / 3f);
            targetPos = target.position + rigidTarget.velocity * mod * 0.2f;
        }

        Vector3 dirA = transform.forward;
        Vector3 dirB = (targetPos - transform.position).normalized;

        // Only the part of the velocity error across the nose is kept, so steering bends the path
        // while forward speed comes from Force.
        Vector3 steering = dirB * MaxVelocity - rigidbody.velocity;
        float dir = Vector3.Dot(steering, transform.forward);
        steering -= transform.forward * dir;
        steering = Vector3.ClampMagnitude(steering, MaxSteering);

        rigidbody.AddForce(transform.forward * Force);
        rigidbody.AddForce(steering);


        Vector3 cross = Vector3.Cross(dirA, dirB);
        Vector3 torque = cross * TorqueForce;
        rigidbody.AddTorque(torque);
        // This clamps the velocity held before this step's forces are integrated.
        rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, MaxVelocity);

        timeAlive += Time.deltaTime;
    }
}
