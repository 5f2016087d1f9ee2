/*
 * Places each spawned mech on a ring around the chapter and sends it a target point on an arc
 * around randDir, at TargetRadius. Two-spawn waves split to either side of the reference
 * direction. When such a wave's first entry is a boss, the arc angle is randomized once per wave.
 */
using System;
using UnityEngine;

public class MechChapter : Chapter 
{
    float angleWave2;

    public override GameObject InternalSpawn(Wave w, int entityIndex)
    {
        if (entityIndex == 0)
        {
            randDir = transform.parent.InverseTransformVector(Board.Current.transform.position - Player.Instance.transform.position).ZeroY().normalized;
            if (NetworkPlayer.Instance != null)
            {
                randDir = Vector3.forward;
            }
        }
        GameObject go = base.InternalSpawn(w, entityIndex);
        AI ai = go.GetComponent<AI>();
        Wave2 w2 = w as Wave2;
        if (ai)
        {
            float angle = w2.Angle;

            // For a two-entry wave led by a boss, entity 0 draws an angle between 90 and 180
            // degrees. The angle is kept in angleWave2 so entity 1 reuses it.
            if (w.Spawns.Count == 2 && w.Spawns[0].Prefab.GetComponent<Enemy>() && w.Spawns[0].Prefab.GetComponent<Enemy>().enemyType == EnemyType.Boss)
            {
                if (entityIndex == 0)
                {
                    angleWave2 = UnityEngine.Random.Range(90f, 180f);
                }
                angle = angleWave2;
            }

            Vector3 dir = randDir;

            // Centers the spread: with angle 40 and 3 spawns, entities 0, 1 and 2 get -40, 0 and
            // 40 degrees, and a lone spawn uses the angle directly.
            float rotation = angle * entityIndex - angle * (w.Spawns.Count - 1) * 0.5f;

            if (w.Spawns.Count == 1)
            {
                rotation = angle;
            }

            Vector3 currentFwd = transform.TransformPoint(dir);
            Vector3 final = transform.TransformPoint(Quaternion.Euler(0, rotation, 0) * dir);
            var finalVector = transform.position + (final - transform.position) * w2.TargetRadius;
            // In two-spawn waves, entity 0 sits at -90 degrees and entity 1 at +90 degrees from
            // the transformed reference point. Other counts use the rotated point's direction.
            // Either way the distance is random between MinSpawnRadius and MaxSpawnRadius.
            if (w.Spawns.Count == 2)
            {
                if (entityIndex == 0)
                {
                    go.transform.localPosition = (Quaternion.Euler(0, -90, 0) * currentFwd).normalized * UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
                }
                else
                {
                    go.transform.localPosition = (Quaternion.Euler(0, 90, 0) * currentFwd).normalized * UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
                }
            }
            else
            {
                go.transform.localPosition = final.normalized * UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
            }

            // SendMessage delivers the target to any component with a SetTargetPosition method.
            go.SendMessage("SetTargetPosition", finalVector);
        }

        return go;
    }

    public override Wave CreateWave()
    {
        return ScriptableObject.CreateInstance<Wave2>();
    }
}
