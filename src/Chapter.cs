/*
 * Drives a level as a series of enemy waves. StartChapter starts Begin, which runs MainLogic over
 * Waves. For each wave MainLogic asks NextWaveEvent whether to go on and meets network peers at
 * the wave start and wave end. Only the host runs MainWaveLogic, which spawns every wave in a
 * ParallelWave chain at once and then waits for all enemies to die. Spawning goes through the
 * virtual InternalSpawn, which creates, places and records each enemy in Enemies. EnemiesAlive,
 * PointAvailable, Dead, HP and TotalEnemiesDead all read that list. End runs once and reports the
 * result to the current stage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Chapter : MonoBehaviour
{
    #region Vars

    /// <summary>
    /// Returns GameManager.Instance.CurrentLevel, or null while there is no GameManager.
    /// </summary>
    public static Chapter Current
    {
        get
        {
            if (GameManager.Instance != null)
                return GameManager.Instance.CurrentLevel;
            return null;
        }
    }

    [HideInInspector]
    public List<Enemy> Enemies;

    [SerializeField]
    public List<Wave> Waves;

    /// <summary>
    /// Set only by End; it stops the wave loops and any further spawning.
    /// </summary>
    public bool end = false;

    public bool started = false;

    /// <summary>
    /// While false, spawning pauses in MainWaveSpawnLogic and MainLogic holds back the final win.
    /// </summary>
    public bool running = true;

    /// <summary>
    /// When true, MainLogic replays the whole wave list until end is set.
    /// </summary>
    public bool endless = false;

    UIPanel uiPanel;

    /// <summary>
    /// Called through CollectCall before each wave; a false result stops the rest of the list for
    /// this pass. The default lets every wave run.
    /// </summary>
    public Func<Wave, bool> NextWaveEvent = a => true;

    #endregion Vars

    /// <summary>
    /// Created lazily: it reuses an existing UIPanel on this object or adds one.
    /// </summary>
    public UIPanel GetUIPanel()
    {
        if (uiPanel == null)
        {
            uiPanel = gameObject.GetComponent<UIPanel>();
            if (!uiPanel)
            {
                uiPanel = gameObject.AddComponent<UIPanel>();
            }
        }
        return uiPanel;
    }

    public void StartChapter()
    {
        StartCoroutine(Begin());
    }

    /// <summary>
    /// Instantiates each wave and each of its WaveEntity assets, then walks the ParallelWave chain
    /// and replaces every link with a copy. The result holds only top-level waves, and their
    /// parallel copies are reached through ParallelWave.
    /// </summary>
    public List<Wave> CopyWaves()
    {
        List<Wave> wavesResult = new List<Wave>(Waves.Count);

        foreach (Wave w in Waves)
        {
            Wave cw = GameObject.Instantiate(w);
            cw.Spawns = new List<WaveEntity>(w.Spawns.Count);
            foreach (WaveEntity entity in w.Spawns)
            {
                cw.Spawns.Add(GameObject.Instantiate(entity));
            }
            wavesResult.Add(cw);


            while (cw.ParallelWave != null)
            {
                Wave pw = GameObject.Instantiate(cw.ParallelWave);
                pw.Spawns = new List<WaveEntity>(pw.Spawns.Count);

                foreach (WaveEntity entity in cw.ParallelWave.Spawns)
                {
                    pw.Spawns.Add(GameObject.Instantiate(entity));
                }

                cw.ParallelWave = pw;
                // cw now moves along the chain, but the list already holds the chain's head.
                cw = pw;
            }
        }

        return wavesResult;
    }

    public void Awake()
    {
        // Runs before prefab registration, so it happens before any wave can spawn.
        PowerChapterAdjustment powerAdjustment = GetComponent<PowerChapterAdjustment>();
        if (powerAdjustment)
        {
            powerAdjustment.AdjustChapter();
        }

        foreach (Wave w in Waves)
        {
            foreach (WaveEntity e in w.Spawns)
            {
                NetworkGame.RegisterPrefab(e.Prefab);
            }

            Wave pw = w;
            // Parallel waves are registered too, so every prefab in every chain is known to
            // NetworkGame before Spawn uses it.
            while (pw.ParallelWave != null)
            {
                foreach (WaveEntity e in pw.ParallelWave.Spawns)
                {
                    NetworkGame.RegisterPrefab(e.Prefab);
                }
                pw = pw.ParallelWave;
            }
        }
        // Seeds the spawn spiral with a random unit vector in the XZ plane; InternalSpawn rotates
        // away from it.
        lastSpawnPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)).normalized;
    }

    public virtual Wave CreateWave()
    {
        return ScriptableObject.CreateInstance<Wave>();
    }

    /// <summary>
    /// Starts MainLogic as its own coroutine and finishes at once, so overrides can do setup before
    /// calling this.
    /// </summary>
    public virtual IEnumerator Begin()
    {
        StartCoroutine(MainLogic(Waves));
        yield break;
    }

    public virtual IEnumerator MainLogic(IEnumerable<Wave> waves)
    {
        do
        {
            foreach (Wave w in waves)
            {
                if (end)
                {
                    break;
                }

                bool shouldContinue = NextWaveEvent.CollectCall(w);

                if (shouldContinue)
                {
                    // Clients spawn nothing and only join the start and end sync points, so the
                    // host alone drives spawning through NetworkGame.
                    if (!NetworkPlayer.IsHost)
                    {
                        yield return StartCoroutine(SyncWaveStart());
                        yield return StartCoroutine(SyncWaveEnd());
                    }
                    else
                    {
                        yield return StartCoroutine(SyncWaveStart());
                        yield return StartCoroutine(MainWaveLogic(w));
                        yield return StartCoroutine(SyncWaveEnd());
                    }
                }
                else
                {
                    break;
                }
            }
            // Yields one frame per pass, so an endless chapter with an empty wave list does not
            // loop forever within a single frame.
            yield return null;
        } while (endless && !end);

        while (!running)
        {
            yield return 0;
        }
        yield return StartCoroutine(SyncStageEnd());
        // Also reached when NextWaveEvent stops the list or end is already set; in that case End
        // returns at once.
        End(Stage.EndState.Win);
    }

    public virtual IEnumerator MainWaveLogic(Wave w)
    {
        // Measures the ParallelWave chain: w → p1 → p2 gives 3. All three spawn coroutines start
        // together, and waiting on them in turn lasts as long as the slowest one.
        int count = 1;
        Wave pw = w.ParallelWave;

        while (pw != null)
        {
            count++;

            pw = pw.ParallelWave;
        }

        if (count > 1)
        {
            List<Coroutine> cors = new List<Coroutine>(count);
            pw = w;
            while (pw != null)
            {
                cors.Add(StartCoroutine(MainWaveSpawnLogic(pw)));
                pw = pw.ParallelWave;
            }
            foreach (Coroutine co in cors)
            {
                yield return co;
            }
        }
        else
        {
            yield return StartCoroutine(MainWaveSpawnLogic(w));
        }

        // The wave finishes only when no living enemy remains in Enemies, which includes enemies
        // left over from earlier waves.
        while (EnemiesAlive() > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    public virtual IEnumerator MainWaveSpawnLogic(Wave w)
    {
        for (int i = 0; i < w.Spawns.Count; i++)
        {
            // Delay is waited before its own entry, so it is the gap since the previous spawn, or
            // since the wave start for the first entry.
            yield return new WaitForSeconds(w.Spawns[i].Delay);
            while (!running && !end)
            {
                yield return 0;
            }

            if (end)
            {
                break;
            }

            Spawn(w, i);
        }
    }

    /// <summary>
    /// All three Sync methods return at once in single player. Otherwise they wait for
    /// NetworkPlayer.Instance to exist and then run SyncStates with their state.
    /// </summary>
    public virtual IEnumerator SyncWaveStart()
    {
        Debug.Log("WaveStart");
        if (!GameManager.Instance.IsMultiplayer())
        {
            yield break;
        }

        while (!NetworkPlayer.Instance)
        {
            yield return null;
        }

        Debug.Log("WaveStart Started");
        yield return StartCoroutine(NetworkPlayer.SyncStates(NetworkPlayer.SyncState.WaveStart));
        Debug.Log("WaveStart Ended");
    }

    public virtual IEnumerator SyncStageEnd()
    {
        Debug.Log("StageEnd");
        if (!GameManager.Instance.IsMultiplayer())
        {
            yield break;
        }

        while (!NetworkPlayer.Instance)
        {
            yield return null;
        }
        Debug.Log("StageEnd Started");
        yield return StartCoroutine(NetworkPlayer.SyncStates(NetworkPlayer.SyncState.ChapterEnd));
        Debug.Log("StageEnd Ended");
    }

    public virtual IEnumerator SyncWaveEnd()
    {
        Debug.Log("WaveEnd Started");
        if (!GameManager.Instance.IsMultiplayer())
        {
            yield break;
        }

        while (!NetworkPlayer.Instance)
        {
            yield return null;
        }

        Debug.Log("WaitForWaveEnd Started");
        yield return StartCoroutine(NetworkPlayer.SyncStates(NetworkPlayer.SyncState.WaveEnd));
        Debug.Log("WaitForWaveEnd Ended");
    }

    public int EnemiesAlive()
    {
        int i = 0;
        foreach (Enemy e in Enemies)
        {
            // The Unity bool check skips destroyed enemies as well as null ones.
            if (e && !e.dead)
            {
                i++;
            }
        }

        return i;
    }

    public bool PointAvailable(Vector3 worldPoint, float worldRadius)
    {
        // With one or no living enemies every point counts as free. Otherwise squared distances
        // are compared: radius 2 and an enemy 1.5 away gives 2.25 < 4, so the point is not
        // available.
        int n = EnemiesAlive();

        if (n > 1) //n - количество врагов
        {
            float sr = worldRadius * worldRadius;
            foreach (Enemy e in Chapter.Current.Enemies) //e - враги в сцене
            {
                if (e && !e.dead)
                {
                    if ((worldPoint - e.transform.position).sqrMagnitude < sr)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Спавнит врага, сохраняет в списке врагов
    /// </summary>
    public GameObject Spawn(Wave w, int entityIndex)
    {
        // InternalSpawn creates and places the object before NetworkGame.Spawn sees it.
        GameObject go = InternalSpawn(w, entityIndex);
        NetworkGame.Spawn(go);
        var nit = go.GetComponent<NetworkInterpolatedTransform>();
        if (nit)
        {
            // Start is called directly, and DisableAll runs on death. The inner check covers an
            // interpolator that was destroyed before the death event fires.
            nit.Start();
            var d = go.GetComponent<Destroyable>();
            if (d)
            {
                d.DeathEvent += (weap, coll) =>
                {
                    if (nit)
                    {
                        nit.DisableAll();
                    }
                };
            }
        }
        return go;
    }

    public virtual GameObject InternalSpawn(Wave w, int entityIndex)
    {
        GameObject go = w.Spawns[entityIndex].Prefab;

        GameObject instance = GameObject.Instantiate(go);
        instance.transform.parent = this.transform;

        // This ring placement stands for non-Enemy objects; an Enemy is moved again below.
        float radius = UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
        Vector3 randDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)).normalized;
        instance.transform.localPosition = randDir * radius;
        instance.transform.localScale = go.transform.localScale;

        // DontRequireReceiver lets objects without a ChapterOwner or WaveOwner handler spawn
        // without error.
        instance.SendMessage("ChapterOwner", this, SendMessageOptions.DontRequireReceiver);

        instance.SendMessage("WaveOwner", w, SendMessageOptions.DontRequireReceiver);
        Enemy e = instance.GetComponent<Enemy>();
        if (e)
        {
            // Each enemy spawns on the side roughly opposite the last one: it is turned 90–269
            // whole degrees (integer Range) and pushed outward. With the last distance 1 and
            // MaxSpawnRadius 3, the new distance falls in 1.1–3. Once the last distance reaches
            // the maximum, every new spawn lands at the maximum.
            float min = Mathf.Min(lastSpawnPosition.magnitude + 0.1f, w.MaxSpawnRadius);
            instance.transform.localPosition = (Quaternion.Euler(0, UnityEngine.Random.Range(90, 270), 0) * lastSpawnPosition).normalized * UnityEngine.Random.Range(min, w.MaxSpawnRadius);
            lastSpawnPosition = instance.transform.localPosition;
            e.RestoreHP();
            // Enemies face the player from the chapter's position, flattened to the horizontal.
            var dir = (Player.Instance.transform.position - transform.position);
            dir.y = 0;
            dir.Normalize();
            e.transform.rotation = Quaternion.LookRotation(dir);
            Enemies.Add(e);
        }

        return instance;
    }

    /// <summary>
    /// The base version returns 0, and so do TotalForce and FullHP; being virtual, they can be
    /// overridden.
    /// </summary>
    public virtual int TotalEnemies()
    {
        return 0;
    }

    public virtual int TotalForce()
    {
        return 0;
    }

    public virtual int TotalEnemiesDead()
    {
        int i = 0;
        foreach (Enemy e in Enemies)
        {
            // Destroyed entries count as dead here but are skipped by EnemiesAlive, so the two
            // counts add up to Enemies.Count.
            if (e == null || e.dead)
            {
                i++;
            }
        }

        return i;
    }

    public virtual void AddEnemy(Enemy e)
    {
        Enemies.Add(e);
    }

    public virtual void End(Stage.EndState state)
    {
        // Later calls do nothing, so the stage is notified only once.
        if (end)
            return;

        end = true;
        float time = 1f;

        if (state == Stage.EndState.Win)
        {
            // Only a win closes the portal.
            PortalManager.ClosePortal();
            time = 3f;            
        }
        else
        {
            time = 0f;
        }

        // The stage hears of the result before it is told to destroy the level.
        GameManager.Instance.CurrentStage.OnLevelEnd(this, state);
        GameManager.Instance.CurrentStage.OnLevelDestroy(this);
    }

    public virtual bool Dead()
    {
        // Checks State rather than the dead flag. An empty or all-destroyed list counts as dead.
        foreach (Enemy e in Enemies)
        {
            if (e && e.State != EntityState.Dead)
            {
                return false;
            }
        }
        return true;
    }

    public virtual float HP()
    {
        float HP = 0;
        // A null list gives 0.
        if (Enemies != null)
            for (int i = 0; i < Enemies.Count; i++)
            {
                var e = Enemies[i];
                if (e && !e.dead)
                {
                    HP += e.HP;
                }
            }
        return HP;
    }

    public virtual float FullHP()
    {
        return 0;
    }
}
