/*
 * Decides after each arcade wave whether to spawn one special "magling" enemy, and which one, then
 * places it. OnWaveEnd picks a candidate with generateNext or generateNextSurvival, and TrySpawn
 * then checks timing, living maglings, TimeFreeze and the arcade limit before calling Spawn. The
 * candidate is kept in nextSpawn. Recent results, including nulls for waves with no spawn, go into
 * a history of at most ten entries, which steers later picks through GetPreviousSpawn. Candidates
 * are drawn by next() from weights in MaglingsChances, matched by index to Maglings and to
 * arcade.ChanceTimeline.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaglingsSpreader : MonoBehaviour 
{
    public List<GameEffectDropper> Maglings;
    public float[] MaglingsChances;

    Arcade arcade;
    /// <summary>
    /// Scratch copy of MaglingsChances that next() rewrites on every call, so the public weights
    /// are never changed.
    /// </summary>
    float[] chanesCache;
    /// <summary>
    /// Every magling this component has spawned; AliveMaglings prunes destroyed or dead entries
    /// from it.
    /// </summary>
    List<Enemy> aliveMaglings;
    List<Enemy> tempList;
    /// <summary>
    /// Oldest first; a null entry records a wave with no spawn.
    /// </summary>
    List<GameEffectDropper> previousSpawns = new List<GameEffectDropper>();
    GameEffectDropper nextSpawn;
    float startTime, endTime;

    public void Awake()
    {
        aliveMaglings = new List<Enemy>(Maglings.Count);
        tempList = new List<Enemy>(Maglings.Count);
        chanesCache = new float[MaglingsChances.Length];
    }

    public void Start()
    {
        arcade = (Chapter.Current as Arcade);
        arcade.OnWaveStart += OnWaveStart;
        arcade.OnWaveEnd += OnWaveEnd;

        // The earliest game time a magling may appear: 7–10 seconds in, or 0–10 in survival mode.
        startTime = Random.Range(7f, 10f);
        if (Chapter.Current is ArcadeSurvival)
        {
            startTime = Random.Range(0f, 10f);
        }

        endTime = Random.Range(10f, 5f);
    }

    /// <summary>
    /// back = 1 is the newest entry. With four entries, back = 1 reads index 3, and back = 5
    /// returns null, so early waves count as empty history.
    /// </summary>
    public GameEffectDropper GetPreviousSpawn(int back)
    {
        if (back > previousSpawns.Count) return null;
        else return previousSpawns[previousSpawns.Count - back];
    }

    public void OnWaveStart()
    {
    }

    void generateNextSurvival()
    {
        var arcade = (Chapter.Current as Arcade);
        
        nextSpawn = null;

        // Survival tries a spawn on a Randomer.Chance(10) roll, or for certain when none of the
        // last six waves spawned anything.
        if (Randomer.Chance(10) || (GetPreviousSpawn(1) == null && GetPreviousSpawn(2) == null &&
            GetPreviousSpawn(3) == null && GetPreviousSpawn(4) == null && GetPreviousSpawn(5) == null &&
            GetPreviousSpawn(6) == null))
        {
            nextSpawn = next();
            // A teleport two waves back, or a total spawn count of 1, excludes TeleportEffect from
            // the draw.
            if (GetPreviousSpawn(2) != null && GetPreviousSpawn(2).Effect is TeleportEffect)
            {
                nextSpawn = next(typeof(TeleportEffect));
            }

            if (arcade.TotalSpawns == 1)
            {
                nextSpawn = next(typeof(TeleportEffect));
            }
        }

        // While PartyTime is active, nothing is queued.
        if (GameEffect.Exists<PartyTime>())
        {
            nextSpawn = null;
        }
    }

    void generateNext()
    {
        var arcade = (Chapter.Current as Arcade);

        nextSpawn = null;

        // Right after a spawn, the only possible follow-up is a TimeFreeze after a PartyTime, on a
        // Chance(10) roll; the else branch is the normal draw.
        if (GetPreviousSpawn(1) != null)
        {
            var g = GetPreviousSpawn(1);
            if (g.Effect is PartyTime && Randomer.Chance(10))
            {
                nextSpawn = Maglings.First(e => e.Effect is TimeFreeze);
            }
        }
        else if (Randomer.Chance(35) || (GetPreviousSpawn(1) == null && GetPreviousSpawn(2) == null && GetPreviousSpawn(3) == null))
        {
            // During a blitz, PartyTime is left out of every draw in this branch.
            if (ScoreRewarder.IsInBlitz(5))
            {
                nextSpawn = next(typeof(PartyTime));
            }
            else
            {
                nextSpawn = next();
            }
            
            if (GetPreviousSpawn(2) != null && GetPreviousSpawn(2).Effect is TeleportEffect)
            {
                if (ScoreRewarder.IsInBlitz(5))
                {
                    nextSpawn = next(typeof(TeleportEffect), typeof(PartyTime));
                }
                else
                {
                    nextSpawn = next(typeof(TeleportEffect));
                }
            }

            if (arcade.TotalSpawns == 1)
            {
                if (ScoreRewarder.IsInBlitz(5))
                {
                    nextSpawn = next(typeof(TeleportEffect), typeof(PartyTime));
                }
                else
                {
                    nextSpawn = next(typeof(TeleportEffect));
                }
            }
        }

        // While PartyTime runs, any queued pick is replaced, with a Chance(10) roll to queue
        // TimeFreeze instead.
        if (GameEffect.Exists<PartyTime>())
        {
            nextSpawn = null;
            if (Randomer.Chance(10))
            {
                nextSpawn = Maglings.First(e => e.Effect is TimeFreeze);
            }
        }
    }

    /// <summary>
    /// Returns null when every weight ends at zero, from the exclusions or from failed rolls;
    /// otherwise Randomer.Gen picks an index from the remaining weights.
    /// </summary>
    GameEffectDropper next(params System.Type[] except)
    {
        MaglingsChances.CopyTo(chanesCache, 0);
        for (int i = 0; i < Maglings.Count; i++)
        {
            for (int j = 0; j < except.Length; j++)
            {
                if (Maglings[i].Effect.GetType() == except[j])
                {
                    chanesCache[i] = 0;
                }
            }

            // A second gate: the entry keeps its weight only if a roll passes against its
            // ChanceTimeline curve at the current time, scaled by 100.
            chanesCache[i] *= Randomer.Chance(arcade.ChanceTimeline[i].Evaluate(GameTime.TimePassed) * 100) ? 1 : 0;
        }

        bool all0 = true;
        foreach (var j in chanesCache)
        {
            if (j > 0)
            {
                all0 = false;
                break;
            }
        }

        if (all0) return null;

        return Maglings[Randomer.Gen(chanesCache)];
    }

    public void OnWaveEnd()
    {
        if (Chapter.Current is ArcadeSurvival)
        {
            generateNextSurvival();
        }
        else
        {
            generateNext();
        }

        // The result of TrySpawn, null or not, is recorded, so a blocked spawn counts as an empty
        // wave.
        var e = TrySpawn(false);
        previousSpawns.Add(e);
        if (previousSpawns.Count > 10)
        {
            // Trims from the front, dropping the oldest entries and keeping the newest ten.
            previousSpawns.RemoveRange(0, previousSpawns.Count - 10);
        }
    }

    public GameEffectDropper TrySpawn(bool startOfWave)
    {
        if (nextSpawn == null) return null;

        // If too early.
        if (GameTime.TimePassed < startTime ||
            (GameTime.TimeLeft < endTime && !(Chapter.Current is ArcadeSurvival)))
        {
            return null;
        }

        // Only one living magling at a time.
        if (AliveMaglings().Count > 0)
        {
            return null;
        }

        if (GameEffect.Exists<TimeFreeze>())
        {
            return null;
        }

        // nextSpawn is cleared once all checks pass, so each pick spawns at most once.
        GameEffectDropper spawn = nextSpawn;
        nextSpawn = null;

        var arcade = (Chapter.Current as Arcade);
        // PartyTime sets LimitTotal to 0 while it runs, which blocks spawning here and in Spawn.
        if (arcade.LimitTotal == 0) return null;
        if (spawn.Effect is TeleportEffect)
        {
            Spawn(spawn, arcade.TotalSpawns);
        }
        else
        {
            // Non-teleport maglings appear 0.1 s later; TotalSpawns is read when the delayed
            // action runs.
            Extender.DelayAction(this, 0.1f, () =>
            {
                Spawn(spawn, arcade.TotalSpawns);
            });
        }

        return spawn;
    }

    public Enemy Spawn(GameEffectDropper ged, int count)
    {
        if ((Chapter.Current as Arcade).LimitTotal == 0) return null;
        var prefab = ged.GetComponent<Enemy>();
        var go = Instantiate(prefab);
        go.RestoreHP();

        go.transform.parent = Chapter.Current.transform;
        Vector3 center = Vector3.zero;
        // Teleports go near the last slice at radius 0.9; PartyTime and TimeFreeze take an empty
        // slice at 0.7; any other effect stays at the chapter origin.
        if (ged.Effect is TeleportEffect)
        {
            center = GetComponent<Arcade>().GetLastSlice(go) * 0.9f;
        }
        else if (ged.Effect is PartyTime)
        {
            center = GetComponent<Arcade>().FindEmptySliceParallel(go, count) * 0.7f;
        }
        else if (ged.Effect is TimeFreeze)
        {
            center = GetComponent<Arcade>().FindEmptySliceParallel(go, count) * 0.7f;
        }
        go.transform.localPosition = center;
        // Setting transform.parent keeps world scale, so the prefab's local scale is restored
        // afterwards.
        go.transform.localScale = prefab.transform.localScale;
        aliveMaglings.Add(go);
        Chapter.Current.AddEnemy(go);

        return go;
    }

    /// <summary>
    /// The returned list is reused by every call; callers must not hold it across calls. i-- after
    /// RemoveAt keeps the next entry from being skipped.
    /// </summary>
    public List<Enemy> AliveMaglings()
    {
        tempList.Clear();
        for (int i = 0; i < aliveMaglings.Count; i++)
        {
            var e = aliveMaglings[i];
            if (e != null && !e.dead)
            {
                tempList.Add(e);
            }
            else
            {
                aliveMaglings.RemoveAt(i);
                i--;
            }
        }

        return tempList;
    }
}
