/*
 * Spawns configured pickup prefabs on a timer during battles. Drop settings live in Pairs as
 * stages of levels of DropPairs, each pairing a prefab with a DropRule, and GetStage and GetLevel
 * grow those lists on demand from 1-based numbers. When a level starts, OnBattleStart makes a
 * container under the current stage and wraps the matching level's pairs in fresh DropData
 * counters. Ticker then asks each DropData every TickTime seconds whether to drop, and spawns into
 * the container. At battle end a win collects leftover Coin and Health pickups and destroys the
 * container, while a loss destroys only its children.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class DropManager : MonoBehaviour
{
    public GameManager gameManager;
    /// <summary>
    /// Read straight through gameManager, so that reference must be assigned before Add(obj) runs.
    /// </summary>
    public List<Stage> Stages { get { return gameManager.Stages; } }
    public Transform SpawnerContainer;
    /// <summary>
    /// Index stage - 1 holds a stage's settings, and inside it index level - 1 holds a level's.
    /// </summary>
    public List<DropStage> Pairs = new List<DropStage>();
    public List<DropData> Drops = new List<DropData>();
    /// <summary>
    /// Seconds between drop checks, so drop delays are only honoured to this granularity.
    /// </summary>
    public float TickTime = 1.0f;

    public void Start()
    {
        // The handlers are static events, so OnDestroy removes them again to keep a destroyed
        // manager from being called.
        GameManager.OnBattleEnd += PickRemaining;
        GameManager.OnLevelStart += OnBattleStart;
        StartCoroutine(Ticker());
    }

    private void OnDestroy()
    {
        GameManager.OnBattleEnd -= PickRemaining;
        GameManager.OnLevelStart -= OnBattleStart;
    }

    /// <summary>
    /// Destroys every child but keeps the container itself for the next battle.
    /// </summary>
    public void Clear()
    {
        if (SpawnerContainer != null)
        {
            foreach (Transform transform in SpawnerContainer.transform)
            {
                Destroy(transform.gameObject);
            }
        }
    }

    public void PickRemaining(bool win)
    {
        if (win)
        {
            pickRemaining();
        }
        else
        {
            Clear();
        }
    }

    /// <summary>
    /// Only Coin and Health pickups are collected. Any other Pickable goes away with the container,
    /// and the next OnBattleStart builds a new one because a destroyed Transform compares equal to
    /// null.
    /// </summary>
    private void pickRemaining()
    {
        if (SpawnerContainer != null)
        {
            var pickables = SpawnerContainer.GetComponentsInChildren<Pickable>();

            foreach (var pickable in pickables)
            {
                if (pickable is Coin || pickable is Health)
                {
                    pickable.Collect();
                }
            }

            Destroy(SpawnerContainer.gameObject);
        }
    }

    public IEnumerator Ticker()
    {
        // Waits one frame before the first check.
        yield return 0;

        while (gameObject)
        {
            // Outside battle the loop idles one frame at a time without ticking drops.
            while (GameManager.State != GameState.Battle)
                yield return 0;

            // Elapsed seconds and elapsed fraction, e.g. TimeLimit 60 and TimeLeft 45 give
            // timeSecs 15 and time 0.25, which is the point the Chance curve is sampled at.
            float timeSecs = GameTime.TimeLimit - GameTime.TimeLeft;
            float time = 1 - GameTime.TimeLeft / GameTime.TimeLimit;

            foreach (var drops in Drops)
            {
                if (drops.Tick(time, timeSecs))
                {
                    drops.Spawn(SpawnerContainer);
                }
            }

            yield return new WaitForSeconds(TickTime);
        }
    }

    /// <summary>
    /// Places copies of obj diagonally 5 world units apart, e.g. times 3 at the origin gives
    /// (0,0,0), (5,0,5) and (10,0,10). Zero or negative times spawns nothing.
    /// </summary>
    public void Spawn(GameObject obj, Vector3 position, int times)
    {
        for (int i = 0; i < times; i++)
        {
            var spawned = (GameObject)GameObject.Instantiate(obj);
            spawned.transform.parent = SpawnerContainer.transform;
            spawned.transform.position = position;
            Vector3 pos = spawned.transform.position;
            pos.x += i * 5;
            pos.z += i * 5;
            spawned.transform.position = pos;

            spawned.transform.localScale = obj.transform.localScale;
        }
    }

    public void SpawnThrow(GameObject obj, Vector3 position, int times, Vector3 speed)
    {
        for (int i = 0; i < times; i++)
        {
            var spawned = (GameObject)GameObject.Instantiate(obj);
            spawned.transform.parent = SpawnerContainer.transform;
            spawned.transform.position = position;

            Vector3 pos = spawned.transform.position;

            // A Rigidbody is only added, with built-in gravity off, when the prefab lacks one, so
            // an existing body keeps its own gravity setting.
            spawned.AddComponent<FakeGravity>();

            if (spawned.GetComponent<Rigidbody>() == null)
            {
                spawned.AddComponent<Rigidbody>();
                spawned.GetComponent<Rigidbody>().useGravity = false;
            }

            // x and z fall in [-1, 1) and y in [0.7, 1], giving a mostly upward random direction.
            Vector3 rand = new Vector3((UnityEngine.Random.value - 0.5f) * 2f, UnityEngine.Random.Range(0.7f, 1f), (UnityEngine.Random.value - 0.5f) * 2f);

            // When both horizontal parts are within 0.4 of zero, one of them, picked 50/50, is
            // pushed 0.4 further out so the throw is never nearly vertical, e.g. x 0.1 becomes
            // 0.5.
            if (Mathf.Abs(rand.x) < 0.4f && Mathf.Abs(rand.z) < 0.4f)
            {
                if (UnityEngine.Random.value > 0.5f)
                {
                    if (rand.x < 0) rand.x -= 0.4f;
                    else
                    {
                        rand.x += 0.4f;
                    }
                }
                else if (rand.z < 0) rand.z -= 0.4f;
                else
                {
                    rand.z += 0.4f;
                }
            }

            // Each axis of the direction is scaled separately by the matching speed component.
            spawned.GetComponent<Rigidbody>().AddForce(new Vector3(rand.x * speed.x, rand.y * speed.y, rand.z * speed.z));

            spawned.transform.position = pos;
            spawned.transform.localScale = obj.transform.localScale;
        }
    }

    public void OnBattleStart()
    {
        if (SpawnerContainer == null)
        {
            // Built once and reused across battles until pickRemaining destroys it.
            SpawnerContainer = new GameObject("SpawnerContainer").transform;

            SpawnerContainer.transform.parent = GameManager.Instance.CurrentStage.gameObject.transform;
            SpawnerContainer.transform.localPosition = Vector3.zero;
            SpawnerContainer.transform.localRotation = Quaternion.identity;
            SpawnerContainer.transform.localScale = Vector3.one;
        }

        // Counters from the previous level are thrown away on every start.
        Drops.Clear();
        // GetStage indexes Pairs[stage - 1], so stage numbers below 1 get no drops.
        if (GameManager.Instance.StageNumber < 1) return;
        // LevelIndex + 1 is passed because GetLevel takes a 1-based level number.
        DropLevel level = GetLevel(GameManager.Instance.StageNumber, GameManager.Instance.CurrentStage.LevelIndex + 1);

        foreach (var drop in level.Drops)
        {
            // Each pair gets its own DropData, so counters start at zero while the DropPair
            // settings stay shared.
            Drops.Add(new DropData(drop));
        }
    }

    /// <summary>
    /// Skips a prefab already listed for that level, compared by reference, and creates the stage
    /// and level if missing.
    /// </summary>
    public void Add(GameObject obj, int stage, int level)
    {
        DropLevel l = GetLevel(stage, level);

        foreach (var drop in l.Drops)
        {
            if (drop.Prefab == obj)
            {
                return;
            }
        }

        l.Drops.Add(new DropPair(obj));
    }

    /// <summary>
    /// Adds to each level the stage already has, so a stage with no levels receives nothing.
    /// </summary>
    public void Add(GameObject obj, int stage)
    {
        var counter = GetStage(stage);

        for (int i = 0; i < counter.Levels.Count; i++)
        {
            Add(obj, stage, i + 1);
        }
    }

    /// <summary>
    /// Covers one stage per entry in gameManager.Stages, extending Pairs to match.
    /// </summary>
    public void Add(GameObject obj)
    {
        for (int i = 0; i < Stages.Count; i++)
        {
            Add(obj, i + 1);
        }
    }

    /// <summary>
    /// Pads the stage with empty levels up to the requested number, e.g. a stage with 1 level asked
    /// for level 3 gains 2 and returns the last. level must be at least 1.
    /// </summary>
    public DropLevel GetLevel(int stage, int level)
    {
        DropStage curStage = GetStage(stage);

        if (curStage.Levels.Count < level)
        {
            for (int i = curStage.Levels.Count; i < level; i++)
            {
                curStage.Levels.Add(new DropLevel());
            }
        }

        return curStage.Levels[level - 1];
    }

    /// <summary>
    /// Recreates Pairs if it is null, then pads with empty stages in the same way as GetLevel.
    /// </summary>
    public DropStage GetStage(int stage)
    {
        if (Pairs == null)
        {
            Pairs = new List<DropStage>();
        }

        if (Pairs.Count < stage)
        {
            for (int i = Pairs.Count; i < stage; i++)
            {
                Pairs.Add(new DropStage());
            }
        }

        return Pairs[stage - 1];
    }
}

/// <summary>
/// DelayMin and DelayMax bound the random gap in seconds after a drop. Chance gives the per-tick
/// probability over the battle's elapsed fraction, and its default flat curve at 1 makes every
/// eligible tick drop. Amount caps the number of drops, and the radii bound the spawn distance.
/// </summary>
[Serializable]
public class DropRule
{
    public float DelayMin;
    public float DelayMax;
    public AnimationCurve Chance = AnimationCurve.Linear(0, 1, 1, 1);
    public float Amount = 1f;
    public float RadiusMin = 1f;
    public float RadiusMax = 1f;

    public DropRule()
    {
    }

    public DropRule(DropRule rule)
    {
        // Built from the key array, so editing the copy leaves the source rule's curve untouched.
        Chance = new AnimationCurve(rule.Chance.keys);
        Amount = rule.Amount;
        DelayMin = rule.DelayMin;
        DelayMax = rule.DelayMax;
        RadiusMin = rule.RadiusMin;
        RadiusMax = rule.RadiusMax;
    }
}

[Serializable]
public partial class DropPair
{
    public DropRule Rule;

    public DropPair(GameObject prefab)
    {
        Prefab = prefab;
        Rule = new DropRule();
    }

    /// <summary>
    /// The prefab reference is shared while the rule is copied.
    /// </summary>
    public DropPair(DropPair pair)
    {
        Prefab = pair.Prefab;
        Rule = new DropRule(pair.Rule);
    }
}

[Serializable]
public class DropStage
{
    public List<DropLevel> Levels = new List<DropLevel>();
}

[Serializable]
public class DropLevel
{
    public List<DropPair> Drops = new List<DropPair>();
}

/// <summary>
/// Per-battle state for one DropPair. lastDrop is the elapsed second of the last drop, or -1 before
/// any drop.
/// </summary>
public class DropData
{
    private DropPair Pair;
    public int counter;
    public float lastDrop = -1;
    public float delay;

    public DropData(DropPair pair)
    {
        this.Pair = pair;
    }

    public void Reset()
    {
        counter = 0;
        lastDrop = -1;
        delay = 0;
    }

    /// <summary>
    /// A tick is eligible while counter is below Amount and the random delay since the last drop
    /// has passed. A roll of Random.value against Chance then decides. Example: with delays 5 to
    /// 10, a drop at 12 s that draws delay 7 blocks further drops until 19 s.
    /// </summary>
    public bool Tick(float time, float timeSecs)
    {
        bool can = counter < Pair.Rule.Amount && (lastDrop == -1 || timeSecs - lastDrop >= delay);

        if (can)
        {
            bool result = UnityEngine.Random.value <= Pair.Rule.Chance.Evaluate(time);
            if (result)
            {
                counter++;
                delay = UnityEngine.Random.Range(Pair.Rule.DelayMin, Pair.Rule.DelayMax);
                lastDrop = timeSecs;
            }
            return result;
        }

        return false;
    }

    /// <summary>
    /// Tries up to 5 times to pick a point inside the unit disk and turns it into a unit direction
    /// (x²−y², 2xy)/r² on the container's horizontal plane. It then scales that direction by half a
    /// random radius between RadiusMin and RadiusMax. If every try misses the disk, the position
    /// left after parenting is kept.
    /// </summary>
    public GameObject Spawn(Transform parent)
    {
        var spawned = (GameObject)GameObject.Instantiate(Pair.Prefab);
        spawned.transform.parent = parent;

        for (int i = 0; i < 5; i++)
        {
            float x = UnityEngine.Random.Range(1f, -1f);
            float y = UnityEngine.Random.Range(1f, -1f);

            if (x * x + y * y < 1)
            {
                spawned.transform.localPosition = new Vector3((x * x - y * y) / (x * x + y * y),
                    0, 2f * x * y / (x * x + y * y)); 
                spawned.transform.localPosition *= UnityEngine.Random.Range(Pair.Rule.RadiusMin, Pair.Rule.RadiusMax) / 2;
                break;
            }
        }

        // Scale and rotation are reset relative to the container.
        spawned.transform.localScale = Pair.Prefab.transform.localScale;
        spawned.transform.localRotation = Quaternion.identity;

        return spawned;
    }
}
