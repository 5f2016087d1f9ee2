/*
 * A creature that ignores hits and moves by physics alone, and that destroys itself once it falls
 * below a height of -15.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BilliardBall : Creature {
    public AudioClip CollisionSound;

    public override IEnumerator Hit(Vector3 position, float damage, int type)
    {
        yield break;
    }

    public void Update()
    {
        if (transform.position.y < -15)
        {
            Debug.Log("DESTROY!");
            Destroy(gameObject);
        }
    }

    public override void Start()
    {
        base.Start();
        Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
        // Without a root Rigidbody, each child body gets a CollisionPasser aimed at this object,
        // unless it already has one aimed here. Every body is made non-kinematic in both branches.
        if (!GetComponent<Rigidbody>())
        {
            foreach (Rigidbody rigidbody in rigidbodies)
            {
                CollisionPasser passer = rigidbody.GetComponent<CollisionPasser>();
                if (passer == null || passer.MainObject != this.gameObject)
                {
                    rigidbody.gameObject.AddComponent<CollisionPasser>().MainObject = gameObject;
                }
                rigidbody.isKinematic = false;
            }
        }
        else
        {
            foreach (Rigidbody rigidbody in rigidbodies)
            {
                rigidbody.isKinematic = false;
            }
        }
    }
}
