/*
 * Controls an enemy that walks to a random explosive point and detonates it, then picks another.
 * Whenever rock is null, Update looks for a point and queues ReachExplosive followed by Explode.
 * Dying within the current point's radius also detonates that point. A KMummy with pushBack set
 * strafes away once when hit and then heads back. Strafe and SpeedUp share creature.move.speed:
 * they raise it and then restore it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoblinAI : AI
{
    public float rotateDelay;
    public float hideDelay;
    public bool run;
    public bool pushBack = true;

    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;
    private bool onceStrafe = true;
    private List<ExplosivePoint> points;
    private ExplosivePoint currentPoint;

    public void Start() {
        ClearAndStop();
        Add(creature.LookAt(Stage.Current.transform));
        Awake();
        creature.dest.DeathEvent += delegate (Weapon w, Collision c) {
            ClearAndStop();
            if (currentPoint != null && Vector3.Distance(transform.position, currentPoint.transform.position) < currentPoint.Radius) {
                currentPoint.Explode();
            }
        };
        creature.dest.HitEvent += delegate (Weapon w, Collision cw) {
            if (creature is KMummy) if (onceStrafe) if (pushBack) {
                onceStrafe = false;
                Strafe();
            }
        };
    }

    public void OnDestroy() { }

    public bool findNewRock() {
        points = ExplosivePoint.Points;
        if (points.Count > 0) {
            for (int i = 0; i < points.Count; i++) {
                ExplosivePoint p = points[i];
                // Swaps each slot with a random slot to shuffle the list, then takes the first
                // point that is not the current one. If the only point is currentPoint, it returns
                // false.
                int index = Random.Range(0, points.Count);
                points[i] = points[index];
                points[index] = p;
            }
            foreach (ExplosivePoint p in points)
                if (p != currentPoint) {
                    currentPoint = p;
                    rock = p.gameObject;
                    return true;
                }
        }
        return false;
    }

    public Vector3 findNewPosition() {
        Vector3 c = this.transform.position;
        Vector3 o = rock.transform.position;
        o.y = 0f;
        Vector3 r = c - o;
        r.y = 0f;
        r.Normalize();
        // Returns the spot at height 0 on the circle of currentPoint.Radius around the rock, on
        // the goblin's side. For example, a goblin at (5,0,0), a rock at (0,1,0) and a radius of 2
        // give (2,0,0).
        Vector3 target = o + r * currentPoint.Radius;
        return target;
    }

    public IEnumerator SpeedUp(float multiplier) {
        creature.move.speed *= multiplier;
        yield break;
    }

    public void Strafe() {
        ClearAndStop();
        // Uses two separate rolls. The first roll gives a run to the right (30%). Otherwise the
        // second gives a run to the left (0.7 × 0.3 = 21%). Otherwise the goblin makes a short
        // jump back (49%). The queued SpeedUp(1/3) cancels the 3x boost.
        if (Random.Range(0f, 100f) > 70f) {
            Add(While(creature.Run(transform.position + transform.right * 300f / ROBOT_FANATASY_CONVERSTATION_RATIO, false, true), SpeedUp(3f)));
        } else if (Random.Range(0f, 100f) > 70f) {
            Add(While(creature.Run(transform.position - transform.right * 300f / ROBOT_FANATASY_CONVERSTATION_RATIO, false, true), SpeedUp(3f)));
        } else {
            Add(While(creature.Jump(transform.position - transform.forward * .5859375f, false), SpeedUp(3f)));
        }
        Add(SpeedUp(1f/3f));
        Add(Sequence(ReachExplosive(), Explode()));
    }

    public IEnumerator Explode() {
        currentPoint.Explode();
        yield return 0;
    }

    public IEnumerator ReachExplosive() {
        // Re-arms the one-time strafe, so the next hit after the goblin sets off again can trigger
        // it.
        onceStrafe = true;
        Vector3 target = findNewPosition();
        if (run) {
            yield return While(Sequence(creature.Run(target, false, true)), creature.LookAt(target));
        } else {
            yield return While(Sequence(creature.Move(target, false, true)), creature.LookAt(target));
        }
    }

    public override void Update() {
        if(rock == null) {
            if (!findNewRock()) {
                Tick();
                return;
            }
            Add(Sequence(ReachExplosive(), Explode()));
        }
        if(!creature.dest.dead) Tick();
    }
}
