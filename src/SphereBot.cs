/*
 * Animates rolling by spinning the animator root about a center point, and opens a SphereEnemy on
 * attack or wake. Move runs a position tween and a 0 to 360 value tween together; the value lands
 * in Rotate, which LateUpdate applies after animation. Move then resets Rotate to 0 to hand the
 * pose back. WakeUp keeps dest disabled while wake animations and delays play, then opens the
 * enemy and enables dest. If a ForceField is assigned, a death handler expands and fades it.
 */
using Stats;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class SphereBot : Creature
{
    public GameObject ForceField;
    public float         AwakeAnimationTime = 2;

    /// <summary>
    /// Roll in degrees; any positive value makes LateUpdate override the animator root pose.
    /// </summary>
    public float   Rotate;
    public KAudioClip activate;

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        // Registered only when a ForceField exists, since the handler uses the field directly.
        if (ForceField)
            AddDeathHandle(DeathHandle);
    }

    public bool DeathHandle(Weapon w, Collision c)
    {
        // Scales the field to 2.5 times its size over 0.3 s while fading alpha to 0 over 0.1 s;
        // returns false to the death-handler caller.
        TweenScale.Begin(ForceField, 0.3f, ForceField.transform.localScale * 2.5f);
        iTween.ColorTo(ForceField, iTween.Hash("a", 0, "namedcolorvalue", Extender.MainColorProperty(ForceField.GetComponent<Renderer>().material,"_Color"), "time", 0.1f));
        return false;
    }

    public override IEnumerator Dead(float time)
    {
        // Ignores the given time and dies at once.
        return base.Dead(0);
    }

    public void ActivateAnimation()
    {
        if (activate != null)
        {
            activate.Play();
        }
    }

    public override IEnumerator LookAt(Transform target)
    {
        while (target != null)
        {
            var pos = transform.position;
            var dPos = target.position;
            dPos.y = pos.y;
            var rot = Quaternion.LookRotation(dPos - pos);
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * RotateSpeed);
            yield return 0;
        }
    }

    public void Open()
    {
        animator.SetInteger("Wake", 1);
        // A SphereEnemy only takes damage once Opened.
        var enemy = dest as SphereEnemy;
        if (enemy) enemy.Opened = true;
    }

    public override IEnumerator Attack(Transform target, int type = 1)
    {
        Open();
        return base.Attack(target, type);
    }

    public override IEnumerator Move(Vector3 target, bool local = false, bool stop = true)
    {
        var time = move.MoveTime(target, local);
        iTween.MoveTo(gameObject, iTween.Hash(
                            "islocal", local,
                            "time", time,
                            "position", target,
                            "easetype", iTween.EaseType.easeInOutQuad));
        iTween.ValueTo(
            gameObject,
            iTween.Hash("time", time, "easetype", iTween.EaseType.easeInOutQuad, "from", 0f, "to", 360f, "onupdate", "onRotate"));
        // The extra 0.1 s lets both tweens finish before Rotate is zeroed.
        yield return ai.Wait(time + 0.1f);
        Rotate = 0;
    }

    void onRotate(float rot)
    {
        Rotate = rot;
    }

    public IEnumerator Roll(Vector3 target, bool local = false)
    {
        var time = move.MoveTime(target, local);
        while (gameObject)
        {
            // Adds 360/time degrees per second until the object is gone.
            Rotate += Time.deltaTime * 360 / time;
            yield return 0;
        }
    }

    public void LateUpdate()
    {
        // Runs after animation so this pose wins: reset the root to a fixed base orientation, then
        // rotate it around center's right axis by Rotate degrees.
        if (Rotate > 0)
        {
            animatorRoot.localPosition = Vector3.zero;
            animatorRoot.localRotation = Quaternion.Euler(-90, 0, -90);
            animatorRoot.RotateAround(center.position, center.right, Rotate);
        }
    }

    public override IEnumerator Hit(Vector3 position, float damage)
    {
       return HitTrigger(position, damage, 5);
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0)
    {
        // dest stays disabled for the whole wake sequence.
        dest.enabled = false;
        foreach (var r in renderers)
        {
            r.enabled = true;
        }
        if (OnWakeUp != null)
        {
            colliderTime = 0;
            OnWakeUp(ref colliderTime);
            yield return ai.Wait(colliderTime);
            colliderTime = 0;
        }

        if (wakeAnimations > 0)
        {
            // Picks a value from 1 to wakeAnimations inclusive, holds it one frame, then resets it
            // to 0.
            animator.SetInteger("Wake", Random.Range(1, wakeAnimations + 1));
            yield return 0;
            animator.SetInteger("Wake", 0);
        }


        // With the default AwakeAnimationTime of 2, the wake delay after handlers totals 2.3 s.
        yield return new WaitForSeconds(AwakeAnimationTime);

        if (wakeAnimations > 0)
        {
            // The enemy opens only if a wake animation played.
            if (dest is SphereEnemy)
                (dest as SphereEnemy).Opened = true;
        }
        yield return new WaitForSeconds(0.3f);

        dest.enabled = true;
        WokeUp     = true;
    }

    private void UNetVersion()
    {
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        var result = false;
        // Returns base.OnSerialize's result; no own state is written.
        result |= result || base.OnSerialize(writer, forceAll);
        return result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
