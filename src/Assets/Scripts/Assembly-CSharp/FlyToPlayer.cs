/*
 * Waits until its Enemy is idle and plays that enemy's Attack1 animation trigger. It then moves
 * the enemy, without end, along a fixed direction toward a point slightly below where the player
 * was at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyToPlayer : MonoBehaviour
{
    public Enemy NPC;

    const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public void Awake()
    {
        NPC = GetComponent<Enemy>();
    }

    public IEnumerator Start()
    {
        while (NPC.State != EntityState.Idle)
            yield return 0;

        NPC.GetComponent<Animator>().SetTrigger("Attack1");

        // The direction is computed only once, so later player movement does not steer the enemy.
        Vector3 rotate = (Player.Instance.transform.position + Vector3.down * 50f / ROBOT_FANATASY_CONVERSTATION_RATIO - NPC.transform.position).normalized;

        MovementScript m = NPC.GetComponent<MovementScript>();

        // Runs one Movement coroutine after another until the object is destroyed.
        while (gameObject)
        {
            yield return StartCoroutine(m.Movement(rotate, false));
        }
    }
}
