/*
 * Collects per-stage statistics in static fields and turns them into scores, stars, experience and
 * gem rewards. ReportStartStage resets the counters and loads the stage's experience, prize gems,
 * numbers and target time. The other Report methods then add up shots, misses, hits, injuries,
 * pickups and spending during play. ReportEndStage records the outcome, health and time, computes
 * the gems, and sends named analytics events through GAW. The getters read this shared state, so
 * their results mean something only after the start and end reports.
 */
using System;
using UnityEngine;

public class Grader
{
    public enum Action
    {
        Shoot,
        Special,
        GetBack
    }
	

	
    public enum Injury
    {
        Player,
        Tank,
        Solider,
        Chopper
    }
	
	static int injuries = 0;
	
    static int score = 0;
    static int shoots = 0;
    static int hits = 0;
    static int misses = 0;
    static float timePlayed = 0;
	static bool win = false;
    static float timeMin;
    static int gemsSpend = 0;
    static int enemyForce = 0;
    static int exp;
    static float stageProgress;
    static float hpPercent;
    static int stageNumber;
    static int chapterNumber;
    static int getBack;
    static int prizeGems;
    static int gemsCollected;
    static int gems;
    /// <summary>
    /// Shoot and Special both count as shots, the divisor for Accuracy. GetBack is counted
    /// separately for the end report.
    /// </summary>
    public static void ReportPlayerAction(UnityEngine.Object sender, Action action)
    {
        if (action == Action.Shoot || action == Action.Special)
        {
            shoots ++;
        }
        if (action == Action.GetBack)
        {
            getBack ++;
        }
        
    }

    public static void ReportAction(UnityEngine.Object sender, EnemyType type, Action action)
    {
        
    }

    /// <summary>
    /// Only hits from weapons tagged PlayerShoot are counted.
    /// </summary>
    public static void ReportHit(UnityEngine.Object sender, Destroyable destroyable, Weapon weapon)
    {
        if(weapon.CompareTag("PlayerShoot"))
            hits ++;
    }

    public static bool Won()
    {
        return win;
    }

    public static void ReportPlayerMiss(UnityEngine.Object sender, Weapon weapon, Action action)
    {
        misses ++;
    }

    public static void ReportDead(UnityEngine.Object sender, Enemy enemy, EnemyType type)
    {
        
    }

    /// <summary>
    /// Only Coin pickups add to gemsCollected, by their Currency value.
    /// </summary>
    public static void ReportPick(UnityEngine.Object sender, Pickable type)
    {
        Coin coin = type as Coin;
        if (coin != null)
        {
            gemsCollected += coin.Currency;
        }
    }

    public static void ReportSpawn(UnityEngine.Object sender, Pickable type)
    {
        
    }

    public static bool IsPerfect()
    {
        return injuries == 0;

    }

    public static void ReportInjury(UnityEngine.Object sender, Injury type)
    {
        injuries++;
    }

    /// <summary>
    /// Force adds up across chapters until Reset and is the yardstick Efficiency measures gem
    /// spending against.
    /// </summary>
    public static void ReportEndLevel(Chapter level)
    {
        enemyForce += level.TotalForce();
    }

    /// <summary>
    /// Reset runs first so counters from an earlier stage do not carry over.
    /// </summary>
    public static void ReportStartStage(Stage stage)
    {
        Reset();
        exp = stage.Exp;
        prizeGems = stage.GemsPrize;
        
        stageNumber = stage.StageNumber;
        chapterNumber = stage.ChapterNumber;
        timeMin = stage.TimeScore;
    }

    public static int StageNumber()
    {
        return stageNumber;
    }

    public static int ChapterNumber()
    {
        return chapterNumber;
    }

    public static int BonusGems()
    {
        if (!win)
            return 0;
        int gems = prizeGems;
        
        int stars = Stars();
        return gems;
    }

    /// <summary>
    /// Stores the result in gems, which StageGems and the Collected event read. The first-win bonus
    /// is added only on a win when the user has not played this game, stage and chapter before and
    /// gem data exists.
    /// </summary>
    public static void CalculateGems()
    {
        gems = BonusGems();
        if (win && !User.Current.DidPlayChapter(GameManager.Instance.selectedGame, StageNumber(), ChapterNumber()))
        {
            //Extra gems for winner first time
            GemData gemData =
                PowerManager.GetGemsData(GameManager.Instance.selectedGame, StageNumber(), ChapterNumber());
            if (gemData != null)
            {
                gems += gemData.firstWin;
            }
        }
    }

    public static void ReportEndStage(Stage stage, Stage.EndState state)
    {
        // win is set before CalculateGems and the scoring helpers run, because they return 0 or
        // skip bonuses when it is false.
        win = state == Stage.EndState.Win;

        if (win)
        {
            stageProgress = 1;
        }
        else
        {
            // On a loss, progress is deaths over lives, e.g. 2 deaths of 3 lives gives about 0.67.
            stageProgress = (float)stage.totalDeaths/stage.totalLives;
        }
        hpPercent = Player.Instance.HP/Player.Instance.FullHP;
		
        // Seconds since the stage started. Exp and ScoreReal divide timeMin by this value.
        timePlayed = Time.time - stage.TimeStarted;
        CalculateGems();

        string nameResult = "Stage:Lose:";

        // Arcade play skips the First and Progress events. In both branches Quit sends only Count
        // and Time and returns before the full report.
        if (GameManager.Instance.IsArcade)
        {
            switch (state)
            {
                case Stage.EndState.Win:
                    nameResult = "Stage:Win:";
                    break;
                case Stage.EndState.Lose:
                    nameResult = "Stage:Lose:";
                    break;
                case Stage.EndState.Quit:
                    nameResult = "Stage:Quit:";
                    GAW.NewEventArea(nameResult + "Count");
                    GAW.NewEventArea(nameResult + "Time", timePlayed);
                    GAW.SetCustomArea("Menu");
                    return;
            }
        }
        else
        {
            switch (state)
            {
                case Stage.EndState.Win:
                    nameResult = "Stage:Win:";
                    // The First event fires when the user holds zero stars for this stage, chapter
                    // and difficulty.
                    if (User.Current.GetStars(StageNumber(), ChapterNumber(), GameManager.Instance.difficulty) == 0)
                    {
                        GAW.NewEventArea(nameResult + "First");
                    }
                    break;
                case Stage.EndState.Lose:
                    nameResult = "Stage:Lose:";
                    if (!User.Current.DidPlayChapter(GameManager.Instance.selectedGame, StageNumber(), ChapterNumber()))
                    {
                        GAW.NewEventArea(nameResult + "First");
                    }
                    GAW.NewEventArea(nameResult + "Progress", Progress());
                    break;
                case Stage.EndState.Quit:
                    nameResult = "Stage:Quit:";
                    GAW.NewEventArea(nameResult + "Count");
                    GAW.NewEventArea(nameResult + "Time", timePlayed);
                    GAW.SetCustomArea("Menu");
                    return;
            }
        }
        GAW.NewEventArea(nameResult + "Get Backs", getBack);
        GAW.NewEventArea(nameResult + "Count");
        GAW.NewEventArea(nameResult + "Time", timePlayed);
        GAW.NewEventArea(nameResult + "Accuracy", Accuracy());
        GAW.NewEventArea(nameResult + "Spent", gemsSpend);

        // A win adds the reward gems from CalculateGems to the coins picked up.
        if (win)
        {
            GAW.NewEventArea(nameResult + "Collected", gemsCollected + gems);
        }
        else
        {
            GAW.NewEventArea(nameResult + "Collected", gemsCollected);
        }

        GAW.NewEventArea(nameResult + "Health", HP());
        GAW.NewEventArea(nameResult + "Exp", Exp());
        GAW.NewEventArea(nameResult + "Effiecincy", Efficiency());
        GAW.NewEventArea(nameResult + "Score", ScoreReal());



        GAW.SetCustomArea("Menu");
    }

    public static void ReportGemSpend(int gemsSpent)
    {
        gemsSpend += gemsSpent;
    }

    public static float Efficiency()
    {
        // Spending up to a tenth of the enemy force scores 100, and more spending lowers it
        // inversely. E.g. force 200 gives 20, and 40 gems spent gives 20/40*100 = 50.
        float force = enemyForce / 10f;//Force value to good efficecincy = 1
        if (gemsSpend < force)
        {
            return 100;
        }
        return force / gemsSpend * 100;
    }

    /// <summary>
    /// Percentage of shots that did not miss, e.g. 10 shots with 2 misses gives 80. With no shots
    /// the result is 100.
    /// </summary>
    public static float Accuracy()
    {
        if (shoots == 0)
            return 100;
        return (1 - (float)misses/shoots)*100;
    }

    public static int ExpMultiplier()
    {
        return exp;
    }

    public static float Progress()
    {
        return stageProgress;
    }
    
    public static int Exp()
    {
        return Exp(Accuracy(), HP(), timeMin / timePlayed, Efficiency(), Progress(), exp);
    }

    /// <summary>
    /// Experience is the score as a percentage of the stage's base exp, truncated to an int. E.g.
    /// score 53 with stageExp 200 gives 106.
    /// </summary>
    public static int Exp(float acc, float hp, float time, float eff, float progress, int stageExp)
    {
        float coeficient = .01f;
        float score = ScoreReal(acc, hp, time, eff, progress);

        float exp = score*coeficient*stageExp;
        return (int) exp;
    }

    /// <summary>
    /// Efficiency is passed as a fixed 100. Its weight in the score is zero.
    /// </summary>
    public static float  ScoreReal()
    {
        return ScoreReal(Accuracy(), HP(), timeMin/ timePlayed, 100, stageProgress);
    }

    public static float ScoreReal(float acc, float hp, float time, float eff, float progress)
    {
        if (!win)
        {
            return 0;
        }

        // A win with progress below 1 gets a flat tier: under one third scores 0, under two thirds
        // 10, otherwise 20.
        if (progress < 1)
        {
            if (progress < .6666667f/2)
            {
                return 0; //zero points
            }
            else if (progress < .6666667f)
            {
                return 10; //One star
            }
            else
            {
                return 20; //Two star
            }
        }

        // Full progress scores 10% accuracy plus 90% health, each clamped to 0..1. E.g. accuracy
        // 80 and health 50 give (0.08 + 0.45) * 100 = 53.
        float acc_c = .1f;
        float time_c = 0f;
        float hp_c = .9f;
        float eff_c = 0f;

        float timeN = Mathf.Clamp(time, 0, 1);
        float accN = Mathf.Clamp(acc / 100f, 0, 1);
        float hpN = Mathf.Clamp(hp / 100f, 0, 1);
        float effN = Mathf.Clamp(eff / 100, 0, 1);



        float score = (time_c * timeN + acc_c * accN + hp_c * hpN + eff_c * effN) * 100;

		return score;
    }

    public static int StageGems()
    {
        return gems;
    }

    public static int Gems()
    {
        return gemsCollected;
    }

    public static float HP()
    {
        return hpPercent*100;
    }

    public static int Injuries()
    {
        return injuries;
    }

    public static float TimePlayed()
    {
        return timePlayed;
    }

    public static int Stars()
    {
        if (!win)
            return 0;
        return CalcStars(ScoreReal());
	}

    /// <summary>
    /// The thresholds are strict, so a score of exactly 80 gives 2 stars and a tier score of 20
    /// gives 1.
    /// </summary>
    public static int CalcStars(float score)
    {
        if (score > 80)
        {
            return 3;
        } 
        if (score > 50)
        {
            return 2;
        } 
        if (score < 1)
        {
            return 0;
        }
        return 1;
    }
    
    public static int GemsSpent()
    {
        return gemsSpend;
    }

    public static int GemsCollected()
    {
        return gemsCollected;
    }

    /// <summary>
    /// exp, the stage and chapter numbers, progress, health and gems are not cleared here. The next
    /// start or end report overwrites them.
    /// </summary>
    public static void Reset()
    {
        gemsCollected = 0;
        injuries = 0;
        score = 0;
        shoots = 0;
        hits = 0;
        misses = 0;
        timePlayed = 0;
        timeMin = 0;
        win = false;
        gemsSpend = 0;
        
        enemyForce = 0;
        getBack = 0;

        prizeGems = 0;
    }
}
