/*
 * Sets up and scores an arcade stage. Awake loads the player's arcade chapter and keeps one
 * survival level that matches its difficulty. When the stage ends, the score is recorded and the
 * difficulty is nudged according to how long the player lasted.
 */
using UnityEngine;

public class ArcadeStage : Stage {
    /// <summary>
    /// Static, so the count of consecutive short runs persists across stage instances.
    /// </summary>
    public static int ArcadeLoses;
    public AudioClip EndClip;
    public ArcadeSurvival[] ArcadeDifficulties;
    public float RewardMultiplier = 1f;

    ChapterData mChapter;

    public void Awake() {
        mChapter = User.Current.GetArcadeChapter();
        // Clamps the stored difficulty to a valid index; for example, difficulty 6 with three
        // entries selects index 2.
        var i = Mathf.Clamp((int)mChapter.difficulty , 0 , ArcadeDifficulties.Length - 1);
        Levels.Clear();
        Levels.Add(ArcadeDifficulties[i]);
    }

    public override void OnLevelEnd(Chapter level) {
    }

    public override void OnLevelStart() {
        
    }

    public override void OnStageStart() {
        Grader.Reset();
        GameTime.TimePassed = 0f;
        StartLevel();
    }

    public override void OnStageEnd(EndState state) {
        // If no arcade grader was started, nothing is graded or saved.
        if (ArcadeGrader.GetCurrent() == null) {
            return;
        }
        ArcadeGrader.ArcadeEnd(this, state);
        UpdateArcadeScore();
        User.Current.UpdateEndLevel(GameManager.Instance.selectedGame, StageNumber, ChapterNumber, true, Time.time - TimeStarted, ArcadeGrader.GetLast().FinalScore(), mChapter.difficulty);
    }

    void increaseDifficulty() {
        mChapter.difficulty += 1;
        if (mChapter.difficulty > 4) {
            mChapter.difficulty = 4;
        }
    }

    void decreaseDifficulty() {
        mChapter.difficulty -= 1;
        if (mChapter.difficulty < 0) {
            mChapter.difficulty = 0;
        }
    }

    public void UpdateArcadeScore() {
        var time = GameTime.TimePassed;
        // Runs over 110 seconds raise difficulty (capped at 4). Two consecutive runs under 90
        // seconds lower it (floored at 0). Anything in between clears the loss streak.
        if (time > 110) {
            ArcadeLoses = 0;
            increaseDifficulty();
        } else if (time < 90) {
            ArcadeLoses += 1;
            if (ArcadeLoses >= 2) {
                ArcadeLoses = 0;
                decreaseDifficulty();
            }
        } else {
            ArcadeLoses = 0;
        }
    }
}
