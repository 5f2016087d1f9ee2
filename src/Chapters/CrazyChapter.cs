/*
 * Runs a chapter that spawns each wave's entries in turn on a ring around the chapter. Each new
 * enemy faces the player, and enemies other than VortexAI get weapon copies scaled by the current
 * StageCrazy multipliers. MainLogic runs MainWaveLogic once per wave, and MainWaveLogic calls
 * Spawn for each entry. The InternalSpawn override positions each spawned object using the static
 * lastPosition, which is shared by every spawn and every instance, so consecutive enemies stay
 * apart. On End it re-enables the board colliders and shock wave and grids out any enemies still
 * alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrazyChapter : Chapter
{
    float angleWave2;

    /// <summary>
    /// Plays each wave to completion in order, then polls every 0.1 s until no enemies remain.
    /// After one more frame it logs an error-level message instead of ending the chapter itself.
    /// </summary>
    public override IEnumerator MainLogic(IEnumerable<Wave> waves)
    {
        bool firstFlag = false;
        
        bool secondFlag = false;

        var stage = Stage.Current as StageCrazy;
        
        // Spawn wärware

        foreach (Wave w in waves)
        {
            // Waiting on the nested coroutine means the next wave starts only after MainWaveLogic
            // has returned.
            yield return StartCoroutine(MainWaveLogic(w));
        }

        while (EnemiesAlive() > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return null;

        Debug.LogError("ALIVEALLDEADALL");
    }
    
    public override IEnumerator MainWaveLogic(Wave w)
    {        
        for (int i = 0; i < w.Spawns.Count; ++i)
        {
            // Each entry's Delay is waited before that entry spawns, so delays add up: entries
            // with 1 s and 2 s spawn at 1 s and at 3 s.
            yield return new WaitForSeconds(w.Spawns[i].Delay);
            Spawn(w, i);
        }
        
        // Once every entry has spawned, the wave holds until its enemies are gone, but a dead
        // player breaks the wait so the coroutine can finish.
        while (EnemiesAlive() > 0)
        {
            if (Player.Instance.dead)
            {
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public override GameObject InternalSpawn(Wave w, int entityIndex)
    {        
        WaveCrazy waveCrazy = w as WaveCrazy;
        
        // The first entity of a wave recomputes randDir as the flat direction from the player
        // toward the board, in the parent's local space. When a network player exists, randDir is
        // fixed to forward instead.
        if (entityIndex == 0)
        {
            randDir = transform.parent.InverseTransformVector(Board.Current.transform.position - Player.Instance.transform.position).ZeroY().normalized;
            if (NetworkPlayer.Instance != null)
            {
                randDir = Vector3.forward;
            }
        }
        
        GameObject go = base.InternalSpawn(w, entityIndex);
        
        SpawnDir = GameManager.Instance.Player.transform.position - transform.position;
        SpawnDir.y = 0;
        SpawnDir.Normalize();
        // The unsigned angle between the chapter's forward and the flat direction to the player is
        // mapped by side: 30 degrees becomes 150 when the transformed direction's x is positive,
        // and 210 otherwise.
        float angle = Vector3.Angle(transform.forward, SpawnDir);
        if(transform.TransformDirection(SpawnDir).x > 0)
        {
            angle = -angle + 180;
        }
        else
        {
            angle = 180 + angle;
        }
        
        AI ai = go.GetComponent<AI>();
        if(ai)
        {
            {
                Vector3 dir = GameManager.Instance.Player.transform.position - transform.position;
                dir.y = 0;
                dir.Normalize();
                // Swings the object around the chapter's position about its up axis by that angle.
                // The flat direction is then recomputed from the new spot so the object faces the
                // player.
                go.transform.RotateAround(transform.position, transform.up, angle);
                dir = GameManager.Instance.Player.transform.position - go.transform.position;
                dir.y = 0;
                dir.Normalize();
                go.transform.rotation = Quaternion.LookRotation(dir);
            }

            if (!(ai is VortexAI))
            {
                var sc = Stage.Current as StageCrazy;
                foreach (AttackScript attack in ai.creature.attack)
                {
                    // Each attack gets its own inactive copy of its weapon, so scaling Damage and
                    // Speed changes only this enemy's copy. A LinkedDestroy added to the enemy is
                    // handed the copy's object.
                    attack.weapon = Instantiate(attack.weapon);
                    attack.weapon.gameObject.SetActive(false);
                    attack.weapon.Damage *= sc.CurrentDamageMultiplier();
                    attack.weapon.Speed *= sc.CurrentSpeedMultiplier();
                    ai.gameObject.AddComponent<LinkedDestroy>().Set(attack.weapon.gameObject);
                }
            }
        }
        
        // Tries up to 20 random flat directions at SpawnRadius, each at a random height between
        // MinHeight and MaxHeight. It stops at the first local position more than EnemyDistance
        // from lastPosition; if no try qualifies, the 20th is kept.
        for (int i = 0; i < 20; ++i)
        {
            
            Vector3 dir = new Vector3(UnityEngine.Random.Range(-10f, 10f), 0f, UnityEngine.Random.Range(-10f, 10f));
            dir.Normalize();
            
            go.transform.localPosition = waveCrazy.SpawnRadius * dir + Vector3.up * UnityEngine.Random.Range(waveCrazy.MinHeight, waveCrazy.MaxHeight);
            if(Vector3.Distance(go.transform.localPosition, lastPosition) > waveCrazy.EnemyDistance)
            {
                break;
            }
        }
        lastPosition = go.transform.localPosition;
        
        return go;
    }
    
    /// <summary>
    /// Starts 100000 out on every axis, so the first spawn's first try passes unless EnemyDistance
    /// is enormous.
    /// </summary>
    public static Vector3 lastPosition = Vector3.one * 100000;

    public override Wave CreateWave()
    {
        return ScriptableObject.CreateInstance<WaveCrazy>();
    }
    
    public override void End(Stage.EndState state)
    {
        Board.Current.GroundCollider.SetActive(true);
        Board.Current.BoardCollider.SetActive(true);
        Board.Current.ShockWave.gameObject.SetActive(true);
        GridOutEverything();
        base.End(state);
    }

    public void GridOutEverything()
    {
        // Marks each living enemy dead, disables its AI and starts a one-second GridOut on it. Any
        // exception is logged, which stops the loop at that enemy but lets End go on to the base
        // End.
        try
        {
            foreach (Enemy enemy in Enemies)
            {
                if (enemy != null && enemy.dead == false)
                {
                    enemy.dead = true;
                    enemy.creature.ai.enabled = false;
                    enemy.StartCoroutine(enemy.creature.GridOut(1f));
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
