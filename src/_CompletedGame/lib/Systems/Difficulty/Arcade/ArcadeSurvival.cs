/*
 * Ends the run at two grader misses instead of on a timer. It jitters the wait delay and close
 * chance by up to 0.1. It offers one revival per miss streak, pausing spawn limits until OnRevival
 * restores them.
 */
using UnityEngine;

public class ArcadeSurvival : Arcade {
    public override bool Dead() {
        if (grader == null) {
            return false;
        }
        return grader.MissedCount >= 2;
    }

    public override float WaitDelay() {
        return Graphs.AwakeDelay.Evaluate(GameGraph.Evaluate(GameTime.TimePassed)) + Random.Range(-0.1f, 0.1f);
    }

    public override bool IsMinDistance() {
        return Randomer.Chance((Graphs.CloseChance.Evaluate(GameGraph.Evaluate(GameTime.TimePassed)) + Random.Range(-0.1f, 0.1f)) * 100);
    }

    bool revival;
    int lastLimit;

    public void Update() {
        if (grader == null) {
            grader = ArcadeGrader.GetCurrent();
            if (grader == null) {
                return;
            }
        }
        // The revival flag stops the offer from repeating every frame. Zeroing LimitTotal makes
        // GetPoints return 0 while the offer is shown.
        if (grader.MissedCount >= 2 && revival == false) {
            revival = GameManager.Instance.ShowRevival(1.5f);
            if (revival) {
                lastLimit = LimitTotal;
                LimitTotal = 0;
                TotalPoints = 0;
            }
        }
    }

    public void OnRevival() {
        LimitTotal = lastLimit;
        this.DelayAction(1, () => {
            revival = false;
            // Resetting misses to 1 means one further miss reaches the two-miss threshold again.
            grader.MissedCount = 1;
        });
    }
}
