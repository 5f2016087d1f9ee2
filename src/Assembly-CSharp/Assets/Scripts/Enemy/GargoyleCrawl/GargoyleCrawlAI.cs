/*
 * Drives a crawling enemy that steps outward from the stage centre and then attacks the player in
 * an endless loop. It uses attack 2 when fireAttack is set and attack 1 otherwise. Start queues
 * GetUp. LookAt, HitIfClose and AttackZ run alongside moves through While and Parallel. AttackZ
 * raises the shared creature.move.speed and lowers it again when it ends.
 */
using System.Collections;
using UnityEngine;

public class GargoyleCrawlAI : AI {
    public bool fireAttack;
    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    /// <summary>
    /// Each frame it turns a fraction of the way toward target (Time.deltaTime * 5, about 0.083 at
    /// 60 fps). It never finishes by itself, so it runs until whatever runs it stops it.
    /// </summary>
    public IEnumerator LookAt(Vector3 target) {
        while (true) {
            Vector3 pos = transform.position;
            Quaternion rotation = Quaternion.LookRotation(target - pos);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * 5f);
            yield return 0;
        }
    }

    public IEnumerator GetUp() {
        Vector3 target = transform.position;
        target.y = 0f;
        // The outward direction is flattened before it is normalised, so the stage's height does
        // not tilt the walk.
        Vector3 delta = target - Stage.Current.transform.position;
        delta.y = 0f;
        delta.Normalize();
        target += delta / ROBOT_FANATASY_CONVERSTATION_RATIO;
        yield return creature.Sit();
        yield return While(creature.Move(target, false, true), LookAt(target));
        target += delta * 1.171875f;
        yield return While(creature.Move(target, false, true), LookAt(target));
        yield return While(Wait(0.1f), LookAt(target));
        while (true) {
            if (fireAttack == true) {
                yield return While(creature.Attack(Player.Instance.transform, 2), creature.LookAt(Player.Instance.transform));
            } else {
                yield return While(creature.Attack(Player.Instance.transform, 1), creature.LookAt(Player.Instance.transform));
            }
        }
    }

    public void Start() {
        ClearAndStop();
        Awake();
        Add(GetUp(), false);
    }

    public IEnumerator HitIfClose() {
        while (true) {
            // Deals 30 damage once, on the first frame the player is closer than 1.171875, and
            // then ends. If the player never comes that close, it runs until stopped.
            if (Vector3.Distance(transform.position, Player.Instance.transform.position) < 1.171875f)
            {
                Player.Instance.TakeDamage(null, 30f, null, true);
                yield break;
            } else {
                yield return 0;
            }
        }
    }

    public IEnumerator AttackZ() {
        creature.move.speed *= 2.5f;
        var attackPoint = Player.Instance.transform.position;
        attackPoint.y -= 0.390625f;
        // Aims 0.390625 below the player and 3.90625 beyond them along the line from the gargoyle,
        // so the charge carries through the player's position instead of stopping at it.
        attackPoint += (attackPoint - this.transform.position).normalized * 3.90625f;
        creature.animator.SetInteger("Attack", 3);
        yield return While(creature.Move(attackPoint, false, true), Parallel(
            HitIfClose(),
            creature.LookAt(attackPoint)
        ));
        creature.animator.SetInteger("Attack", 0);
        creature.move.speed /= 2.5f;
    }

    public IEnumerator AttackCamera() {
        yield break;
    }
}
