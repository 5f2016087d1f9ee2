/*
 * Bobs an object back and forth along its local z axis around its starting position, with delay
 * shifting its phase so that objects given different x positions move out of step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyMovementSciprt : MovementScript
{
    float createTime;
    public float delay;

    public void Start()
    {
        Origin = transform.localPosition;

        createTime += Time.time;
    }

    public override IEnumerator Movement()
    {
        transform.localPosition = NextPosition();

        yield return 0;

    }

    public override Vector3 NextPosition()
    {
        // sin of twice the elapsed time swings z up to 0.3 either side of Origin, repeating about
        // every 3.14 seconds.
        float state = Mathf.Sin((Time.time - createTime + delay) * 2);
        Vector3 pos = Origin;
        pos.z = Origin.z + state * .3f;
        return pos;
    }

    public void MatrixPosition(Vector3 p)
    {
        // Only p.x affects the phase, at 0.3 seconds per unit.
        delay = p.x * .3f;
    }

}
