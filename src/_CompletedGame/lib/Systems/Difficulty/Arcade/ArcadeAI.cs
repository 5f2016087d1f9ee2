using System.Collections;
using UnityEngine;

// Arcade monster: after AwakeTime it walks to Target, the contact point in front of the teleport
// machine that Arcade.PredictContactPoint gave it, looking where it goes. One that gets there is
// missed: in survival ScoreRewarder.Missed takes it (a miss counts, it grids out), otherwise the
// grader counts the miss; either way it leaves the board in a red grid-out. While dancing (party
// time in survival) it stays where it is.
public class ArcadeAI : AI {
    public Vector3 Target;
    public float AwakeTime;

    bool dancing;

    public void Start() {
        Add(Approach(), false);
    }

    public void StartDancing() {
        dancing = true;
        if (creature && creature.animator) {
            creature.animator.SetBool("Dance", true);
        }
    }

    public void StopDancing() {
        dancing = false;
        if (creature && creature.animator) {
            creature.animator.SetBool("Dance", false);
        }
    }

    IEnumerator Approach() {
        yield return Wait(AwakeTime);
        while (dancing) {
            yield return null;
        }
        yield return While(creature.Run(Target, false, true), creature.LookAt(Target));
        Enemy enemy = GetComponent<Enemy>();
        if (enemy == null || enemy.dead) {
            yield break;
        }
        enemy.dead = true;
        enemy.enabled = false;
        if (Chapter.Current is ArcadeSurvival) {
            ScoreRewarder.Missed(enemy);
            yield return Wait(2.5f);
        } else {
            ArcadeGrader.GetCurrent().Missed(enemy);
        }
        yield return creature.GridOutRed(0.5f);
        Destroy(gameObject);
    }
}
