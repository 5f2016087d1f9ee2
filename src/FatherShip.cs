/*
 * Runs a boss creature with three destroyable turrets that track a shared target, and handles its
 * slow fall and final explosion after death. Attack types 1 to 3 are merged into one parallel
 * volley from whichever attack origins have line of sight. Dead fetches the rigidbody and, after a
 * short delay, sets dying. LateUpdate then pulls the ship down toward the board centre. Explode
 * fires on ground contact or low height, but only once dying is set, so rigid is always assigned
 * by then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;

public class FatherShip : Creature {
    public GameObject PartsExplosion;
    public GameObject ExplosionParticle;
    /// <summary>
    /// Smoothed turret rotations are kept across frames; starting at identity, the turrets swing in
    /// from that orientation on the first frames.
    /// </summary>
    Quaternion turretQuat = Quaternion.identity;
    Quaternion leftTurretQuat = Quaternion.identity;
    Quaternion rightTurretQuat = Quaternion.identity;
    public Destroyable Turret;
    public Transform TurretLookAt;
    public Transform TurretTarget;
    public Destroyable LeftTurret;
    public Transform LeftTurretLookAt;
    public Destroyable RightTurret;
    public Transform RightTurretLookAt;
    public Transform[] BombersOrigins;
    public Transform[] BombersOriginsExtra;
    public PortalParticle portalPrefab;
    public PortalParticle portalVRPrefab;
    [HideInInspector]
    public PortalParticle portal;
    /// <summary>
    /// Fraction of the remaining angle covered per second; at 4 and a 0.016 s frame, each frame
    /// closes about 6.4% of the gap.
    /// </summary>
    public float TurretRotateSpeed = 4;


    public override void Awake() {
        base.Awake();
        // Each turret is registered as an enemy of the current chapter, and its child objects are
        // removed when it dies.
        AddDestroyChildrenEvent(Turret);
        AddDestroyChildrenEvent(LeftTurret);
        AddDestroyChildrenEvent(RightTurret);
    }

    public override IEnumerator Attack(Transform target, int type = 1) {
        // Types 1, 2 and 3 all produce the same combined volley. For example, if only the second
        // origin can hit the target, only base attack 2 runs.
        if (type == 1 || type == 2 || type == 3) {
            List<IEnumerator> cors = new List<IEnumerator>();
            RaycastHit hit;
            if (attack[0].origin && CanHit(attack[0].origin.position, target.gameObject, target, out hit))
                cors.Add(base.Attack(target, 1));
            if(attack[1].origin && CanHit(attack[1].origin.position, target.gameObject, target, out hit))
                cors.Add(base.Attack(target, 2));
            if(attack[2].origin && CanHit(attack[2].origin.position, target.gameObject, target, out hit))
                cors.Add(base.Attack(target, 3));
            return ai.Parallel(cors.ToArray());
        }
        return base.Attack(target, type);
    }
    private Rigidbody rigid;
    private bool dying;
    /// <summary>
    /// Set once the delayed explosion is scheduled, so repeated ground contacts during the
    /// one-second delay do nothing.
    /// </summary>
    private bool exploded;

    public override IEnumerator Dead(float time) {
        rigid = GetComponent<Rigidbody>();
        // Gravity is turned off because LateUpdate applies its own downward force while dying.
        rigid.useGravity = false;
        rigid.drag = 1;
        rigid.angularDrag = 0;
        animator.SetTrigger("Death");
        dest.dead = false;
        if (PartsExplosion)
            PartsExplosion.SetActive(true);

        // The falling and exploding behaviour starts 0.6 s after death, and the ship then shrinks
        // to 60% over 3 seconds.
        Extender.DelayAction(this, 0.6f, () => {
            dying = true;
            iTween.ScaleTo(gameObject, transform.localScale * 0.6f, 3);
        });

        yield break;
    }

    public void AddDestroyChildrenEvent(Destroyable d) {
        Chapter.Current.AddEnemy(d as Enemy);
        d.DeathEvent += (w, c) => {
            foreach (Transform t in d.transform)
                Destroy(t.gameObject);
        };
    }

    public void OnTriggerEnter(Collider other) {
        if(other.gameObject.layer == LayerMask.NameToLayer("Ground")) {
            Explode();
        }
    }

    public void Explode() {
        if (dying && !exploded) {
            rigid.velocity = Vector3.zero;
            exploded = true;
            Extender.DelayAction(this, 1, () => {
                // The explosion is spawned at the board centre, not at the ship's position.
                Instantiate(ExplosionParticle, Board.Current.transform.position, Quaternion.identity).AddComponent<KeepFrontal>().radius = 1;
                Destroy(gameObject, 0.5f);
            });
        }
    }

    public void OnCollisionEnter(Collision other) {
        // Solid collisions go through the same ground-layer check as triggers.
        OnTriggerEnter(other.collider);
    }

    public void LateUpdate() {
        if (dying) {
            // A constant downward push of 10 plus a horizontal pull of 5 toward the board centre.
            // The y component is zeroed so the pull does not change the descent.
            rigid.AddForce(0, -10, 0);
            var force = Board.Current.transform.position - transform.position;
            force.y = 0;
            force.Normalize();
            rigid.AddForce(force * 5);
        }
        // This height check is a second explode trigger; Explode ignores it until dying is set.
        if (transform.localPosition.y < 0.3f) {
            Explode();
        }
        if (TurretTarget) {
            if (!Turret.dead) {
                // Multiplying by the inverse of the look-at child's local rotation makes that
                // child, rather than the turret root, face the target.
                turretQuat = Quaternion.Slerp(turretQuat, Quaternion.LookRotation(TurretTarget.position - Turret.transform.position) * Quaternion.Inverse(TurretLookAt.localRotation), TurretRotateSpeed * Time.deltaTime);
                Turret.transform.rotation = turretQuat;
            }
            else {
                // A dead turret is moved far out of view rather than destroyed.
                Turret.transform.localPosition = new Vector3(0, 100000, 0);
            }
            if (!LeftTurret.dead) {
                leftTurretQuat = Quaternion.Slerp(leftTurretQuat, Quaternion.LookRotation(TurretTarget.position - LeftTurret.transform.position) * Quaternion.Inverse(LeftTurretLookAt.localRotation), TurretRotateSpeed * Time.deltaTime);
                LeftTurret.transform.rotation = leftTurretQuat;
            }
            else {
                LeftTurret.transform.localPosition = new Vector3(0, 100000, 0);
            }
            if (!RightTurret.dead) {
                rightTurretQuat = Quaternion.Slerp(rightTurretQuat, Quaternion.LookRotation(TurretTarget.position - RightTurret.transform.position) * Quaternion.Inverse(RightTurretLookAt.localRotation), TurretRotateSpeed * Time.deltaTime);
                RightTurret.transform.rotation = rightTurretQuat;
            }
            else {
                RightTurret.transform.localPosition = new Vector3(0, 100000, 0);
            }
        }
    }

    void UNetVersion() {}
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool flag = false;
        // No fields of its own are written, so the result is simply the base class's return value.
        bool flag2 = base.OnSerialize(writer, forceAll);
        return flag || flag2;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }


}
