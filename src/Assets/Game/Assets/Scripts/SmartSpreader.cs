/*
 * Spawns arcade enemies by splitting the arcade's point budget into a high pool and a low pool and
 * spending them on creatures chosen by rate. Runner loops while game time is left. At most once
 * per StepDelay it recomputes the pools, sometimes pausing instead when the monsters already on
 * the board are weak. At most once per SpawnDelay, when a slice is free and points remain, it
 * places NextPrefab's enemy. NextPrefab drains HighPoints before LowPoints, and each pick comes
 * from a random walk on rate.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class SmartSpreader : Spreader
{
    private float lastSpawn;
    private int HighPoints;
    private int HighSpawns;
    private int LowPoints;
    private int TotalPoints => HighPoints + LowPoints;
    private int highID;
    private int lowID;
    /// <summary>
    /// The high share of a fresh budget: 30 points give 20 high and 10 low.
    /// </summary>
    private const float highLowRatio = 2f / 3;

    private string lowDebug = string.Empty;
    private string highDebug = string.Empty;

    public SmartSpreader(Arcade arcade) : base(arcade)
    {
    }

    public override IEnumerator Runner()
    {
        // Starting at -100 makes the first pass recompute the pools at once.
        float lastMerge = -100;
        while (GameTime.TimeLeft > 0)
        {
            // With no free slice it checks again every 0.05 s.
            if (!arcade.EmptySliceExists())
            {
                yield return new WaitForSeconds(0.05f);
                continue;
            }
            bool spawn = false;
            if (lastMerge + arcade.StepDelay() < Time.time)
            {
                int points = arcade.GetPoints();
                int monsters = arcade.MonstersPoints();
                int left = points - monsters;
                if (arcade.Monsters() > 1)
                {
                    // With more than one monster, where the strongest is below 2/3 of the arcade
                    // rate or the average is below 1/3, the total ratio is above 0.7, and a roll
                    // of 0 to 70 out of 0 to 99 (71%) comes up, it waits 0.5 s without
                    // recomputing.
                    if ((arcade.MaxMonstersRate() < arcade.Rate() * highLowRatio ||
                         arcade.AverageMonstersRate() < arcade.Rate() * (1f/3)) &&
                        (arcade.GetTotalRatio() > 0.7f &&
                         Random.Range(0, 100) <= 70))
                    {
                        AddLowDebugString("Cooldown");
                        yield return new WaitForSeconds(0.5f);
                        continue;
                    }
                    // Otherwise there is a 31% pause while the total ratio is above 0.7.
                    if (Random.Range(0, 100) <= 30 && arcade.GetTotalRatio() > 0.7f)
                    {
                        AddLowDebugString("Wait");
                        yield return new WaitForSeconds(0.5f);
                        continue;
                    }
                }
                // left is the budget not yet held by living monsters. When it is below 2/3 of the
                // budget it all goes to the high pool, but 21% of the time it is split instead:
                // left 7 gives RoundToInt(3.5) = 4 high and 3 low. Without the split, LowPoints
                // keeps its earlier value.
                if (left < points * highLowRatio)
                {
                    HighPoints = left;
                    bool isLow = arcade.AverageMonstersRate() < arcade.Rate() * (1f/3);
                    if (Random.Range(0, 100) <= 20)
                    {
                        AddLowDebugString("Give to low.");
                        HighPoints = Mathf.RoundToInt(left*0.5f);
                        LowPoints = left - HighPoints;
                    }
                    else if (isLow && Random.Range(0, 50) <= 50)
                    {
                    }
                }
                else
                {
                    // Example: 30 points with 5 held by monsters leaves 25, which is not below 20,
                    // so high is 20 and low is 10.
                    HighPoints = (int)(points * highLowRatio);
                    LowPoints = points - HighPoints;
                }
                // Resetting HighSpawns returns GetNextHighEnemy's weights to their base values.
                HighSpawns = 0;
                lastMerge = Time.time;
            }
            if (lastSpawn + arcade.SpawnDelay() < Time.time && TotalPoints > 0) spawn = true;
            if (spawn)
            {
                Enemy prefab = NextPrefab();
                Enemy enemy = Object.Instantiate(prefab);
                enemy.RestoreHP();
                enemy.transform.parent = arcade.transform;
                // The free slice position is scaled by 1.5 in the arcade's local space.
                enemy.transform.localPosition = arcade.FindEmptySlice(enemy) * 1.5f;
                enemy.transform.localScale = prefab.transform.localScale;
                lastSpawn = Time.time;
                arcade.AddEnemy(enemy);
            }
            else yield return new WaitForSeconds(0.05f);
        }
    }

    public override Enemy NextPrefab()
    {
        if (HighPoints > 0)
        {
            // The cap is the arcade rate, rounded and kept between 1 and the high points left.
            int maxRate = Mathf.Clamp(Mathf.RoundToInt(arcade.Rate()), 1, HighPoints);
            CreatureRate enemy = GetNextHighEnemy(maxRate);
            AddHighDebugString($"{highID++}.High:{enemy.gameObject.name} Rate:{enemy.Rate} Pts:{HighPoints} Max:{maxRate}");
            // Once HighPoints reaches zero or below, later calls draw from the low pool.
            HighPoints -= enemy.Rate;
            HighSpawns++;
            return enemy.GetComponent<Enemy>();
        }
        else
        {
            // The low cap is random in [0, LowPoints), clamped to between 1 and half of MaxRate.
            int maxRate = Mathf.Clamp(UnityEngine.Random.Range(0, LowPoints), 1, arcade.MaxRate / 2);
            CreatureRate enemy = GetNextLowEnemy(maxRate);
            AddLowDebugString($"{lowID++}.Low:{enemy.gameObject.name} Rate:{enemy.Rate} Pts:{LowPoints}");
            LowPoints -= enemy.Rate;
            return enemy.GetComponent<Enemy>();
        }
    }

    public void AddLowDebugString(string s)
    {
        lowDebug += s + "\n";
        // When there are more than six newlines, the oldest line is removed, keeping the last six.
        if (Extender.Count(lowDebug, '\n') > 6) lowDebug = lowDebug.Substring(lowDebug.IndexOf('\n') + 1);
    }

    public void AddHighDebugString(string s)
    {
        highDebug += s + "\n";
        if (Extender.Count(highDebug, '\n') > 6) highDebug = highDebug.Substring(highDebug.IndexOf('\n') + 1);
    }

    /// <summary>
    /// The value from Randomer.Gen picks a step: 0 adds one, 1 subtracts one, 3 scales by 0.7 and 4
    /// by 1.5 (both try again), and any other value keeps rate. Each high spawn moves 10 weight
    /// from the first and third entries to the others. Example: rate 6 scaled to 9, then +1 to 10,
    /// with 8 points and cap 7, ends at 7. After 20 tries the clamped rate indexes GradeList
    /// through RandomInRate.
    /// </summary>
    public CreatureRate GetNextHighEnemy(int rate)
    {
        int i = 0;
        int maxRate = Mathf.RoundToInt(arcade.Rate());
        while (i < 20)
        {
            i++;
            switch (Randomer.Gen(new[] {35f - 10 * HighSpawns, 20f + 10 * HighSpawns, 35f - 10 * HighSpawns, 15f + 10 * HighSpawns, 15f + 10 * HighSpawns}))
            {
                case 0:
                    rate = rate + 1;
                    break;
                case 1:
                    rate = rate - 1;
                    break;
                case 3:
                    rate = (int) (rate*0.7f);
                    continue;
                case 4:
                    rate = (int) (rate*1.5f);
                    continue;
            } 
            if (HighPoints <= rate) rate = HighPoints;
            if (rate > maxRate) rate = maxRate;
            break;
        }
        return arcade.GradeList[arcade.RandomInRate(Mathf.Clamp(rate, 1, maxRate))];
    }

    public CreatureRate GetNextLowEnemy(int rate)
    {
        int i = 0;
        int maxRate = Mathf.RoundToInt(arcade.Rate());
        while (i < 20)
        {
            i++;
            // The same walk with fixed weights, bounded by LowPoints rather than HighPoints.
            switch (Randomer.Gen(new[] {15f, 35f, 20f, 30f, 5f}))
            {
                case 0:
                    rate = rate + 1;
                    break;
                case 1:
                    rate = rate - 1;
                    break;
                case 3:
                    rate = (int) (rate*0.7f);
                    continue;
                case 4:
                    rate = (int)(rate*1.5f);
                    continue;
            } 
            if (LowPoints <= rate) rate = LowPoints;
            if (rate > maxRate) rate = maxRate;
            break;
        }
        return arcade.GradeList[arcade.RandomInRate(Mathf.Clamp(rate, 1, maxRate))];
    }

    /// <summary>
    /// Replaces the base OnGUI with an empty body.
    /// </summary>
    public override void OnGUI() { }
}
