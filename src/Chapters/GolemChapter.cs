/*
 * Runs golem waves that cap how many golems are alive at once. Each wave spawns Lives golems,
 * reusing one of MaxAlive slots in golemsEnemies, and places each on an arc around randDir scaled
 * by TargetRadius. MainLogic plays the waves in order, waits for every enemy to die, pauses 3 s
 * and ends with a win. MainWaveLogic resets the slot arrays that EnemyAliveInWave and
 * InternalSpawn read, so it must run before that wave's spawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class GolemChapter : Chapter
{
    float angleWave2;
    private Enemy[] golemsEnemies;
    
    public override IEnumerator MainLogic(IEnumerable<Wave> waves) {
        // Spawn wärware
        foreach (Wave w in waves) {
            yield return StartCoroutine(MainWaveLogic(w));
        }

        while (EnemiesAlive() > 0)
        {
            yield return new WaitForSeconds(0.1f);
        }

        yield return new WaitForSeconds(3f);

        End(Stage.EndState.Win);
    }

    public override IEnumerator MainWaveLogic(Wave w)
    {
        var wg = w as WaveGolem;
        // The slot array is rebuilt for each wave, and its length MaxAlive bounds what
        // EnemyAliveInWave can count.
        golemsEnemies = new Enemy[wg.MaxAlive];
        wg.Enemies = new Enemy[w.Spawns.Count];

        for (int currentLife = 0; currentLife < wg.Lives; currentLife++)
        {
            int index = 0;
            // The first MaxAlive lives take slots 0, 1 and so on. Later lives take the last slot
            // whose golem is null or dead, or slot 0 when none is.
            if (currentLife < wg.MaxAlive)
            {
                index = currentLife;
            }
            else
            {
                for (int j = 0; j < golemsEnemies.Length; j++)
                {
                    var mat = golemsEnemies[j];
                    if (mat == null || mat.dead)
                    {
                        index = j;
                    }
                }
            }

            var totalIndex = index;
            // Later lives shift by MaxAlive into the spawn list, wrapped by its length: with
            // MaxAlive 2 and 5 spawns, slot 1 uses spawn (1+2)%5 = 3. The delay is read from the
            // slot's own entry.
            if (currentLife >= wg.MaxAlive)
                totalIndex = totalIndex + wg.MaxAlive;
                
            totalIndex = totalIndex % w.Spawns.Count;

            if (totalIndex < w.Spawns.Count)
            {
                yield return new WaitForSeconds(w.Spawns[index].Delay);

                GameObject tempGolem = Spawn(w, totalIndex);
                golemsEnemies[index % wg.MaxAlive] = tempGolem.GetComponent<Enemy>();
            }
            
            // With WaitForEnemies set, the next life waits while every slot holds a living golem.
            // Without it, lives spawn one after another after their delays.
            while (EnemyAliveInWave() == wg.MaxAlive && wg.WaitForEnemies)
                yield return new WaitForSeconds(0.1f);
        }

        // Only when WaitForEnemies is set does the wave hold here until its tracked golems are all
        // dead.
        while (EnemyAliveInWave() > 0 && wg.WaitForEnemies)
            yield return new WaitForSeconds(0.1f);

    }
    
    public override GameObject InternalSpawn(Wave w, int entityIndex)
    {
        if (entityIndex == 0)
        {
            // The first entity picks a random flat direction, or forward when a network player
            // exists. Later entities of the wave share that direction.
            randDir = UnityEngine.Random.onUnitSphere.ZeroY().normalized;
            if (NetworkPlayer.Instance != null)
            {
                randDir = Vector3.forward;
            }
        }

        GameObject go = base.InternalSpawn(w, entityIndex);

        AI ai = go.GetComponent<AI>();

        var currentWave = w as WaveGolem;
        
        if (go != null)
        {
            // SendMessage hands the wave to any component on the object that has a SetCurrentWave
            // method.
            go.SendMessage("SetCurrentWave", currentWave);
        }

        if (ai)
        {
            float angle = currentWave.Angle;
            currentWave.Enemies[entityIndex] = ai.creature.dest as Enemy;
            currentWave.prefabIndex++;
            Vector3 dir = randDir;

            // Spreads golems by slot around randDir. With Angle 30, MaxAlive 3 and 3 spawns,
            // indices 0, 1 and 2 get -30, 0 and 30 degrees; a single spawn uses Angle itself.
            float rotation = angle * (entityIndex % currentWave.MaxAlive) - angle * (w.Spawns.Count - 1) * 0.5f;

            if (w.Spawns.Count == 1)
            {
                rotation = angle;
            }

            Vector3 currentFwd = transform.TransformPoint(dir);
            Vector3 final = transform.TransformPoint(Quaternion.Euler(0, rotation, 0) * dir);

            // The rotated point's offset from the chapter is scaled by TargetRadius. With a zero
            // radius the golem sits on the chapter's position and only turns to face the player.
            var finalVector = transform.position + (final - transform.position) * currentWave.TargetRadius;

            go.transform.position = finalVector;

            if (Mathf.Abs(currentWave.TargetRadius) < Mathf.Epsilon)
            {
                go.transform.LookAt(Player.Instance.transform.position.ZeroY());
            }
            else
            {
                // A SphereBot faces and moves to its target, while other creatures move while
                // turning toward the player. Every spawn after the first also adds a random wait
                // of 0 to 0.2 s to its AI.
                if (ai.creature is SphereBot)
                {
                    go.transform.LookAt(finalVector);
                    ai.Add(ai.creature.Move(finalVector));
                }
                else
                {
                    go.transform.LookAt(Player.Instance.transform.position.ZeroY());
                    ai.Add(ai.While(ai.creature.Move(finalVector), ai.creature.LookAt(Player.Instance.transform)));
                }

                if (entityIndex > 0)
                {
                    ai.Add(ai.Wait(UnityEngine.Random.Range(0f, 0.2f)));
                }
            }
        }

        return go;
    }

    public int EnemyAliveInWave()
    {
        var value = 0;
        // Counts slots that hold a living golem; Unity's implicit bool check skips null and
        // destroyed entries.
        foreach (var enemy in golemsEnemies)
        {
            if (enemy && !enemy.dead)
                value++;
        }

        return value;
    }

    public override Wave CreateWave()
    {
        return ScriptableObject.CreateInstance<WaveGolem>();
    }
}
