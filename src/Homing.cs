/*
 * Each physics step, pushes a rigidbody weapon sideways toward its Weapon's Target. It gives up
 * for good once it is nearly as far from the board's centre as the target is.
 */
using UnityEngine;

public class Homing : MonoBehaviour {

    public float Force = 1;

    Rigidbody rigid;
    Transform target;
    bool following;
    void Start()
    {
        rigid = GetComponent<Rigidbody>();
        target = GetComponent<Weapon>().Target;
        following = true;
    }

    void FixedUpdate()
    {
        if (target && following)
        {
            float sqrDistance = (transform.position - Board.Current.transform.position).sqrMagnitude;
            float targetDistance = (target.position - Board.Current.transform.position).sqrMagnitude;
            // Both values are squared distances from the board, so with the target at 10 (100) and
            // the rocket at 9 (81), diff is 19 and following stops.
            float diff = targetDistance - sqrDistance;
            if (diff < 20)
            {
                following = false; //Do not follow enemy if rocket is closer
            }
            else
            {

                Vector3 relativeVectorDir = target.position - transform.position;

                Vector3 relativeLocalDir = transform.InverseTransformDirection(relativeVectorDir);
                // Dropping the local z part removes the push along the rocket's own forward axis,
                // so the force only steers it.
                relativeLocalDir.z = 0.0F;

                Vector3 worldDir = transform.TransformDirection(relativeLocalDir);


                // The steering force is clamped to Force, so a far target does not give a larger
                // push.
                if (worldDir.magnitude > Force)
                {
                    worldDir = worldDir.normalized * Force;
                }

                rigid.AddForce(worldDir);
            }
        }
    }
}
