/*
 * Reports weapon hits to the grader and sets HP to infinity before and after the base hit
 * handling, so it never runs out.
 */
using UnityEngine;

public class Unbreakable : Breakable {

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true) {
        if (weapon != null) Grader.ReportHit(this, this, weapon);
        HP = Mathf.Infinity;
        base.OnHit(weapon, collision, destroy);
        HP = Mathf.Infinity;
    }
}
