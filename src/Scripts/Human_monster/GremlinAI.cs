/*
 * Drives a gremlin that moves between holes on the current stage. DecideFuture spawns a hole,
 * places the gremlin in it facing the player and schedules act, which picks a behaviour. A boss
 * cycles attack patterns through HideAndShow, which calls act again, and a gremlin that stays put
 * attacks and hides. Others dig a new hole toward the player, run to it, attack and hide. Hide
 * waits for the hole to go and calls DecideFuture, closing the loop, and lastHole, set by
 * createHole, is what CanPutHole spaces new holes against.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GremlinAI : AI {
    public Hole currentHole;
    public Rigidbody mainRigidBody;
    public AnimationCurve jumpCurve;
    public Hole holePrefab;
    public bool stayingInHole = false;
    public bool simpleShot=false;
    public bool Haha;
    public AudioClip HahaSound;

    const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;
    public const float HolesDistance = 1.5625f;

    public float attackDelay = 0;

    public bool IsBoss=false;
    private float timeAlive;
    private int bossAttackType;

    public void Start() {
        timeAlive = Time.time;
        DecideFuture();
        if(Haha && !GetComponent<AudioSource>())
            gameObject.AddComponent<AudioSource>();
        // On death the hole is released from this enemy and killed.
        creature.dest.DeathEvent += (w, s) => {
            if (currentHole != null) {
                currentHole.enemy = null;
                currentHole.Kill();
            }
        };
    }

    public void DecideFuture() {
        ClearAndStop();
        // With five or more holes no new hole is made; the check retries every 0.3 seconds.
        if (Hole.Holes.Count >= 5)
            this.DelayAction(0.3f, DecideFuture);
        else {
            Vector3 where = Vector3.zero;
            if (!stayingInHole) {
                // This points from the player to the stage centre, so the ±90° search favours the
                // far half; it is made stage-local because FindHoleDirAngle builds candidates in
                // local space.
                Vector3 dirToPlayer = Stage.Current.transform.position - Player.Instance.transform.position;
                dirToPlayer.y = 0;
                dirToPlayer = Stage.Current.transform.InverseTransformDirection(dirToPlayer);
                bool found;
                where = FindHoleDirAngle(dirToPlayer, 90, out found);
                // If that fails the gremlin stays in holes; nothing in this class resets the flag.
                if (!found)
                    stayingInHole = true;
            }
            if (stayingInHole)
                where = FindHolePosition();
            createHole(where);

            transform.position = currentHole.transform.position;

            Vector3 lookAt = Player.Instance.transform.position;
            lookAt.y = transform.position.y;
            transform.LookAt(lookAt);

            currentHole.gameObject.SetActive(true);

            this.DelayAction(0.5f, act);
        }
    }

    void createHole(Vector3 pos) {
        // Spawned inactive under the stage with a random yaw; callers activate it, and lastHole
        // keeps its position for spacing checks.
        currentHole = Instantiate<Hole>(holePrefab, pos, Quaternion.identity);
        currentHole.transform.parent = GameManager.Instance.CurrentStage.transform;
        currentHole.transform.localScale = holePrefab.transform.localScale;
        currentHole.transform.localRotation = holePrefab.transform.localRotation;
        currentHole.transform.Rotate(0, Random.Range(0, 360), 0, Space.Self);
        currentHole.gameObject.SetActive(false);
        currentHole.enemy = gameObject;
        lastHole = pos;
    }

    public Vector3 FindHolePosition() {
        if (IsBoss)
            return Vector3.zero;

        Vector3 where = Vector3.zero;
        // Up to 20 random directions at local radius 0.9 to 1; if none passes, the last rejected
        // candidate is returned.
        for (int i = 0; i < 20; i++) {
            Vector3 dir = new Vector3(Random.Range(-1f, 1), 0, Random.Range(-1f, 1));
            dir.Normalize();
            where = Random.Range(0.9f, 1f) * dir;
            where = Stage.Current.transform.TransformPoint(where);
            if (CanPutHole(where))
                return where;
        }
        Debug.LogWarning("Could not find good place to spawn hole");
        return where;
    }

    /// <summary>
    /// Like FindHolePosition but within ±angle degrees of dir and up to 40 tries; found tells
    /// whether the returned point passed CanPutHole.
    /// </summary>
    public Vector3 FindHoleDirAngle(Vector3 dir, float angle, out bool found) {
        dir.y = 0;
        dir.Normalize();
        Vector3 where = Vector3.zero;
        Transform stage = Stage.Current.transform;
        for (int i = 0; i < 40; i++) {
            float deg = Random.Range(-angle, angle);
            Vector3 dir2 = Quaternion.Euler(0, deg, 0) * dir;
            where = Random.Range(0.9f, 1f) * dir2;
            where = stage.TransformPoint(where);
            if (CanPutHole(where)) {
                found = true;
                return where;
            }
        }
        found = false;
        return where;
    }

    public bool CanPutHole(Vector3 position) {
        // An exactly zero lastHole means no earlier hole, so anything is accepted.
        if (lastHole.Equals(Vector3.zero))
            return true;
        // Rejects spots nearer than 2.734375 to the previous hole or HolesDistance to any listed
        // hole; a spot 2.0 from lastHole fails.
        if (Vector3.Distance(lastHole, position) < 2.734375f) {
            return false;
        }
        foreach (Hole h in Hole.Holes) {
            if (Vector3.Distance(position, h.transform.position) < HolesDistance)
                return false;
        }

        return true;
    }

    private void act() {
        ClearAndStop();
        Awake();
        Hole hole = currentHole;
        if (creature.dest.dead) {
            if (hole)
                Destroy(hole.gameObject);
            return;
        }

        if (IsBoss) {
            Add(BehaviourBoss(),false);
        } else if (stayingInHole)
            Add(Behaviour1(), false);
        else {
            // First try a world point 2.34375 from the stage centre toward the player, then a ±90°
            // search around that direction; if both fail the gremlin attacks from its current
            // hole.
            Vector3 dirWhereToGo = Player.Instance.transform.position - Stage.Current.transform.position;
            dirWhereToGo.y = 0;
            dirWhereToGo.Normalize();
            Vector3 where = Stage.Current.transform.position + dirWhereToGo * 2.34375f;
            bool found = CanPutHole(where);
            if (!found) {
                Vector3 dirToPlayer = Player.Instance.transform.position - Stage.Current.transform.position;
                dirToPlayer.y = 0;
                dirToPlayer = Stage.Current.transform.InverseTransformDirection(dirToPlayer);
                where = FindHoleDirAngle(dirToPlayer, 90, out found);
                if (!found) {
                    Add(Behaviour1(), false);
                    return;
                }
            }

            // The old hole is released and killed after two seconds; the new one stays inactive
            // until the dig step.
            hole.enemy = null;
            this.DelayAction(2f, hole.Kill);

            createHole(where);
            Add(Behaviour2(where), false);
        }
    }

    public IEnumerator Behaviour1() {
        yield return While(Wait(attackDelay), creature.LookAt(Player.Instance.transform));
        if(!Haha) {
        if(simpleShot)
        yield return While(creature.Attack(Player.Instance.transform,1), creature.LookAt(Player.Instance.transform));
        else yield return While(creature.Attack(Player.Instance.transform,2), creature.LookAt(Player.Instance.transform));
        }else yield return While(HahaLol(), creature.LookAt(Player.Instance.transform));
        yield return Hide();
    }

    public IEnumerator Behaviour2(Vector3 holePos) {
        // Stops 0.390625 short of the hole on the near side: from the origin to a hole at (2,0,0)
        // this gives (1.609375,0,0).
        Vector3 attackPos = holePos + (holePos - transform.position).normalized * -0.390625f;
        yield return While(creature.Run(attackPos, false, true), creature.LookAt(holePos));
        yield return While(Wait(attackDelay), creature.LookAt(Player.Instance.transform));
        if(!Haha) {
        if(simpleShot)
        yield return While(creature.Attack(Player.Instance.transform,1), creature.LookAt(Player.Instance.transform));
        else yield return While(creature.Attack(Player.Instance.transform,2), creature.LookAt(Player.Instance.transform));
        }else yield return While(HahaLol(), creature.LookAt(Player.Instance.transform));
        currentHole.gameObject.SetActive(true);
        yield return While(Dig(),creature.LookAt(holePos));
        yield return While(Hide(false),creature.LookAt(holePos));
    }

    public IEnumerator BehaviourBoss() {
        Vector3 start = transform.position;
        // Types 0, 2, 3 and 4 shoot, 1 and 5 charge. From 0 the types run 0, 1, 2, 3, 5 and then
        // repeat 1, 2, 3, 5, since 3 is set to 4 and incremented to 5, and 5 is reset to 0 and
        // incremented to 1.
        if (bossAttackType % 2 == 0 || bossAttackType==3) {
            // Int bounds exclude the top, so 1 to 3 shots, with attackDelay only between shots.
            int attacks = Random.Range(1, 4);
            for (int i = 0; i < attacks; i++) {
                yield return While(creature.Attack(Player.Instance.transform, 1), creature.LookAt(Player.Instance.transform));
                if (i + 1 != attacks)
                    yield return While(Wait(attackDelay), creature.LookAt(Player.Instance.transform));
            }
            if (bossAttackType == 3)
                bossAttackType = 4;
        }
        else {
            // Normalized before y is zeroed, so the horizontal charge is at most 3.125 units.
            Vector3 dirToPlayer = (Player.Instance.transform.position - transform.position).normalized;
            dirToPlayer.y = 0;
            Vector3 where = start + dirToPlayer * 3.125f;
            yield return While(creature.Run(where, false, true), creature.LookAt(where));
            yield return While(creature.Attack(Player.Instance.transform, 2), creature.LookAt(Player.Instance.transform));
            yield return Wait(0.5f);
            yield return While(Wait(0.5f), creature.LookAt(start));
            yield return While(creature.Run(start, false, true), creature.LookAt(start));
            if (bossAttackType == 5)
                bossAttackType = 0;
        }
        bossAttackType++;
        yield return HideAndShow();
    }

    public IEnumerator HahaLol() {
        Extender.Play(GetComponent<AudioSource>(),HahaSound,0);
        creature.animator.SetTrigger("Haha");
        yield return Wait(2.30f);
    }
    public IEnumerator HideAndShow() {
        creature.animator.SetTrigger("Exit");
        // Waits for the animator's Ready value to rise above 0.1 and then fall back, shrinking to
        // 75% meanwhile.
        while (creature.animator.GetFloat("Ready") < 0.1f)
            yield return 0;
        yield return Wait(0.4f);

        iTween.ScaleTo(gameObject, transform.localScale * 0.75f, 0.5f);
        while (creature.animator.GetFloat("Ready") > 0.1f) {
            yield return 0;
        }
        Vector3 pos = transform.position;
        transform.position = pos;
        transform.localScale = transform.localScale / 100f;
        yield return Wait(0.8f);

        act();
    }

    public IEnumerator Dig() {
        creature.animator.SetTrigger("Dig");
        while (!creature.animator.GetCurrentAnimatorStateInfo(0).IsName("dig"))
            yield return 0;
        yield return Wait(0.7f);
    }

    public IEnumerator Rotate() {
        while(gameObject) {yield return 0;}
    }

    public IEnumerator Hide(bool jumpAnimation = true) {
        Vector3 where = transform.localScale;
        if (jumpAnimation) {
            creature.animator.SetTrigger("Exit");
            yield return Wait(0.4f);

            iTween.ScaleTo(gameObject, transform.localScale * 0.75f, 0.5f);
            yield return Wait(0.4f);

            currentHole.enemy = null;
            currentHole.Kill();
            yield return Wait(0.3f);
        } else {
            yield return Wait(0.7f);
            currentHole.enemy = null; // so then hole doesn't call hide animation
            currentHole.Kill();
        }

        creature.dest.enabled = false;
        iTween.Stop(gameObject);
        transform.localScale = transform.localScale / 100f;
        Vector3 pos = transform.position;
        pos.y = -0.01f;
        transform.position = pos;

        // currentHole compares equal to null once the object is destroyed, as Unity objects do;
        // then scale and height are restored and DecideFuture starts the next cycle.
        while (currentHole != null)
            yield return 0;

        pos = transform.position;
        pos.y = 0;
        transform.position = pos;
        currentHole = null;
        transform.localScale = where;
        creature.Disable();
        DecideFuture();

    }
}
