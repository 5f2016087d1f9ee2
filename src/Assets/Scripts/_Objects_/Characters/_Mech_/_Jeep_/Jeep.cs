/*
 * Spins the front and back wheel transforms by an amount tied to the rigidbody's speed each
 * LateUpdate, and turns the Pitcher transform toward the transform that LookAt(Transform) last
 * stored, easing with Slerp and clamping its local z angle. Awake must run first, because it
 * caches the rigidbody and the starting Pitcher rotation that LateUpdate reads. Network
 * serialization adds no fields of its own and defers to Creature.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Jeep : Creature
{
    Quaternion currentPitcher;
    public Transform[] frontWheels;
    public Transform[] backWheels;
    public Transform Pitcher;
    public Transform PitcherLookAt;
    public Transform PitcherTarget;

    Rigidbody _rigidbody;

    float RotateFront;
    float RotateBack;

    public override void Awake()
    {
        base.Awake();
        _rigidbody = GetComponent<Rigidbody>();
        currentPitcher = Pitcher.rotation;
    }

    /// <summary>
    /// Only records the target and ends at once; the turning happens later in LateUpdate, and
    /// passing null makes the pitcher ease back toward its own rotation.
    /// </summary>
    public override IEnumerator LookAt(Transform target)
    {
        PitcherTarget = target;
        yield break; 
    }

    public override IEnumerator LookAt(Vector3 target)
    {
        throw new System.Exception("Not implemented");
    }

    public Quaternion GetYRotation()
    {
        var dir = (PitcherTarget.position - PitcherLookAt.position);
        var rot = Quaternion.LookRotation(dir);
        // Needs PitcherTarget to be set; the look rotation from PitcherLookAt toward the target is
        // offset by the inverse of PitcherLookAt's local rotation.
        return rot * Quaternion.Inverse(PitcherLookAt.localRotation);
    }

    public void LateUpdate()
    {
        float velocity = _rigidbody.velocity.magnitude;
        float RotateLimit = 1000;
        float multiplier = 5;
       
        // Speed is divided by the wheel's world scale, so bigger wheels turn slower: 2 m/s on a
        // wheel of scale (1,1,1) gives 2*5/1.732, about 5.8, which is then clamped to 0..1000.
        float RotateAngle = (velocity * multiplier / frontWheels[0].lossyScale.magnitude); 
        RotateAngle = Mathf.Clamp(RotateAngle, 0, RotateLimit);
        RotateFront = RotateFront + RotateAngle * Time.deltaTime;
        foreach (Transform t in frontWheels)
        {
            t.transform.Rotate(RotateFront, 0, 0);
        }

        RotateAngle = (velocity * multiplier / backWheels[0].lossyScale.magnitude);
        RotateAngle = Mathf.Clamp(RotateAngle, 0, RotateLimit);
        RotateBack = RotateBack + RotateAngle * Time.deltaTime;
        foreach (Transform t in backWheels)
        {
            t.transform.Rotate(RotateBack, 0, 0);
        }


        if (PitcherTarget == null)
        {
            //Rota hacia delante
            currentPitcher = Quaternion.Slerp(currentPitcher, Pitcher.rotation, RotateSpeed * Time.deltaTime);
        }
        else
        {
            //Rota hacia target
            currentPitcher = Quaternion.Slerp(currentPitcher, GetYRotation(), RotateSpeed * Time.deltaTime);           
        }

        Pitcher.rotation = currentPitcher;


        var rotation = Pitcher.localEulerAngles;
        // Euler z comes back in 0..360, so values past 180 are tilts below zero; they are set to
        // 0, and the clamp then lifts them to 25. For example, 350 becomes 25 and 70 becomes 50.
        if (rotation.z > 180)
        {
            rotation.z = 0;
        }
        rotation.z = Mathf.Clamp(rotation.z, 25, 50);
        Pitcher.localEulerAngles = rotation;
    }

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        // Base is the left operand, so it always writes its state before dirty is considered.
        dirty = base.OnSerialize(writer, forceAll) || dirty;
        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
