/*
 * Enemy that reports weapon hits to Grader and pins HP at infinity both before and after the base
 * hit handling.
 */
using UnityEngine;

public class Undead : Enemy
{

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
    {
        if(weapon != null)
        { 
            Grader.ReportHit(this, this, weapon);
        }
        HP = float.PositiveInfinity;
        base.OnHit(weapon, collision, destroy);
        HP = float.PositiveInfinity;
    }
}
