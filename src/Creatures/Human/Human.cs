/*
 * Humanoid creature that turns toward targets, feeds its movement into the animator, and plays
 * animated attacks. Both LookAt coroutines record the signed yaw still to turn in deltaLookat.
 * LateUpdate converts that into the animator's Rotate state and clears it each frame. SmartMove
 * runs Move together with AnimationFixer so DirX/DirY follow the motion.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

public class Human : Creature
{
    public float deltaLookat = 0f;

    public override IEnumerator LookAt(Transform target)
    {
        yield return 0;
        // Ends only when the target is destroyed; y is flattened so only yaw changes.
        while (target != null)
        {
            Vector3 mypos = transform.position;
            Vector3 tarPos = target.position;
            tarPos.y = mypos.y;
            Quaternion rotation = Quaternion.LookRotation(tarPos - mypos);
            // Signed difference in degrees, in -180..180, that LateUpdate reads.
            deltaLookat = Mathf.DeltaAngle(transform.eulerAngles.y, rotation.eulerAngles.y);
            // Moves a fraction deltaTime*RotateSpeed of the remaining angle, for example about 8%
            // per frame at 60 fps with RotateSpeed 5.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    public IEnumerator AnimationFixer()
    {
        while (gameObject)
        {
            // Brings move.direction from the parent's space into this body's local space, so z is
            // forward and x is sideways.
            Vector3 v = transform.InverseTransformDirection(transform.parent.TransformDirection(move.direction));
            animator.SetFloat("DirY", v.z);
            animator.SetFloat("DirX", v.x);
            yield return 0;
        }
    }

    public override IEnumerator SmartMove(Vector3 target, bool local = false, bool stop = true)
    {
        yield return ai.While(Move(target, local, stop), AnimationFixer());
    }

    public IEnumerator SmartMove(IEnumerable<Vector3> targets, bool local = false, bool stop = true)
    {
        yield return ai.While(Move(targets, local, stop), AnimationFixer());
    }

    public override IEnumerator LookAt(Vector3 target)
    {
        yield return 0;
        // Never finishes on its own while the object exists; the caller must stop it.
        while (gameObject)
        {
            Vector3 mypos = transform.position;
            Vector3 tarPos = target;
            tarPos.y = mypos.y;
            Quaternion rotation = Quaternion.LookRotation(tarPos - mypos);
            deltaLookat = Mathf.DeltaAngle(transform.eulerAngles.y, rotation.eulerAngles.y);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    public override IEnumerator Attack(Transform target, int type = 1)
    {
        animator.SetTrigger("Attack" + type);
        // type is 1-based: type 2 fires "Attack2" and uses attack[1]. The script is assumed to be
        // an AttackScriptAnimated.
        AttackScript attackScript = attack[type - 1];
        AttackScriptAnimated attackScriptAnimated = attackScript as AttackScriptAnimated;
        while (!attackScriptAnimated.trigger)
            yield return 0;
        OnAttack.Invoke(attackScriptAnimated.weapon, type, gameObject);
        // Started without waiting; the loop below holds the caller for the script's Time, counted
        // from the trigger.
        StartCoroutine(attackScriptAnimated.Attack(target));
        float time = 0;
        while (time < attackScriptAnimated.Time)
        {
            yield return 0;
            time += Time.deltaTime;
        }
    }

    public void LateUpdate()
    {
        // 1 means turning one way, 2 the other, and 0 means still.
        if (deltaLookat > float.Epsilon)
            animator.SetInteger("Rotate", 1);
        else if (deltaLookat < -float.Epsilon)
            animator.SetInteger("Rotate", 2);
        else
            animator.SetInteger("Rotate", 0);
        // Cleared so that a frame with no LookAt running reads as not rotating.
        deltaLookat = 0;
    }

    #region Unet

    private void UNetVersion() { }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wrote = false;
        // Returns whatever the base reports, since wrote starts false.
        wrote = wrote || base.OnSerialize(writer, forceAll);

        return wrote;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }

    #endregion
}
