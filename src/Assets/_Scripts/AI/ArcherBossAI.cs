/*
 * Drives a boss archer that hops between Cover objects, sliding to each one's outer edge and
 * shooting the player. Its hit handler plays either a light or a strong hit reaction. Update
 * claims a cover when it has none and returns early if it cannot find one. Otherwise, whenever no
 * commands remain, it claims a new cover and picks at random between sliding to it and running out
 * toward the player before sliding back. Start scales rockRadius, attaches the death and hit
 * handlers, and doubles the spin of every Rotate component under each cover.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArcherBossAI : AI {
    public CollisionPredictor predictor = null;
    public float rockRadius;
    public float rotateDelay;
    public float hideDelay;
    List<Cover> covers;
    Cover currentCover = null;

    const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public void Start() {
        // Same scaling as the regular archer: the value is divided by 256 and raised to at least
        // 1.
        rockRadius /= ROBOT_FANATASY_CONVERSTATION_RATIO;
        if (rockRadius < 1)
            rockRadius = 1;
        ClearAndStop();
        base.Awake ();
        // currentCover is not nulled here, so it stays set after the Leave call.
        creature.dest.DeathEvent += (Weapon w, Collision c) => {
            if (currentCover != null) {
                currentCover.Leave();
            }
        };
        creature.dest.HitEvent += (Weapon w, Collision c) => {
            // A Granade hit causes a strong stagger on about half of its hits, unless the
            // animator's Attack value is 2. The stagger clears all queued commands first. Every
            // other hit only plays the brief Hit pulse.
            if (Random.value < 0.5f && w is Granade && creature.animator.GetInteger ("Attack") != 2) {
                ClearAndStop();
                Add(HitStrong());
            } else {
                StartCoroutine(Hit());
            }
        };
        foreach (Cover c in Cover.Covers) {
            Rotate[] rotates = c.GetComponentsInChildren<Rotate>();
            foreach (Rotate r in rotates) {
                // Each Rotate found under any cover gets its Speed doubled once, when this boss
                // starts.
                r.Speed *= 2f;
            }
        }
    }

    public IEnumerator Hit() {
        // Hit is 1 for a single frame and then reset to 0, so the animator sees a one-frame
        // trigger.
        creature.animator.SetInteger ("Hit", 1);
        yield return 0;
        creature.animator.SetInteger ("Hit", 0);
    }

    public IEnumerator HitStrong() {
        // After the one-frame Hit value of 2, every movement and attack parameter is reset and
        // Idle_01 is blended in over 0.5 s. The routine then waits 1 s before ending.
        creature.animator.SetInteger ("Hit", 2);
        yield return 0;
        creature.animator.SetInteger ("Hit", 0);
        creature.animator.SetInteger("Walk", 0);
        creature.animator.SetInteger("Slide", 0);
        creature.animator.SetInteger("Attack", 0);
        creature.animator.SetBool ("Bow", false);
        creature.animator.SetBool ("Sword", false);
        creature.animator.CrossFade ("Idle_01", 0.5f);
        yield return Wait(1);
    }

    public bool findNewRock()
    {
        // Claims a random free cover other than the current one and makes it the rock; it returns
        // false with nothing changed when none is free.
        covers = Cover.Covers;
        if(covers.Count > 0)
        {
            // The list is shuffled in place, so the free cover chosen below varies.
            for (int i = 0; i < covers.Count; i++)
            {
                Cover t = covers[i];
                int randi = Random.Range(0, covers.Count);
                covers[i] = covers[randi];
                covers[randi] = t;
            }
            foreach(Cover c in covers)
            {
                if(c == currentCover)
                    continue;
                if(!c.Taken)
                {
                    if(currentCover != null)
                        currentCover.Leave();
                    currentCover = c;
                    currentCover.Take();
                    rock = currentCover.gameObject;
                    return true;
                }
            }
        }
        return false;
    }

    public Vector3 findNewPosition()
    {
        Vector3 playerPosition = Player.Instance.transform.position;
        Vector3 rockPosition = rock.transform.position;
        rockPosition.y = 0;
        Vector3 direction = rockPosition - playerPosition;
        direction.y = 0;
        direction.Normalize();

        Vector3 finalPosition = rockPosition + direction * rockRadius;

        return finalPosition;
    }

    /// <summary>
    /// Gives first on the boss's side of the rock, third on the side away from the player and
    /// second on the arc between them, all rockRadius from the rock's centre at ground height.
    /// </summary>
    public void findCurvedPosition(out Vector3 first, out Vector3 second, out Vector3 third)
    {
        Vector3 playerPosition = Player.Instance.transform.position;
        Vector3 rockPosition = rock.transform.position;
        rockPosition.y = 0;
        Vector3 position = transform.position;
        Vector3 direction = rockPosition - playerPosition;
        direction.y = 0;
        direction.Normalize();

        Vector3 curDirection = position - rockPosition;
        curDirection.y = 0;
        curDirection.Normalize();

        third = rockPosition + direction * rockRadius;
        first = rockPosition + curDirection * rockRadius;

        second = rockPosition + (((third + first) / 2 - rockPosition).normalized) * rockRadius;
    }

    /// <summary>
    /// first is replaced with a point on the circle around oldRock, pointing toward halfway between
    /// the boss and a step along its heading to second.
    /// </summary>
    public void findCurvedPosition(Vector3 oldRock, out Vector3 first, out Vector3 second, out Vector3 third)
    {
        findCurvedPosition(out first, out second, out third);
        Vector3 position = transform.position;
        Vector3 direction2 = second - position;
        direction2.y = 0;
        direction2.Normalize();
        first = oldRock + ((oldRock + direction2 * rockRadius + position) / 2 - oldRock).normalized * rockRadius;
    }

    public override void Update ()
    {
        if(!rock)
        {
            // If no cover is free, the queued commands still advance but nothing new is added;
            // returning early keeps the code below from reading a null rock.
            if(!findNewRock())
            {
                Tick();
                return;
            }
            Vector3 first, second, third;
            findCurvedPosition(out first, out second, out third);
            // The boss slides to the arc midpoint, moves to the far side of the rock and then
            // shoots once, facing the player during the last two steps.
            Add(While(Sequence(creature.Stand(), creature.Slide(second, false)), creature.LookAt(second)));
            Add(While(creature.Move(third) , creature.LookAt(Player.Instance.transform)));
            Add(While(creature.Attack(Player.Instance.transform, 1) , creature.LookAt(Player.Instance.transform)));
        }
        Vector3 playerPosition = Player.Instance.transform.position;
        Vector3 rockPosition = rock.transform.position;
        Vector3 target = (rockPosition - playerPosition).normalized;
        Vector3 position = (transform.position  - playerPosition).normalized;
        target.y = 0;
        position.y = 0;
        if(CommandsCount() == 0) 
        {
            // If no other cover is free, the return value is ignored and rock keeps the current
            // cover, so the boss reuses it.
            findNewRock();
            rockPosition = rock.transform.position;
            if(Random.Range(0f, 100f) < 50f)
            {
                // The slide target is rockRadius beyond the rock on the line from the level's
                // centre, which is the rock's outer side as seen from the middle.
                Vector3 target3 = rockPosition +  (rockPosition - GameManager.Instance.CurrentLevel.transform.position).normalized * rockRadius;
                Add(While(creature.Slide(target3), creature.LookAt(target3)));
                Add(While(creature.Attack(Player.Instance.transform, 1) , creature.LookAt(Player.Instance.transform)));
            } 
            else
            {
                // Attack escape
                Vector3 exit = playerPosition - GameManager.Instance.CurrentLevel.transform.position;
                exit.y = 0;
                exit.Normalize();
                // The exit point is 400/256 (about 1.56) units from the level centre, on the
                // player's side at ground direction. From there the boss fires attack 2 and then
                // slides back to its cover.
                exit = GameManager.Instance.CurrentLevel.transform.position + exit * (400f / ROBOT_FANATASY_CONVERSTATION_RATIO);
                Add(While(creature.Run(exit, false, false), creature.LookAt(exit)));
                Add(While(creature.Attack(Player.Instance.transform, 2) , creature.LookAt(Player.Instance.transform)));
                
                Vector3 target4 = rockPosition + (rockPosition - GameManager.Instance.CurrentLevel.transform.position).normalized * rockRadius;
                Add(While(creature.Slide(target4), creature.LookAt(target4)));
                Add(While(creature.Attack(Player.Instance.transform, 1) , creature.LookAt(Player.Instance.transform)));
            }
            
        }
        Tick();
    }
}
