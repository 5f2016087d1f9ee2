/*
 * Gives a spawnable prefab its own timer and placement rules. Reset starts the clock, and CanSpawn
 * checks the timer, the count limit and the stage range. Spawn reschedules, applies the tag and
 * chance checks, then clones this object at a random offset from the given position. Pause and
 * Unpause keep the remaining wait across a pause.
 */
using UnityEngine;

public partial class Spawnable : MonoBehaviour
{

    public int MaxSpawns = new int();
    public float StartDelay = new float();
    public float Delay = new float();
    public float MaxDelay = new float();
    public int MinLevel = new int();
    public int MaxLevel = new int();
    public bool RandomSpawn = false;
    public int Chance;

    private int spawns = 0;
    private float nextSpawn = new float();

    private bool paused = false;

    private float pauseTime;

    public float FarFromCenter;

    public void Reset()
    {
        spawns = 0;
        paused = false;
        pauseTime = 0;

        nextSpawn = Time.time + Random.Range(StartDelay, MaxDelay);
    }

    public void Pause()
    {
        paused = true;

        pauseTime = Time.time;
    }

    public void Unpause()
    {
        paused = false;

        // Keeps the remaining wait: next spawn at 20, paused at 15 and resumed at 40 gives 45.
        nextSpawn = Time.time + (nextSpawn - pauseTime);
    }

    public bool CanSpawn()
    {       

        if (paused)
            return false;

        if (Time.time > nextSpawn)
        {
            // MaxSpawns 0 means no limit, and -1 in MinLevel or MaxLevel leaves that bound open.
            if (MaxSpawns > spawns || MaxSpawns == 0)
            {
                if (MinLevel == -1 || MinLevel <= GameManager.Instance.StageNumber)
                {
                    if (MaxLevel == -1 || MaxLevel >= GameManager.Instance.StageNumber)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public bool Roll()
    {
        // The int overload excludes 100, so r runs 0 to 99 and Chance 30 passes 30 times in 100.
        int r = Random.Range(0, 100);

        if (r < Chance)
        {
            return true;
        }

        return false;
    }

    public GameObject Spawn(Vector3 position, GameObject parent)
    {
        // Rescheduled before any check, so a spawn rejected by the Magic tag or the roll still
        // waits a full delay.
        if (MaxDelay != 0 && MaxDelay > Delay)
        {
            nextSpawn = Time.time + Random.Range(Delay, MaxDelay);
        }
        else
        {
            nextSpawn = Time.time + Delay;
        }

        // A Magic-tagged spawnable is skipped while any Magic-tagged object exists.
        if (tag == "Magic")
        {
            if (GameObject.FindGameObjectWithTag("Magic") != null)
            {
                return null;
            }
        }

        if (RandomSpawn)
        {
            if (!Roll())
            {
                return null;
            }
        }

        if (MaxSpawns != 0)
        {
            spawns++;
        }

        Vector3 spawnHere = Vector3.zero;
        spawnHere.x = Random.Range(Min.x, Max.x);
        spawnHere.y = Random.Range(Min.y, Max.y);
        spawnHere.z = Random.Range(Min.z, Max.z);

        if(Mathf.Abs(spawnHere.x) < FarFromCenter)
        {
            // Pushes a coordinate inside the FarFromCenter band out to its own side. With
            // FarFromCenter 2, x 0.5 and Max.x 5, x ends between 2 and 5. Zero or negative values
            // go toward Min.x instead.
            if (spawnHere.x > 0)
            {
                spawnHere.x += Random.Range(FarFromCenter - spawnHere.x, Max.x - spawnHere.x);
            }
            else
            {
                spawnHere.x += Random.Range(-FarFromCenter - spawnHere.x, Min.x - spawnHere.x);
            }
        }

        if (Mathf.Abs(spawnHere.z) < FarFromCenter)
        {
            if (spawnHere.z > 0)
            {
                spawnHere.z += Random.Range(FarFromCenter - spawnHere.z, Max.z - spawnHere.z);
            }
            else
            {
                spawnHere.z += Random.Range(-FarFromCenter - spawnHere.z, Min.z - spawnHere.z);
            }
        }


        Vector3 pos = position + spawnHere;

        // Clones this object, then copies its scale after parenting.
        GameObject go = Instantiate(gameObject);
        go.transform.parent = parent.transform;
        go.transform.position = pos;
        go.transform.localScale = transform.localScale;


        return go;
    }
}
