/*
 * A Creature that replaces the wake-up, hit, death, jump and attack coroutines with its own sounds
 * and timing. Attack type 3 is routed to PowerAttack; every other type falls through to Creature.
 * PowerAttack waits for the animator's "Ready" value to drop, then fires attack slot 2 three times
 * in a spread toward the target. The networking overrides add no state of their own and only defer
 * to the base class.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class Ogger : Creature {
    public GameObject GroundImpactParticle;
    public AudioClip JumpSound;
    public AudioClip LandSound;
    public AudioClip PowerAttackSound;
    public AudioClip GroundImpactSound;
    public AudioClip WakeUpSound;
    public AudioClip LaserSound;
    
    public override IEnumerator WakeUp(float time, float colliderTime = 0) {
        Extender.Play(WakeUpSound, 1, 3.25f, 1);
        // Both durations are extended by six seconds. For example, WakeUp(2) runs the base routine
        // with 8 and 6.
        return base.WakeUp(time + 6, colliderTime + 6);
    }

    public override IEnumerator Hit(Vector3 position, float damage, int type) {
        yield return 0;
        StartCoroutine(FlashHit(0.1f, 0, 0.2f));
        if (hitAnimations > 0) {
            // Types above hitAnimations fall back to animation 1.
            if (type > hitAnimations) type = 1;
            animator.SetInteger("Hit", type);
            yield return 0;
            // Clearing Hit one frame later makes the integer act as a one-shot trigger.
            animator.SetInteger("Hit", 0);
        }
    }

    public override IEnumerator Dead(float time) {
        if (deadAnimations > 0)
        {
            // Integer Random.Range excludes its upper bound, so the +1 picks from 1 through
            // deadAnimations inclusive.
            animator.SetInteger("Dead", Random.Range(1, deadAnimations + 1));
        }

        yield return new WaitForSeconds(time + 1);
        yield return StartCoroutine(GridOut(1, true));
        Destroy(gameObject);
    }

    public override IEnumerator Jump(Vector3 target, bool local = false) {
        // A jump that is still in its start-up (Jump still 1) is ignored rather than restarted.
        if (animator.GetInteger("Jump") == 1)
            yield break;

        Extender.Play(JumpSound, 0.3f, 0, 1);
        animator.SetInteger("Jump", 1);
        yield return ai.Wait(0.2f);
        animator.SetInteger("Jump", 0);
        // Multiplying and later dividing by the same factor restores the speed, e.g. 5 becomes 9
        // for the leap and 5 again on landing, provided nothing else changes it meanwhile.
        move.speed *= 1.8f;
        yield return move.MovementTo(target, local, true, Interpolate.EaseType.Linear);
        move.speed /= 1.8f;
        Extender.Play(LandSound, 1, 0, 1);
    }

    public override IEnumerator Attack(Transform target, int type = 1) {
        // The PowerAttack enumerator is returned directly, so the caller runs it in place of the
        // base attack.
        if (type == 3)
            return PowerAttack(target);

        return base.Attack(target, type);
    }

    public IEnumerator PowerAttack(Transform target) {
        Extender.Play(PowerAttackSound, 0.5f, 0.5f, 1);
        animator.SetInteger("Attack", 3);
        yield return 0;
        // Polled once per frame; Attack stays at 3 until Ready falls to 0.05 or below.
        while(animator.GetFloat("Ready") > 0.05f)
            yield return 0;
        animator.SetInteger("Attack", 0);

        Instantiate(GroundImpactParticle, attack[2].origin.position, Quaternion.identity);
        Extender.Play(GroundImpactSound, 1, 0, 1);
        AttackScript Laser = attack[2];
        Vector3 dir = (target.position - Laser.origin.position);
        dir.Normalize();
        // The ±0.15 offset is along world x, not relative to dir. The y component is then restored
        // from dir and the vector renormalized, so all three beams share dir's pitch.
        Vector3 left = (dir - Vector3.left * 0.15f).normalized;
        left.y = dir.y;
        left.Normalize();
        Vector3 right = (dir + Vector3.left * 0.15f).normalized;
        right.y = dir.y;
        right.Normalize();
        Laser.Do(Laser.origin.position + dir);
        // canShoot is re-enabled before each later Do, so the three shots go out in the same
        // frame.
        Laser.canShoot = true;
        Laser.Do(Laser.origin.position + left);
        Laser.canShoot = true;
        Laser.Do(Laser.origin.position + right);
        yield return ai.Wait(0.5f);
    }
    #region UnityNetwork
    void UNetVersion() { }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool wroteSyncVar = false;
        // This class declares no sync variables, so it contributes nothing and just passes on the
        // base result.
        bool flag = base.OnSerialize(writer, forceAll);
        return wroteSyncVar | flag;
    }
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }

    #endregion 
}
