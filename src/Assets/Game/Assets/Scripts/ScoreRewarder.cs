/*
 * Turns enemy deaths and misses in arcade chapters into score popups, combo and blitz rewards, and
 * miss penalties. Start hooks OnEnemyAdd, which gives every added creature a death handler. Each
 * scoring death shows a score label and feeds ComboCounter, which groups kills that come within
 * 0.05 s of each other. A group of three or more goes to Combo, and BlitzCounter checks whether
 * combos follow each other inside a time window that shrinks as the chain grows. The static
 * instance set in Awake lets static calls such as Missed, RedExplosion and IsInBlitz reach the
 * live component.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public partial class ScoreRewarder : MonoBehaviour
{
    public Arcade Arcade;
    public AudioClip RewardSound;
    public WindowGUI CarefulHint;
    public GameEffect BadEffect;

    /// <summary>
    /// Time of the last miss that was reported; misses less than 1.5 s after it are dropped.
    /// </summary>
    private float lastMissed;

    /// <summary>
    /// Kills in the current combo window; set back to 0 when the window closes.
    /// </summary>
    private int combo;

    private bool comboRunning;

    /// <summary>
    /// Time.time at which the current combo window closes; every kill moves it to 0.05 s after that
    /// kill.
    /// </summary>
    private float comboDuration;

    /// <summary>
    /// Positions of the kills in the current window, averaged to place the combo popup.
    /// </summary>
    private readonly List<Vector3> positions = new List<Vector3>();

    /// <summary>
    /// Length of the current blitz chain, kept between 1 and 7.
    /// </summary>
    private int blitzs;

    /// <summary>
    /// The -10 start places this before time zero, so the 5-second checks in ArcadeMusic and
    /// isInBlitz fail until BlitzCounter runs.
    /// </summary>
    [HideInInspector] public float lastBlitzTime = -10f;

    private bool blitzRunning;

    private static ScoreRewarder instance;

    public ArcadeGrader grader;

    private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    private void Awake()
    {
        // The most recently awakened rewarder is the one the static methods use.
        instance = this;
    }

    private void OnDestroy()
    {
        // Clearing the reference makes IsInBlitz return false after destruction.
        instance = null;
    }

    private void Start()
    {
        Arcade.OnEnemyAdd += OnEnemyAdd;
    }

    /// <summary>
    /// Does nothing outside survival. When inside is true it starts a copy of BadEffect, shows the
    /// missed popup and runs startGridOut on the enemy; when false it plays only RedExplosion.
    /// </summary>
    public static void Missed(Enemy enemy, bool inside = true)
    {
        if (!(Chapter.Current is ArcadeSurvival)) return;
        if (Time.time - instance.lastMissed < 1.5f) return;
        instance.lastMissed = Time.time;
        ArcadeGrader.GetCurrent().Missed(enemy);
        if (inside)
        {
            // 0.78125 units above the rewarder, the same offset used for score labels.
            Vector3 position = instance.transform.position + Vector3.up * 0.78125f;

            GameEffect Effect = instance.BadEffect;
            GameObject prefab = instance.MissedPopup;

            Instantiate(Effect).StartEffect(instance.gameObject);
            GUIManager.Instance.Add3DGUI(prefab, position);
            instance.StartCoroutine(startGridOut(enemy));
        }
        else RedExplosion();
    }

    public static void RedExplosion()
    {
        GameObject particle = Object.Instantiate(instance.MissedEffect2, Board.Current.transform.position, Quaternion.identity);
        particle.transform.parent = Stage.Current.transform;
        // The careful hint opens 2.5 s after the first miss only, and only when arcade tips are
        // on.
        if (instance.Arcade.grader.MissedCount == 1 && instance.Arcade.ShowArcadeTips())
        {
            instance.DelayAction(2.5f, () =>
            {
                GUIManager.Instance.OpenWindow(instance.CarefulHint); 
            });
        }
    }

    /// <summary>
    /// Plays the explosion at once, then waits 1.5 s, spawns a particle at the enemy, waits for its
    /// 0.5 s red grid-out and destroys it.
    /// </summary>
    public static IEnumerator startGridOut(Enemy enemy)
    {
        RedExplosion();
        yield return new WaitForSeconds(1.5f);
        GameObject particle = Instantiate(instance.MissedEffect, enemy.transform.position, Quaternion.identity);
        particle.transform.parent = Stage.Current.transform;
        yield return enemy.StartCoroutine(enemy.creature.GridOutRed(0.5f));
        Destroy(enemy.gameObject);
    }

    private IEnumerator ArcadeMusic()
    {
        while (true)
        {
            // Every frame, the AudioSource is restarted if it is silent and a blitz was counted
            // within the last 5 s of game time.
            if (!GetComponent<AudioSource>().isPlaying) if (GameTime.TimePassed - lastBlitzTime <= 5) GetComponent<AudioSource>().Play();
            yield return 0;
        }
    }

    public void OnEnemyAdd(Enemy e)
    {
        // The lambda captures e, so the shared handler knows which enemy died.
        e.creature.AddDeathHandle((w, c) => OnEnemyDeath(e, w, c));
    }

    /// <summary>
    /// Only enemies with an enabled CreatureRate score. A positive rate uses the Score prefab; a
    /// zero or negative rate uses ScoreRed. The method returns false every time.
    /// </summary>
    public bool OnEnemyDeath(Enemy e, Weapon w, Collision c)
    {
        if(grader == null) grader = ArcadeGrader.GetCurrent();
        CreatureRate monster = e.GetComponent<CreatureRate>();
        if (monster && monster.enabled)
        {
            StartCoroutine(ComboCounter(e, w, c));
            if (monster.Rate > 0)
            {
                SpawnScore(monster.Rate, e.creature.center.position + Vector3.up * 0.78125f, Score);
            }
            else
            {
                SpawnScore(monster.Rate, e.creature.center.position + Vector3.up * 0.78125f, ScoreRed);
            }
        }
        return false;
    }

    /// <summary>
    /// BlitzCounter runs for every count of 3 or more, but counts above 7 match no case, so they
    /// are not reported and show no popup.
    /// </summary>
    public void Combo(int cmb, Vector3 position)
    {
        ArcadeGrader.Blitz blitz = ArcadeGrader.Blitz.None;
        if (cmb >= 3) blitz = BlitzCounter();
        switch (cmb)
        {
            case 3:
                grader.ReportCombo(ArcadeGrader.Combo.Combo3);
                SpawnCombo(position + Vector3.up * 1.5625f, Combo3, ArcadeGrader.Combo.Combo3, blitz);
                break;
            case 4:
                grader.ReportCombo(ArcadeGrader.Combo.Combo4);
                SpawnCombo(position + Vector3.up * 1.5625f, Combo4, ArcadeGrader.Combo.Combo4, blitz);
                break;
            case 5:
                grader.ReportCombo(ArcadeGrader.Combo.Combo5);
                SpawnCombo(position + Vector3.up * 1.5625f, Combo5, ArcadeGrader.Combo.Combo5, blitz);
                break;
            case 6:
                grader.ReportCombo(ArcadeGrader.Combo.Combo6);
                SpawnCombo(position + Vector3.up * 1.5625f, Combo6, ArcadeGrader.Combo.Combo6, blitz);
                break;
            case 7:
                grader.ReportCombo(ArcadeGrader.Combo.Combo7);
                SpawnCombo(position + Vector3.up * 1.5625f, Combo7, ArcadeGrader.Combo.Combo7, blitz);
                break;
        }
    }

    /// <summary>
    /// Each death starts this coroutine, but only the first of a window waits; later ones just add
    /// their position and push the deadline. Example: kills at 0, 0.03 and 0.07 s move the deadline
    /// to 0.12 s, and then Combo(3, average position) runs.
    /// </summary>
    public IEnumerator ComboCounter(Enemy e, Weapon w, Collision c)
    {
        positions.Add(e.transform.position);
        combo++;
        comboDuration = Time.time + 0.05f;
        if (!comboRunning)
        {
            // The reward sound plays once per window, on its first kill.
            if(RewardSound) Extender.Play(RewardSound, 0.85f);
            comboRunning = true;
            while (true)
            {
                while (comboDuration - Time.time > 0) yield return 0;
                comboRunning = false;
                if (combo >= 3)
                {
                    Vector3 position = Vector3.zero;
                    foreach (Vector3 item in positions) position += item;
                    // Positions and combo grow and clear together, so Count is at least 3 here and
                    // the division is safe.
                    position /= positions.Count;
                    Combo(combo, position);
                }
                positions.Clear();
                combo = 0;
                break;
            }
        }
    }

    /// <summary>
    /// Example: combos at 10, 13 and 17.6 s. The first starts a chain at 10 and gives None. The
    /// second is 3 s later, within the 5 s window, so it gives Blitz2 and moves lastBlitzTime to
    /// 13. The third is 4.6 s later, outside the 4.5 s window for length 3, so the chain starts
    /// again at 1.
    /// </summary>
    public ArcadeGrader.Blitz BlitzCounter()
    {
        if (!blitzRunning)
        {
            blitzs = 0;
            lastBlitzTime = GameTime.TimePassed;
        }
        blitzs++;
        blitzRunning = true;
        float blitztime = blitzTime(blitzs);
        if (GameTime.TimePassed - lastBlitzTime <= blitztime)
        {
            // A chain past 7 goes back to 1 with a warning and gives None.
            if (blitzs > 7)
            {
                Debug.LogWarning("Impossible blitz");
                blitzs = 1;
            }
            if (blitzs >= 2)
            {
                lastBlitzTime = GameTime.TimePassed;
                Vector3 position = Board.Current.transform.position;
                switch(blitzs)
                {
                    case 2:
                        grader.ReportBlitz(ArcadeGrader.Blitz.Blitz2);
                        SpawnBlitsz(position, Blitz2);
                        return ArcadeGrader.Blitz.Blitz2;
                    case 3:
                        grader.ReportBlitz(ArcadeGrader.Blitz.Blitz3);
                        SpawnBlitsz(position, Blitz3);
                        return ArcadeGrader.Blitz.Blitz3;
                    case 4:
                        grader.ReportBlitz(ArcadeGrader.Blitz.Blitz4);
                        SpawnBlitsz(position, Blitz4);
                        return ArcadeGrader.Blitz.Blitz4;
                    case 5:
                        grader.ReportBlitz(ArcadeGrader.Blitz.Blitz5);
                        SpawnBlitsz(position, Blitz5);
                        return ArcadeGrader.Blitz.Blitz5;
                    case 6:
                        grader.ReportBlitz(ArcadeGrader.Blitz.Blitz6);
                        SpawnBlitsz(position, Blitz6);
                        return ArcadeGrader.Blitz.Blitz6;
                    case 7:
                        grader.ReportBlitz(ArcadeGrader.Blitz.Blitz7);
                        SpawnBlitsz(position, Blitz7);
                        return ArcadeGrader.Blitz.Blitz7;
                }
            }
        }
        else
        {
            lastBlitzTime = GameTime.TimePassed;
            blitzs = 1;
        }
        return ArcadeGrader.Blitz.None;
    }

    /// <summary>
    /// The window shrinks as the chain grows, from 5 s down to 3.5 s; 8 logs an error and, like any
    /// other value outside 0 to 7, gets 1 s.
    /// </summary>
    private static float blitzTime(int blitz)
    {
        switch (blitz)
        {
            case 0:
            case 1: return 5.00f;
            case 2: return 5.00f;
            case 3: return 4.50f;
            case 4: return 4.00f;
            case 5: return 3.70f;
            case 6: return 3.50f;
            case 7: return 3.50f;
            case 8: Debug.LogError("Impossible Blitz"); break;
        }

        return 1;
    }

    public static bool IsInBlitz(int blitz)
    {
        if (instance == null) return false;
        return instance.isInBlitz(blitz);
    }

    private bool isInBlitz(int blitz)
    {
        // True while the chain has reached the asked-for length and the window for its current
        // length has not run out.
        return blitzs >= blitz && lastBlitzTime + blitzTime(blitzs) > GameTime.TimePassed;
    }

    public void SpawnBlitsz(Vector3 position, GameObject prefab)
    {
        // Shows the blitz banner as 2D GUI 0.35 s later.
        this.DelayAction(0.35f, () => GUIManager.Instance.Add2DGUI(prefab, position));
    }

    /// <summary>
    /// After 0.1 s, the popup's score is the combo's enum value plus the blitz's enum value, if
    /// there is a blitz.
    /// </summary>
    public void SpawnCombo(Vector3 position, GameObject prefab, ArcadeGrader.Combo combo, ArcadeGrader.Blitz blitz)
    {
        this.DelayAction(0.1f, () =>
        {
            ComboGUI label = GUIManager.Instance.Add3DGUI(prefab, position).gameObject.GetComponent<ComboGUI>();
            label.Score = (int) combo;
            if (blitz != ArcadeGrader.Blitz.None) label.Score += (int) blitz;
            label.UpdateScore();
        });
    }

    /// <summary>
    /// Positive scores get a "+" prefix; zero and negative scores show as they are. A prefab
    /// without a UILabel only logs an error.
    /// </summary>
    public void SpawnScore(int score, Vector3 position, GameObject prefab)
    {
        GameObject GUI = GUIManager.Instance.Add3DGUI(prefab, position);
        UILabel label = GUI.GetComponentInChildren<UILabel>();
        if (label != null)
        {
            if (score > 0)
                label.text = "+" + score.ToString();
            else
                label.text = score.ToString();
        }
        else
        {
            Debug.LogError("Null Score");
        }
    }
}
