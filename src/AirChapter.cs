/*
 * Runs waves whose enemies rise out of a hole at the chapter's origin. Begin turns off the board
 * and ground colliders, stops the shockwaves after a short delay, and places a hole prefab, using
 * a VR prefab and moving the VR platform grid out when in VR. It then hands over to the base
 * Begin. Waves spawn one entry after another with a minimum gap. InternalSpawn moves each spawned
 * object below the origin facing upward and sets hover enemies to circle the origin. OnDestroy
 * restores the colliders, and End moves the VR grid back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AirChapter : Chapter
{
    /// <summary>
    /// When true the hole is parented to this chapter, so it is destroyed with it; otherwise it
    /// sits under the stage and outlives the chapter.
    /// </summary>
    public bool shouldClearHoleOnEnd = false;

    public override IEnumerator Begin()
    {
        // Enemies start at local y = -1 below the board, so these colliders are turned off while
        // the chapter exists; OnDestroy turns them back on.
        Board.Current.GroundCollider.SetActive(false);
        Board.Current.BoardCollider.SetActive(false);

        Extender.DelayAction(this, 0.5f, () =>
        {
            Board.Current.ShockWave.StopShockwaves(false);
        });

        GameObject holePrefab = HolePrefab;

        if (GameManager.isVR)
        {
            holePrefab = HolePrefabVR;

            VRPlatform platform = Stage.Current.gameObject.GetComponentInChildren<VRPlatform>();
            platform.GridOutBoard(1f);
        }

        GameObject holeInstance = GameObject.Instantiate(holePrefab);

        if (shouldClearHoleOnEnd)
        {
            holeInstance.transform.parent = this.transform;
        }
        else
        {
            holeInstance.transform.parent = Stage.Current.transform;
        }
        // The local transform is reset after parenting, so the hole sits at its parent's origin
        // with the prefab's own scale.
        holeInstance.transform.localPosition = Vector3.zero;
        holeInstance.transform.localScale = holePrefab.transform.localScale;
        holeInstance.transform.localRotation = Quaternion.identity;

        // This method contains no yield, so its setup runs as soon as Begin() is called, and the
        // coroutine that is started is the base enumerator.
        return base.Begin();
    }

    public override void End(Stage.EndState state)
    {
        // base.End returns early once end is set, so checking end here moves the VR grid back in
        // only on the first End call.
        if (!end && GameManager.isVR)
        {
            VRPlatform platform = Stage.Current.gameObject.GetComponentInChildren<VRPlatform>();
            platform.GridInBoard(1f);
        }

        base.End(state);
    }

    /// <summary>
    /// Unlike the base version, this spawns only the wave's own entries, without walking
    /// ParallelWave or pausing on running. Each gap is at least 0.2 s, so a Delay of 0 waits 0.2 s
    /// and a Delay of 1.5 waits 1.5 s.
    /// </summary>
    public override IEnumerator MainWaveLogic(Wave w)
    {
        for (int i = 0; i < w.Spawns.Count; i++)
        {
            yield return new WaitForSeconds(Mathf.Max(w.Spawns[i].Delay, 0.2f));
            Spawn(w, i);
        }

        while (EnemiesAlive() > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    public void OnDestroy()
    {
        Board.Current.GroundCollider.SetActive(true);
        Board.Current.BoardCollider.SetActive(true);
    }

    public override GameObject InternalSpawn(Wave w, int entityIndex)
    {
        var e = base.InternalSpawn(w, entityIndex);
        e.transform.localPosition = new Vector3(0, -1, 0);
        // LookRotation(Vector3.up) points the object's forward axis straight up, out of the hole.
        e.transform.rotation = Quaternion.LookRotation(Vector3.up);

        var hai = e.GetComponent<HoverAI>();
        if (hai || e.GetComponent<BomberAI>())
        {
            e.transform.localPosition = new Vector3(UnityEngine.Random.Range(-0.3f, 0.3f), -1, UnityEngine.Random.Range(-0.3f, 0.3f));
            e.transform.localPosition = new Vector3(0, -1, 0);

            if (hai)
            {
                if (hoverCount(w) > 1)
                {
                    int index = hoverIndex(w, entityIndex);

                    // The orbit radius is the world length of 0.6 local units, so it scales with
                    // the chapter: with a chapter scale of 2 the radius is 1.2.
                    hai.center = transform.TransformPoint(Vector3.zero);
                    hai.radius = transform.TransformVector(new Vector3(0.6f, 0, 0)).magnitude;
                }
                else
                {
                    hai.center = transform.TransformPoint(Vector3.zero);
                    hai.radius = transform.TransformVector(new Vector3(0.6f, 0, 0)).magnitude;
                }
            }
        }

        if (e.GetComponent<FatherShipAI>())
        {
            // ZeroY flattens the offset to the player, so a father ship turns toward the player
            // only around the vertical axis.
            e.transform.rotation = Quaternion.LookRotation((Player.Instance.transform.position - transform.position).ZeroY());
        }
        return e;
    }

    /// <summary>
    /// Counts only this wave's own entries whose prefab has a HoverAI, not entries in parallel
    /// waves.
    /// </summary>
    int hoverCount(Wave w)
    {
        int r = 0;
        foreach (var s in w.Spawns)
        {
            if (s.Prefab.GetComponent<HoverAI>())
            {
                r++;
            }
        }

        return r;
    }

    /// <summary>
    /// Gives an entry's rank among the hover entries. For spawns [Hover, Bomber, Hover] and
    /// entityIndex 2 it returns 1. A non-hover index returns 0, the same as the first hover.
    /// </summary>
    int hoverIndex(Wave w, int entityIndex)
    {
        int t = 0;
        for (int i = 0; i < w.Spawns.Count; i++)
        {
            if (w.Spawns[i].Prefab.GetComponent<HoverAI>())
            {
                if (entityIndex == i)
                {
                    return t;
                }

                t++;
            }
        }
        return 0;
    }
}
