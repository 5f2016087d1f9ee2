/*
 * Gives a Creature a grow-in wake-up, a thrown attack and a ragdoll death. The dest hit handler
 * stores the weapon's position and facing, and DeadRigdoll later pushes every child rigidbody
 * along that stored facing. Wake-up scales the body up from one-hundredth size with iTween, so
 * both death paths stop the tween and restore originalScale before the body turns to physics.
 * Explosion is a second way to die: it does nothing until dest is enabled, then blows the bodies
 * outward from the gremlin's own position and destroys it after 0.2 seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class Gremlin : Creature
{
    public GameObject throwOutEffect;
    Vector3 originalScale;
    Vector3 lastHitPosition;
    Vector3 lastHitDirection;
    public Transform AnimatorRoot;
    public Transform head;
    bool exploded = false;

    public Gremlin()
    {

    }

    public override void Awake()
    {
        base.Awake();
        // Records only hits that land while alive, so a blow after death cannot change the
        // direction the ragdoll is pushed.
        dest.HitEvent += delegate (Weapon w, Collision c)
        {
            if (dest.dead)
                return;
            lastHitPosition = w.transform.position;
            lastHitDirection = w.transform.forward;
        };
        originalScale = this.transform.localScale;
        // Explosion returns at once while dest stays disabled.
        dest.enabled = false;
    }

    public override bool DefaultDeathHandle(Weapon w, Collision c)
    {
        // Dead(1.0f) reaches DeadRigdoll with no start delay and a 1 second hold.
        StartCoroutine(Dead(1.0f));
        return true;
    }
    public IEnumerator ThrowOut(Transform target)
    {
        if (this.transform != null)
        {
            animator.SetTrigger("Attack2");
            // Waits 0.5 seconds after the trigger, then spawns the effect at the second attack's
            // origin, turned toward the target, before that attack runs.
            yield return ai.Wait(0.5f);
            Instantiate(throwOutEffect, attack[1].origin.transform.position, Quaternion.LookRotation((target.position - attack[1].origin.transform.position).normalized));
            yield return attack[1].Attack(target);
        }
    }
    public override IEnumerator Attack(Transform target, int type = 1)
    {
        // Type 2 is the thrown attack and uses attack[1]; every other type goes to the base
        // Creature.
        if(type == 2)
            return ThrowOut(target);
        return base.Attack(target, type);
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0)
    {
        // Starts at one-hundredth of full size and tweens back over 0.4 seconds; the base wake-up
        // gets 1.1 seconds more, and the collider time gets 1.0 second more.
        this.transform.localScale = originalScale / 100f;
        iTween.ScaleTo(this.gameObject, originalScale, 0.4f);
        yield return base.WakeUp(time + 1.1f, colliderTime + 1.0f);
    }

    /// <summary>
    /// Same added timing as WakeUp, but the scale is left as it is.
    /// </summary>
    public IEnumerator WakeUpNoneScale(float time, float colliderTime = 0)
    {
        yield return base.WakeUp(time + 1.1f, colliderTime + 1.0f);
    }

    public override IEnumerator Dead(float time)
    {
        return DeadRigdoll(time, 0.0f);
    }

    public void DeadExplosion()
    {
        iTween.Stop(this.gameObject);
        transform.localScale = originalScale;
        Instantiate(dest.DieParticle, transform.position, Quaternion.identity);
        Destroy(this.gameObject);
    }

    public void Explosion()
    {
        if (!dest.enabled)
            return;
        exploded = true;
        // Sets exploded, then kills dest so the creature is dead before its body turns to physics.
        dest.Kill();
        
        iTween.Stop(this.gameObject);
        transform.localScale = originalScale;
        animator.enabled = false;
        animator.speed = 0;
        animator.StopPlayback();

        var solds = this.gameObject.GetComponentsInChildren<Rigidbody>();
        var jts = this.gameObject.GetComponentsInChildren<CharacterJoint>();

        foreach (var rg in solds)
        {
            rg.isKinematic = false;
            rg.velocity = Vector3.zero;
            rg.angularVelocity = Vector3.zero;
        }

        AnimatorRoot.gameObject.SetActive(false);
        AnimatorRoot.gameObject.SetActive(true);

        // The force centre is the gremlin's own position; with radius 0 each body gets the full
        // 250 force, whatever its distance.
        lastHitPosition = transform.position;

        foreach (var rg in solds)
        {
            rg.AddExplosionForce(250, lastHitPosition, 0);
        }

        // The particle is spawned at AnimatorRoot, where the loose bodies now are, rather than at
        // the transform.
        this.DelayAction(0.2f, delegate ()
        {
            Instantiate(dest.DieParticle, AnimatorRoot.transform.position, Quaternion.identity);
            ai.state = EntityState.Dead;
            Destroy(this.gameObject);
        });
    }

    public void LateUpdate()
    {
        if (dest.HP > 0)
        {
            // LateUpdate runs after the animator, so this spin of 35 degrees a frame about local z
            // is added on top of the animated pose while HP is above zero.
            head.transform.Rotate(0, 0, 35);
        }
    }

    public IEnumerator DeadRigdoll(float time, float delay)
    {
        yield return new WaitForSeconds(delay);
        iTween.Stop(this.gameObject);
        this.transform.localScale = originalScale;
        animator.enabled = false;
        animator.speed = 0;
        animator.StopPlayback();
        var solds = this.gameObject.GetComponentsInChildren<Rigidbody>();
        var jts = this.gameObject.GetComponentsInChildren<CharacterJoint>();

        foreach (var rg in solds)
        {
            rg.isKinematic = false;
            rg.velocity = Vector3.zero;
            rg.angularVelocity = Vector3.zero;
        }

        AnimatorRoot.gameObject.SetActive(false);
        AnimatorRoot.gameObject.SetActive(true);

        foreach (var rg in solds)
        {
            // ForceMode.VelocityChange ignores mass, so each body gains the same 1200 / 256 =
            // 4.6875 units per second along the last hit direction.
            rg.AddForce(lastHitDirection * 1200 / 256, ForceMode.VelocityChange);
        }
        // With Dead(1.0f) this waits 0.7 seconds before the state becomes Dead and GridOut runs
        // for 1 second.
        yield return new WaitForSeconds(time - 0.3f);
        ai.state = EntityState.Dead;
        yield return StartCoroutine(GridOut(1.0f));
        Destroy(this.gameObject);
    }


    void UNetVersion()
    { }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = base.OnSerialize(writer, forceAll);
        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
