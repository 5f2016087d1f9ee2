/*
 * Spawns pickups and other spawnables during a battle under one container object attached to the
 * current level, and empties that container when the battle ends. Level start creates the
 * container if needed and resets every Spawnable. Each battle frame then gives the Spawns entries,
 * in array order, a chance to spawn one object. After a won battle the remaining coins and health
 * are collected before all children are destroyed; after a loss they are only destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public partial class SpawnManager : MonoBehaviour {

    /// <summary>
    /// Order sets priority: Update stops at the first entry that actually spawns something.
    /// </summary>
    public Spawnable[] Spawns;


    void Awake()
    {
        GameManager.OnBattleEnd += PickRemaining;
        GameManager.OnLevelStart += OnBattleStart;
        Reset();
    }
	
	public void Reset()
    {
        foreach (var s in Spawns)
        {
            s.Reset();
        }
    }

    GameState lastState;

    public void Spawn(GameObject obj, Vector3 position, int times)
    {
        for (int i = 0; i < times; ++i)
        {
            var pickable = GameObject.Instantiate(obj);
            pickable.transform.parent = SpawnerContainer.transform;
            pickable.transform.position = position;
            var p = pickable.transform.position;
            // Copies are spread diagonally 5 units apart; with times 3 the offsets are 0, 5 and 10
            // on both x and z.
            p.x += i * 5;
            p.z += i * 5;
            pickable.transform.position = p;
            // Assigning parent keeps the world scale, so local scale is reset to the prefab's to
            // let the copy scale with the container.
            pickable.transform.localScale = obj.transform.localScale;
        }
    }

    public void SpawnThrow(GameObject obj, Vector3 position, int times, Vector3 speed)
    {
        for (int i = 0; i < times; ++i)
        {
            GameObject tmp = GameObject.Instantiate(obj);
            tmp.transform.parent = SpawnerContainer.transform;
            tmp.transform.position = position;

            Vector3 p = tmp.transform.position;

            tmp.AddComponent<FakeGravity>();

            // An existing Rigidbody keeps its own gravity setting; a newly added one gets gravity
            // turned off.
            if (tmp.GetComponent<Rigidbody>() == null)
            {
                tmp.AddComponent<Rigidbody>();
                tmp.GetComponent<Rigidbody>().useGravity = false;
            }

            // x and z lie in [-1, 1] and y in [0.7, 1], so every throw has an upward part.
            Vector3 vec = new Vector3((Random.value - .5f) * 2, Random.Range(.7f, 1), (Random.value - .5f) * 2);

            // When both sideways parts are under 0.4, one of them is pushed 0.4 further out; e.g.
            // (0.1, 0.8, -0.2) becomes x 0.5 or z -0.6, so nothing is thrown almost straight up.
            if (Mathf.Abs(vec.x) < .4f && Mathf.Abs(vec.z) < .4f)
            {
                if (Random.value > .5f)
                {
                    if (vec.x < 0)
                    {
                        vec.x -= .4f;
                    }
                    else
                    {
                        vec.x += .4f;
                    }
                }
                else
                {
                    if (vec.z < 0)
                    {
                        vec.z -= .4f;
                    }
                    else
                    {
                        vec.z += .4f;
                    }
                }
            }

            // Each direction component is scaled by the matching speed component.
            tmp.GetComponent<Rigidbody>().AddForce(new Vector3(vec.x * speed.x, vec.y * speed.y, vec.z * speed.z));

            tmp.transform.position = p;
            tmp.transform.localScale = obj.transform.localScale;
        }
    }

    public void Clear()
    {
        if(SpawnerContainer != null)
        foreach(Transform child in SpawnerContainer.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void PickRemaining(bool win)
    {
        if (win)
        {
            StartCoroutine(pickRemaining());
        }
        else {
            Clear();
        }
    }

    IEnumerator pickRemaining()
    {
        yield return null;

        if (SpawnerContainer != null)
        while (SpawnerContainer.transform.childCount>0)
        {
                Transform child = SpawnerContainer.transform.GetChild(0);



                Pickable p = child.GetComponent<Pickable>();

                // A child without a Pickable gives null, which fails both type tests and is simply
                // destroyed.
                if(p is Coin|| p is Health)
                {
                    p.Collect();
                }

                // Destroy is deferred to the end of the frame, so detaching is what lowers
                // childCount; without it the loop would never finish.
                child.parent = null;
                Destroy(child.gameObject);
        }
        yield break;
    }

    public void OnBattleStart()
    {
        // Unity's null check is also true once the previous level and its container were
        // destroyed, so a new container is made then.
        if (SpawnerContainer == null)
        {
            SpawnerContainer = new GameObject("SpawnerContainer");
            SpawnerContainer.transform.parent = GameManager.Instance.CurrentLevel.gameObject.transform;
            SpawnerContainer.transform.localPosition = Vector3.zero;
            SpawnerContainer.transform.localRotation = Quaternion.identity;
            SpawnerContainer.transform.localScale = Vector3.one;
        }

        Reset();
    }

    public void Pause()
    {
        // Expects the container to exist, which means a level has started.
        foreach (Transform child in SpawnerContainer.transform)
        {
            Spawnable s = child.GetComponent<Spawnable>();
            if(s!=null)
            {
                s.Pause();
                AutoDestory p = s.GetComponent<AutoDestory>();
                if (p!=null)
                {
                    p.enabled = false;
                }
            }
        }
    }

    public void Unpause()
    {
        foreach (Transform child in SpawnerContainer.transform)
        {
            Spawnable s = child.GetComponent<Spawnable>();
            if (s != null)
            {
                s.Unpause();
                AutoDestory p = s.GetComponent<AutoDestory>();
                if (p != null)
                {
                    p.enabled = true;
                }
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (GameManager.State != GameState.Battle)
        {
            lastState = GameManager.State;
            return;
        }

        Vector3 pos = SpawnerContainer.transform.position;

        foreach (Spawnable s in Spawns)
        {
            if (s.CanSpawn())
            {
                GameObject power = s.Spawn(pos, SpawnerContainer);
                if (power != null)
                {
                    // break limits spawning to one object per frame; an entry that returns null
                    // lets the next one try.
                    power.AddComponent<ARVisible>();
                    break;
                }
            }
        }

        lastState = GameManager.State;
    }
}
