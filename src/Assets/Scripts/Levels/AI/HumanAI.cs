/*
 * Drives a human unit that walks a scripted route while shooting, then leaves the level. `Defend`
 * queues the `defend` coroutine. It follows a Catmull-Rom curve through the given points while
 * `KillAll` keeps picking and shooting targets. It then steps three units past the last point,
 * grids out and destroys itself. `GetEnemy` and `CanHit` share the `inPosition` flag. While it is
 * false, only hits closer than 5 units count.
 */
using Grid;
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class HumanAI : AI
{
    /// <summary>
    /// Set to false at the start of `defend`. While false, `CanHit` and `GetEnemy` accept only ray
    /// hits under 5 units away.
    /// </summary>
    bool inPosition;

    public void Defend(Vector3[] positions, float time)
    {
        Add(defend(positions, time));
    }

    public IEnumerator defend(Vector3[] positions, float time)
    {
        inPosition = false;
        // Turns toward the first point before moving, so the walk starts facing the route.
        transform.LookAt(positions[0]);
        var curve = Interpolate.NewCatmullRom(positions, 10);
        yield return While((creature as Human).SmartMove(curve), KillAll());

        // Needs at least two positions. The exit direction is the last segment, e.g. (0,0,0) to
        // (0,0,2) gives (0,0,1), and the unit then moves to a point 3 units further along it.
        var dir = positions[positions.Length - 1] - positions[positions.Length - 2];
        dir.Normalize();
        yield return While(creature.SmartMove(transform.position + dir * 3), KillAll());
        // Keeps moving toward the exit point while `GridOut` runs, and only then destroys the
        // object.
        yield return While(creature.GridOut(1, true), creature.SmartMove(transform.position + dir * 3));
        Destroy(gameObject);
    }

    public IEnumerator Reload()
    {
        creature.animator.SetTrigger("Reload");
        yield return new WaitForSeconds(1);
    }


    public IEnumerator KillAll()
    {
        // A destroyed Unity object compares as false, so the loop ends once this object is
        // destroyed.
        while (gameObject)
        {
            var enemy = GetEnemy();
            if (enemy != null)
                yield return While(LookAtAttack(enemy), creature.LookAt(enemy.transform));
            else
                creature.LookAtStep(transform.position + transform.parent.TransformPoint(creature.move.direction));
            yield return (0);
        }
    }
    /// <summary>
    /// Casts from the first attack origin toward the enemy's center. It returns true only if the
    /// first collider hit belongs, through `MainTarget`, to that same enemy and passes the distance
    /// rule.
    /// </summary>
    public bool CanHit(Enemy en)
    {
        RaycastHit hit;
        if (Physics.Raycast(creature.attack[0].origin.position, en.creature.center.position - creature.attack[0].origin.position, out hit))
        {
            MainTarget target;
            if ((target = hit.collider.GetComponent<MainTarget>()) != null)
                if (target.MainObject == en.gameObject)
                {
                    // Parsed as (`!inPosition` && distance < 5) || `inPosition`.
                    if (!inPosition && hit.distance < 5 || inPosition)
                    {
                        return true;
                    }
                }
        }
        return false;
    }
    /// <summary>
    /// Picks the nearest live, enabled enemy that is within 90 degrees of the movement direction
    /// and hittable. It returns null when there is no current chapter or no candidate. Squared
    /// distances are compared, so no square root is taken.
    /// </summary>
    public Enemy GetEnemy()
    {
        var dist = Mathf.Infinity;
        Enemy te = null;
        if (Chapter.Current != null)
            foreach (var enemy in Chapter.Current.Enemies)
            {
                RaycastHit hit;
                if (enemy && enemy.enabled && !enemy.dead)
                {
                    if (Vector3.Angle(transform.parent.TransformPoint(creature.move.direction), enemy.transform.position - transform.position) < 90)
                    {
                        if (creature.CanHit(enemy.gameObject, enemy.creature.center, out hit))
                        {
                            if (!inPosition && hit.distance < 5 || inPosition)
                            {
                                var d = (transform.position - enemy.transform.position).sqrMagnitude;
                                if (d < dist)
                                {
                                    dist = d;
                                    te = enemy;
                                }
                            }
                        }
                    }
                }
            }
        return te;
    }

    public IEnumerator LookAtAttack(Enemy target)
    {
        var centr = target.creature.center;
        // At most 20 passes. A pass in which the target is out of the firing cone still uses one
        // count.
        for (int i = 0; target && target.HP > 0 && i < 20; i++)
        {
            var vector = target.transform.position - transform.position;
            // Height is dropped, so the facing test is horizontal only.
            vector.y = 0;
            var angle = Vector3.Angle(transform.forward, vector);
            // If the target stands exactly on this unit, the angle is meaningless, so the unit
            // fires anyway.
            var isZero = vector.sqrMagnitude < float.Epsilon;
            if (angle < 30 || isZero)
            {
                yield return creature.AttackRandom(centr);
            }
            else
                yield return 0;

        }
    }
}
