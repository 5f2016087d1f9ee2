/*
 * Runs one arcade wave as a Chapter. The Begin coroutine builds the slice table and a rate-sorted
 * prefab list, places particles, and plays a timed intro. It then starts the grader and hands
 * control to the Spreader's Runner, ending with a win when that finishes. The arena is a ring of
 * angular slices, and each slice pairs its occupant with that occupant's CreatureRate. Placement
 * methods claim a slice and return a direction vector, and RemoveEnemy frees it. lastSliceSpawn,
 * lastStartIndexSpawn and leftSpawn carry the current spawn side and position between placement
 * calls. The tuning getters feed elapsed time through GameGraph and then through a curve in
 * Graphs.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class Arcade : Chapter {
    public int MaxMonsters = 6;
    public int Slices = 8, InnerSlices = 8;
    public ArcadeGraphs Graphs;
    public AnimationCurve GameGraph;
    public AnimationCurve[] ChanceTimeline;
    public int LimitTotal;
    [HideInInspector]
    public int TotalPoints;
    [HideInInspector]
    public int TotalSpawns;
    [HideInInspector]
    public int MaxRate;
    [HideInInspector]
    public List<CreatureRate> GradeList;
    public Enemy[] EnemiesPrefab;
    public float[] ParticlesTime;
    public float TimeLimit;
    /// <summary>
    /// A slice counts as empty when its enemy is null, destroyed or dead. Counters and placement
    /// all use this test.
    /// </summary>
    private List<SPair<Enemy, CreatureRate>> slices;
    private List<int> slicesSelector;
    public Spreader Spreader;
    /// <summary>
    /// No-op defaults let these callbacks be invoked without null checks.
    /// </summary>
    public System.Action OnWaveStart = () => { };
    public System.Action OnWaveEnd = () => { };
    public System.Action<Enemy> OnEnemyAdd = (a) => { };

    public void Awake() {
        // Only capacity is set here; Begin fills the list to that capacity, giving 16 entries with
        // the default of 8 Slices.
        slices = new List<SPair<Enemy, CreatureRate>>(Slices * 2);
    }

    public bool ShowArcadeTips() {
        return User.Current.GetArcadeRank() == ArcadeRanks.ArcadeRank.Rookie;
    }

    public override IEnumerator Begin() {
        // Holds every slice index so placement can visit slices in shuffled order.
        slicesSelector = new List<int>(slices.Capacity);
        for (int i = 0; i < slicesSelector.Capacity; i++) {
            slicesSelector.Add(i);
            slices.Add(SPair.New<Enemy, CreatureRate>(null, null));
        }
        GradeList = new List<CreatureRate>(EnemiesPrefab.Length);
        foreach (var e in EnemiesPrefab) {
            GradeList.Add(e.GetComponent<CreatureRate>());
        }
        // Ascending order puts the highest rate last, which MaxRate reads. RandomInRate and
        // GetCloseIndex depend on this order. At least one prefab is required, or the index below
        // is out of range.
        GradeList.Sort((e, e2) => e.Rate.CompareTo(e2.Rate));
        MaxRate = GradeList[GradeList.Count - 1].Rate;

        // Until End zeroes it, this leaves the clamps in GetPoints bounded only below.
        LimitTotal = int.MaxValue;
        lastIndexSpawn = -1;
        started = true;
        GUIManager.Instance.OnLevelStart();
        GameGUI.Instance.CrosshairParent.gameObject.SetActive(false);
        yield return 0;
        Spreader = new DedicatedWaveSpreader(this);
        Enemies = new List<Enemy>();

        for (int i = 0; i < Particles.Length; i++) {
            int a = i;
            // Each prefab reference is replaced by an inactive scene instance under the stage,
            // with the prefab's local transform copied over.
            var go = Instantiate(Particles[a], transform.position, Quaternion.identity) as GameObject;
            go.transform.parent = Stage.Current.transform;
            go.transform.localPosition = Particles[a].transform.localPosition;
            go.transform.localScale = Particles[a].transform.localScale;
            go.transform.localRotation = Particles[a].transform.localRotation;
            go.SetActive(false);
            Particles[a] = go;
        }

        for (int i = 0; i < Particles.Length; i++) {
            var time = 0f;
            // Particles without a configured time activate at once. The index goes to the delayed
            // action as an argument, so each callback targets its own particle.
            if (ParticlesTime.Length > i) {
                time = ParticlesTime[i];
            }
            this.DelayAction(time, (index) => Particles[index].SetActive(true), i);
        }
        // Rookies get a longer pause and the teleport hints before play starts.
        if (ShowArcadeTips()) {
            yield return new WaitForSeconds(6);

            yield return StartCoroutine(TeleportMachine.ShowHints());
        } else {
            yield return new WaitForSeconds(4.5f);
        }

        MusicManager.PlayGame();
        Announcer.Play(Announcer.Instance.GetReady, 0.9f);
        if (this is ArcadeSurvival) {
            GUIManager.Instance.ShowGetReady();
        } else {
            GUIManager.Instance.Show60Seconds();
        }
        yield return new WaitForSeconds(0.6f);
        // The grader is fetched only after ArcadeStart, so AddEnemy's grader.Spawned has a target
        // once spawning begins.
        ArcadeGrader.ArcadeStart(Stage.Current);
        grader = ArcadeGrader.GetCurrent();
        ArcadeGUI.Instance.Show();
        yield return new WaitForSeconds(0.6f);
        GameGUI.Instance.CrosshairParent.gameObject.SetActive(true);
        GUIManager.Instance.ShowCrosshair(false);
        yield return new WaitForSeconds(1.5f);
        TeleportMachine.EnableAtom();
        if (ShowArcadeTips()) {
            yield return new WaitForSeconds(1f);
            TeleportMachine.ShowProtect();
        }
        yield return new WaitForSeconds(0.7f);

        Stage.Current.StartBattle();
        this.DelayAction(2, () => Board.Current.ShockWave.StopShockwaves(false));
        // The wave lasts as long as the Spreader's Runner does; finishing it counts as a win.
        yield return StartCoroutine(Spreader.Runner());
        yield return 0;
        End(Stage.EndState.Win);
    }

    private void OnGUI() {
        if (Spreader != null)
            Spreader.OnGUI();
    }

    public override void End(Stage.EndState state) {
        if (end) {
            return;
        }
        // Zeroing these makes GetPoints and GetPointsRaw return 0 from now on.
        LimitTotal = 0;
        TotalPoints = 0;
        TeleportMachine.Close();
        ArcadeGUI.Instance.GetComponent<AudioSource>().Stop();
        // Any enemy still alive is marked dead, disabled and played out with GridOut.
        foreach (var e in Enemies) {
            if (e && !e.dead) {
                e.dead = true;
                e.enabled = false;
                e.creature.StartCoroutine(e.creature.GridOut(1, true));
            }
        }
        GameManager.State = GameState.Ending;
        base.End(state);
    }

    int lastIndexSpawn;

    /// <summary>
    /// Returns a random GradeList index with exactly this rate, avoiding the previous pick when
    /// another candidate exists. With no exact match it retries with the closest lower rate, the
    /// lowest rate if below all, or MaxRate if above all. Example: rates [1,1,3], rate 2, last pick
    /// 0: retry with 1, candidates drop from two to one, index 0 is skipped, and 1 is returned.
    /// </summary>
    public int RandomInRate(int rate) {
        int howManyFound = 0;
        bool foundLastIndex = false;
        for (int i = 0; i < GradeList.Count; i++) {
            if (GradeList[i].Rate == rate) {
                howManyFound++;
                if (lastIndexSpawn == i) {
                    foundLastIndex = true;
                }
            }
        }

        if (howManyFound == 0) {
            for (int i = 0; i < GradeList.Count; i++) {
                if (GradeList[i].Rate > rate) {
                    if (i > 0) {
                        return RandomInRate(GradeList[i - 1].Rate);
                    } else {
                        return RandomInRate(GradeList[0].Rate);
                    }
                }
            }
            return RandomInRate(MaxRate);
        }

        // The previous pick is excluded only if another candidate remains; otherwise the flag is
        // cleared so the single match may repeat.
        if (foundLastIndex && howManyFound > 1) {
            howManyFound--;
        } else {
            foundLastIndex = false;
        }

        // The integer overload excludes the upper bound, so x ranges from 0 to howManyFound - 1.
        int x = UnityEngine.Random.Range(0, howManyFound);
        for (int i = 0; i < GradeList.Count; i++) {
            if (GradeList[i].Rate == rate) {
                if (foundLastIndex && i == lastIndexSpawn) {
                    continue;
                }
                if (x <= 0) {
                    lastIndexSpawn = i;
                    return i;
                } else {
                    x--;
                }
            }
        }
        Debug.LogError("Impossible");
        return -1;
    }

    /// <summary>
    /// Returns the last index whose rate is at most the given rate, or 0 if every rate is higher.
    /// Example: rates [1,2,2,5] with rate 3 returns 2; rate 9 returns 3.
    /// </summary>
    public int GetCloseIndex(int rate) {
        for (var i = 0; i < GradeList.Count; i++) {
            if (GradeList[i].Rate > rate) {
                if (i > 0) {
                    return i - 1;
                } else {
                    return 0;
                }
            }
        }
        return GradeList.Count - 1;
    }

    public override void AddEnemy(Enemy e) {
        if(!e.gameObject.GetComponent<DeathReporter>()) {
            e.gameObject.AddComponent<DeathReporter>();
        }
        grader.Spawned(e);
        OnEnemyAdd(e);
        base.AddEnemy(e);
    }

    /// <summary>
    /// Writes a default pair over any slice holding this enemy, which makes that slice empty.
    /// </summary>
    public void RemoveEnemy(Enemy e) {
        Enemies.Remove(e);
        for (int i = 0; i < slices.Count; i++) {
            if (slices[i].First == e) {
                slices[i] = new SPair<Enemy, CreatureRate>();
            }
        }
    }

    public virtual float Difficulty() {
        // Maps elapsed time through GameGraph, then through the WaveDelay curve.
        return Graphs.WaveDelay.Evaluate(GameGraph.Evaluate(GameTime.TimePassed));
    }

    public virtual float Rate() {
        return MaxRate;
    }

    public virtual int GetPoints() {
        // The curve value is rounded, then clamped to the range 0 to LimitTotal.
        return Mathf.Clamp (Mathf.RoundToInt (Graphs.Monsters.Evaluate(GameGraph.Evaluate(GameTime.TimePassed))),0,LimitTotal);
    }

    public virtual float GetPointsRaw() {
        return Mathf.Clamp (Graphs.Monsters.Evaluate(GameGraph.Evaluate(GameTime.TimePassed)),0,LimitTotal);
    }

    public virtual bool IsMinDistance() {
        return Randomer.Chance(Graphs.CloseChance.Evaluate(GameGraph.Evaluate(GameTime.TimePassed)) * 100);
    }

    public virtual float WaitDelay() {
        return Graphs.AwakeDelay.Evaluate(GameGraph.Evaluate(GameTime.TimePassed));
    }

    public float SpawnDelay() {
        return 0.2f;
    }

    public float StepDelay() {
        // Lerp clamps its factor to 0..1, so this stays within 0 to 0.5; a Difficulty of 0.4 gives
        // 0.2.
        return Mathf.Lerp(0f, 0.5f, Difficulty());
    }

    public float GetTotalRatio() {
        // When GetPoints is 0, this float division yields infinity or NaN rather than throwing.
        return (MonstersPoints() / (float)GetPoints());
    }

    public int Monsters() {
        int ret = 0;
        foreach (var pair in slices) {
            Enemy e = pair.First;
            // Maglings occupy slices but are left out of the monster count and points.
            if (e != null && e && !e.dead && !(e.creature is Magling)) {
                ret++;
            }
        }
        return ret;
    }

    public int MonstersPoints() {
        int ret = 0;
        foreach (var pair in slices) {
            Enemy e = pair.First;
            if (e != null && e && !e.dead && pair.Second && !(e.creature is Magling)) {
                ret += pair.Second.Rate;
            }
        }
        return ret;
    }

    public float AverageMonstersRate() {
        int monsters = Monsters();
        if (monsters == 0) {
            // With no counted monsters, this falls back to Rate(), which is MaxRate unless
            // overridden.
            return Rate();
        }
        return MonstersPoints() / (float)monsters;
    }

    public int MaxMonstersRate() {
        int ret = 0;
        foreach (var pair in slices) {
            Enemy e = pair.First;
            if (e != null && e && !e.dead && pair.Second.Rate > ret) {
                ret = pair.Second.Rate;
            }
        }
        return ret;
    }

    public int MinMonsters() {
        // Both Lerp ends are 2, so this returns 2 at any difficulty.
        return Mathf.RoundToInt(Mathf.Lerp(2, 2, Difficulty()));
    }

    public bool EmptySliceExists() {
        foreach (var pair in slices) {
            Enemy e = pair.First;
            if (e == null || !e || e.dead) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Claims the first empty slice in shuffled order. The angle is index times 360/Slices, so with
    /// 8 Slices, index 10 gives 450°, the same direction as index 2.
    /// </summary>
    public Vector3 FindEmptySliceRand(Enemy e) {
        slicesSelector.Shuffle();
        foreach (var i in slicesSelector) {
            Enemy emy = slices[i].First;
            if (emy == null || !emy || emy.dead) {
                var deltaAngle = 360f / Slices;
                if (e != null) {
                    slices[i] = SPair.New(e, e.GetComponent<CreatureRate>());
                }
                return Quaternion.Euler(0, deltaAngle * i, 0) * Vector3.left;
            }
        }
        Debug.LogError("Cannot happen");
        return Vector3.left;
    }

    int lastSliceSpawn;
    int lastStartIndexSpawn;
    bool leftSpawn = false;
    public ArcadeGrader grader;

    /// <summary>
    /// Aims at the side opposite the current group. The group spans lastStartIndexSpawn to count
    /// slices in the spawn direction. Its midpoint plus half the ring is passed through
    /// CircularClamp. Example: start 2, leftSpawn, count 3 gives end 5, midpoint 3, and target 7.
    /// </summary>
    public Vector3 FindEmptySliceParallel(Enemy e , int count) {
        int startIndex = lastStartIndexSpawn;
        int endIndex = startIndex;

        if(leftSpawn) {
            endIndex += count;
        } else {
            endIndex -= count;
        }

        int parallelIndex = Extender.CircularClamp(((endIndex+startIndex) /2) + (Slices / 2) , 0 , Slices);
        int displace = 0 , mode = 1;
        // Probes outward from the target in the order p, p, p+1, p-1, p+2, p-2, and stops at the
        // first empty slice or when displace reaches Slices.
        while(displace < Slices && IsEmpty(Extender.CircularClamp(parallelIndex + (displace * mode) , 0 , Slices)) == false) {
            if(mode == -1) {
                displace++;
            }
            mode = -mode;
        }

        parallelIndex = Extender.CircularClamp(parallelIndex + (displace * mode) , 0 , Slices);

        if(e != null) {
            slices[parallelIndex] = SPair.New(e, e.GetComponent<CreatureRate>());
        }
        return GetPosition(parallelIndex);
    }

    public bool IsEmpty(int index) {
        return slices[index].First == null || !slices[index].First || slices[index].First.dead;
    }

    /// <summary>
    /// Returns a point 0.2 units out toward the middle of the group's span, converted to world
    /// space by the parent transform. Example: start 2, leftSpawn, count 3, and 8 Slices give end
    /// 4, midpoint 3, and 135°.
    /// </summary>
    public Vector3 PredictContactPoint(int count , bool inner = false) {
        int startIndex = lastStartIndexSpawn;
        int endIndex = startIndex;

        if(leftSpawn) {
            endIndex += count-1;
        } else {
            endIndex -= count-1;
        }
        endIndex = Extender.CircularClamp(endIndex , 0 , slicesSelector.Count);

        float degree = 360;
        if(inner) {
            degree /= InnerSlices;
        } else {
            degree /= Slices;
        }
        Vector3 target = Quaternion.Euler(0, degree * ((startIndex+endIndex)/2f), 0) * Vector3.left;

        var targetN = target;
        targetN.Normalize();
        var targetNewPos = targetN * 0.2f;
        return transform.parent.TransformPoint(targetNewPos);
    }

    /// <summary>
    /// Starts one step from lastSliceSpawn in the spawn direction, then advances by +1 until an
    /// empty slice is found. It makes at most Slices probes and leaves lastSliceSpawn unchanged.
    /// </summary>
    public Vector3 GetLastSlice(Enemy e) {
        int mode = leftSpawn ? 1 : -1;
        int index = Extender.CircularClamp(lastSliceSpawn + mode , 0 , Slices);
        for(int i = 0; i < Slices && IsEmpty(index) == false; i++) {
            index = Extender.CircularClamp(index + 1 , 0 , Slices);
        }
        if(e != null) {
            slices[index] = SPair.New(e , e.GetComponent<CreatureRate>());
        }
        return GetPosition(index);
    }

    public Vector3 GetPosition(int index, bool inner = false) {
        if(inner) {
            return GetPosition(index, InnerSlices);
        }
        return GetPosition(index, Slices);
    }

    public Vector3 GetPosition(int index , int slices) {
        var deltaAngle = 360f / slices;
        // Index 0 points along Vector3.left, and higher indices rotate about Y; index 2 of 8 is
        // 90°.
        return Quaternion.Euler(0, deltaAngle * index, 0) * Vector3.left;
    }

    /// <summary>
    /// Spawns beside an existing group by claiming the empty neighbour, in the spawn direction, of
    /// a randomly chosen occupied non-Magling slice.
    /// </summary>
    public Vector3 FindEmptySlice(Enemy e , bool inner = false) {
        slicesSelector.Shuffle();
        int slices = 0;
        if(inner) {
            slices = InnerSlices;
        } else {
            slices = Slices;
        }
        int supSliceIndex = -1;

        foreach(var i in slicesSelector) {
            Enemy emy = this.slices[i].First;
            bool isEmpty = emy == null || !emy || emy.dead;

            if(isEmpty) {
                continue;
            }

            // A Magling slice is remembered as the fallback target rather than grouped next to.
            if(emy.creature is Magling) {
                supSliceIndex = i;
                continue;
            }
            
            int mode = leftSpawn ? 1 :  -1;

            int index = Extender.CircularClamp(i + mode, 0, slices);
            if(IsEmpty(index) == false) {
                continue;
            }

            lastSliceSpawn = index;
            if(e != null) {
                this.slices[index] = SPair.New(e, e.GetComponent<CreatureRate>());
            }
            return GetPosition(index, inner);
        }
        // When no neighbour is free, the spawn side flips. The new spot is half the ring past
        // lastSliceSpawn, or the Magling slice if there is one, moved 2 or 3 slices in the new
        // direction. Example: 8 slices, last 1, leftSpawn now true, offset 2: 1+4+2 = 7.
        leftSpawn = !leftSpawn;
        int sliceGoto = lastSliceSpawn + (slices/2);
        if(supSliceIndex >= 0) {
            sliceGoto = supSliceIndex;
        }

        if(leftSpawn) {
            sliceGoto += UnityEngine.Random.Range(2, 4);
        } else {
            sliceGoto -= UnityEngine.Random.Range(2, 4);
        }

        sliceGoto = Extender.CircularClamp(sliceGoto, 0, slices);

        // Both markers are reset so later grouped and parallel placements build from this new
        // start.
        lastSliceSpawn = sliceGoto;
        lastStartIndexSpawn = sliceGoto;


        if(e != null) {
            this.slices[sliceGoto] = SPair.New(e, e.GetComponent<CreatureRate>());
        }

        return GetPosition(sliceGoto, inner);
    }

    public override bool Dead() {
        // The plain arcade ends when the clock runs out.
        return GameTime.TimeLeft <= 0f;
    }
}
