/*
 * Drives an archer enemy that claims a Cover as its rock, stands on the side of it away from the
 * player and shoots from there. Update claims a cover when it has none and queues a curved run
 * around it. Whenever no commands remain, it picks one of three actions: switch to another cover,
 * slide back behind the current one, or attack. currentCover is shared with the death handler and
 * OnDestroy, which both call Leave on it. Start must run before Update, because it scales
 * rockRadius and sets the first attack time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ArcherAI : AI {
    public CollisionPredictor predictor = null;
    public float rockRadius;
    public float rotateDelay;
    public float hideDelay;
    public float attackDelay;
    float nextAttack;

    public float coverAngle = 2;
    public bool takeCover = true;

    List<Cover> covers;
    Cover currentCover = null;

    const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public void Start() {
        // The inspector value is divided by the ratio and floored at 1: 512 becomes 2, while 128
        // becomes 0.5 and is raised to 1.
        rockRadius /= ROBOT_FANATASY_CONVERSTATION_RATIO;
        if (rockRadius < 1)
            rockRadius = 1;
        ClearAndStop();
        base.Awake ();
        nextAttack = Time.time + attackDelay;

        // Releases the claimed cover on death, and nulls it so the OnDestroy handler below does
        // not call Leave a second time.
        creature.dest.DeathEvent += (Weapon w, Collision c) => {
            if (currentCover != null) {
                currentCover.Leave();
                currentCover = null;
            }
        };
    }

    public void OnDestroy() {
        if (currentCover != null) {
            currentCover.Leave();
            currentCover = null;
        }
    }

    public bool findNewRock()
    {
        // Claims a random free cover other than the current one. On success it releases the old
        // cover and points rock at the new one. It returns false when no other cover is free,
        // leaving currentCover and rock unchanged.
        covers = Cover.Covers;
        if(covers.Count > 0)
        {
            // Swaps each slot with a random slot, so the first free cover found in the loop below
            // varies from call to call.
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
                    rock = c.gameObject;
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

        // The result lies on the line from the player through the rock, rockRadius past the rock's
        // centre at ground height, so the rock sits between the two.
        Vector3 finalPosition = rockPosition + direction * rockRadius;

        return finalPosition;
    }

    /// <summary>
    /// Builds three points on a circle of radius rockRadius around the rock. first is on the
    /// archer's side, third is on the side away from the player, and second is on the arc between
    /// them. Example: the rock is at the origin, the player at (0,0,-10) and the archer at (5,0,0);
    /// with r = 1 this gives third (0,0,1), first (1,0,0) and second about (0.71,0,0.71).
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

        // If first and third are exactly opposite, their midpoint is the rock centre, normalized
        // returns zero and second ends up at the rock centre.
        second = rockPosition + (((third + first) / 2 - rockPosition).normalized) * rockRadius;
    }

    /// <summary>
    /// Keeps second and third around the new rock but moves first onto the circle around oldRock,
    /// toward a point halfway between the archer and a step along its heading to second. The run
    /// therefore leaves the old cover first.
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

    public void attack() {
        // Fires only when the cooldown has passed and, if a predictor is set, more than 0.25 s
        // have passed since its last collision. Otherwise it queues a 0.1 s wait spent facing the
        // player.
        if (Time.time >= nextAttack && 
            (predictor == null || predictor.timeSinceLastCollision > 0.25f)) {
            nextAttack = Time.time + attackDelay;
            // The archer stands, shoots once, and then sits again only while it has a rock and
            // takeCover is on; the whole time it keeps facing the player.
            Add(While(Sequence(creature.Stand(), creature.Attack(Player.Instance.transform, 1), 
                                                         takeCover && rock ? creature.Sit() : Wait(0)), 
                          creature.LookAt(Player.Instance.transform)));

        } else {
            Add(While(Wait(0.1f), creature.LookAt(Player.Instance.transform)));
        }
    }
    public override void Update ()
    {
        // A missing rock triggers a cover search; if none is free, nothing is queued here and the
        // code below falls through to attacking.
        if(!rock)
        {
            if(findNewRock())
            {
                Vector3 first, second, third;
                findCurvedPosition(out first, out second, out third);
                Add(While(Sequence(new IEnumerator[] { creature.Stand(), creature.Run(second) }), creature.LookAt(second)));
                Add(While(Sequence(new IEnumerator[] { creature.Move(third), takeCover ? creature.Sit() : Wait(0) }), creature.LookAt(Player.Instance.transform)));
            }
        }

        if (CommandsCount() == 0) 
        {
            Vector3 playerPosition = Player.Instance.transform.position;
            Vector3 target = (transform.position - playerPosition).normalized;
            target.y = 0;
            Vector3 rockPosition = Vector3.zero;
            Vector3 direction = Vector3.zero;
            if(rock)
            {
                rockPosition = rock.transform.position;
                rockPosition.y = 0;
                direction = (rockPosition - playerPosition).normalized;
                direction.y = 0;
            }
            Vector3 position = transform.position - playerPosition;
            // Relocation is considered only if another cover exists. It also needs the player
            // within 1500/256 (about 5.86) units of the rock, or nearly overhead: the vector from
            // archer to player is within 30 degrees of straight up.
            if(Cover.Covers.Count > 1 && rock && (Vector3.Distance(playerPosition, rockPosition) < (1500f / ROBOT_FANATASY_CONVERSTATION_RATIO) || Vector3.Angle(Vector3.up, (-position).normalized) < 30))
            {
                // findNewRock runs before the coin flip. A failed 50% roll therefore still
                // switches the claimed cover and rock, and the archer then attacks from where it
                // stands.
                if(findNewRock() && Randomer.Chance(50))
                {
                    Vector3 first, second, third;
                    // rockPosition was read before findNewRock changed rock, so it still holds the
                    // old cover's flattened position.
                    findCurvedPosition(rockPosition, out first, out second, out third);
                    Add(While(Sequence(creature.Stand(), creature.Run(false, false, first, second)), creature.LookAt(second)));
                    Add(While(Sequence(creature.Move(third), takeCover? creature.Sit() : Wait(0)), creature.LookAt(Player.Instance.transform)));
                }
                else
                {
                    attack();
                }
            }
            else if (rock && Vector3.Angle(target, direction) > coverAngle && Randomer.Chance(50))
            {
                // The archer moves back behind the rock when it has drifted more than coverAngle
                // degrees from the player-to-rock line, but only on half of the calls where this
                // holds.
                Vector3 next = findNewPosition();
                Add(While(Sequence(creature.Move(findNewPosition()), 
                          takeCover? creature.Sit() : Wait(0.1f)), 
                          creature.LookAt(Player.Instance.transform)));
            }
            else
            {
                attack();
            }
        }
        Tick();
    }
}
