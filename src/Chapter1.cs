/*
 * Aims each wave relative to the player. Before a wave spawns, randDir becomes the flattened
 * direction from the player to the board, in the local space of the chapter's parent. When a wave
 * is a Wave2, each AI enemy is spread on a fan of angles around randDir and given a move toward a
 * point at half the TargetRadius. CreateWave makes Wave2 instances so new waves carry these
 * settings.
 */
using System.Collections;
using UnityEngine;

public class Chapter1 : Chapter
{
    /// <summary>
    /// The random spread picked at index 0 of a two-entry wave and reused for index 1.
    /// </summary>
    private float angleWave2;

    public override IEnumerator MainWaveSpawnLogic(Wave w)
    {
        // The method has no yield, so randDir is computed when the call is made, once per wave and
        // per parallel wave.
        this.randDir = base.transform.parent.InverseTransformDirection(
            (Board.Current.transform.position - Player.Instance.transform.position).ZeroY()).normalized;

        return base.MainWaveSpawnLogic(w);
    }

    public override GameObject InternalSpawn(Wave w, int entityIndex)
    {
        var e = base.InternalSpawn(w, entityIndex);

        var ai = e.GetComponent<AI>();
        var w2 = w as Wave2;

        if (ai && w2)
        {
            var radius = w2.TargetRadius / 2;

            float angle = w2.Angle;
            // Offline two-entry waves pick a random spread of 90–180°, which relies on index 0
            // spawning before index 1.
            if (w.Spawns.Count == 2 && NetworkGame.instance == null)
            {
                if (entityIndex == 0)
                {
                    this.angleWave2 = UnityEngine.Random.Range(90f, 180f);   
                }

                angle = this.angleWave2;
            }

            var localDir = this.randDir;
            // Centres the fan on randDir: with angle 30, three entries and AddAngle 0, indices 0,
            // 1 and 2 get -30, 0 and 30 degrees. A single entry uses angle itself.
            var degAngle  = (angle * entityIndex) - (angle * (w.Spawns.Count - 1) * 0.5f) + w2.AddAngle;

            if (w.Spawns.Count == 1)
            {
                degAngle = angle;
            }

            var directionWorld = this.transform.TransformPoint(this.randDir).normalized;
            var randomTarget = (Quaternion.Euler(0f, degAngle, 0f) * localDir).normalized;
            var targetLocal = randomTarget * radius;

            // Two-entry waves start directly left and right of randDir; others start along their
            // fan direction. Both start at a random distance in the spawn ring.
            if (w.Spawns.Count == 2)
            {
                if (entityIndex == 0)
                {
                    e.transform.localPosition = Quaternion.Euler(0f, -90f, 0f) * localDir * UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
                }
                else
                {
                    e.transform.localPosition = Quaternion.Euler(0f, +90f, 0f) * localDir * UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
                }
            }
            else
            {
                e.transform.localPosition = randomTarget * UnityEngine.Random.Range(w.MinSpawnRadius, w.MaxSpawnRadius);
            }

            // With no target radius the enemy only faces the player and gets no move.
            if (Mathf.Abs(radius) < Mathf.Epsilon)
            {
                e.transform.LookAt(Player.Instance.transform.position.WithY(e.transform.position.y));
            }
            else
            {
                // A SphereBot faces its target while moving; other creatures move while turned
                // toward the player.
                if (ai.creature is SphereBot)
                {
                    e.transform.LookAt(this.transform.TransformPoint(targetLocal));
                    ai.Add(ai.creature.Move(targetLocal, true, true), false);
                }
                else
                {
                    e.transform.LookAt(Player.Instance.transform.position.WithY(e.transform.position.y));
                    ai.Add(ai.While(ai.creature.Move(targetLocal, true, true), ai.creature.LookAt(Player.Instance.transform)), false);
                }

                // Every entry after the first gets an extra random wait of up to 0.2 s.
                if (entityIndex > 0)
                {
                    ai.Add(ai.Wait(UnityEngine.Random.Range(0f, 0.2f)), false);
                }
            }
        }

        return e;
    }

    public override Wave CreateWave()
    {
        return ScriptableObject.CreateInstance<Wave2>();
    }
}
