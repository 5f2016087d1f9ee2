/*
 * Caches its Rigidbody on Awake and exposes force and walk-speed settings.
 */
using UnityEngine;

public class BilliardBallAI : AI {

    Rigidbody rigid;

    public float minForce;
    public float maxForce = 3;
    public float walkVeclocity = 10;

    public void Awake() {
        base.Awake ();
        rigid = GetComponent<Rigidbody> ();
    }
}
