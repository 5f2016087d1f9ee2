/*
 * Runs the mech boss's attack cycle against the player. Every half second the loop picks an
 * attack: it checks `Randomer.Chance(35)` for the earthquake, then `Chance(50)` for a single big
 * shot, and otherwise makes a two-shot attack while tracking the player.
 */
using UnityEngine;
using System.Collections;

public class MechBossAI : AI
{
    Rigidbody _rigidbody;
    public override void Awake()
    {
        base.Awake();
        _rigidbody = GetComponent<Rigidbody>();

    }

    public void Start()
    {
        Add(AILoop());
    }


    public IEnumerator AILoop()
    {
		// Switched to non-kinematic when the loop starts, so physics moves the boss.
		_rigidbody.isKinematic = false;
        var boss = creature as MechBoss;
        while (gameObject)
        {
            yield return Wait(0.5f);
			if (Randomer.Chance(35))
            {
				yield return boss.EarthquakeAttack ();
			}
			else if (Randomer.Chance(50))
            {
                yield return BigShotAttack(Player.Instance.transform, 1);
            }
			else
			{
				yield return While(creature.Attack(Player.Instance.transform, 2), creature.LookAt(Player.Instance.transform));
			}
			 yield return (0);
		}
	}

    /// <summary>
    /// Fires only if the first attack can shoot. The fire is bracketed by a 0.8-second windup and a
    /// 0.3-second recovery. Otherwise it waits one frame, so the loop can choose again.
    /// </summary>
    IEnumerator BigShotAttack(Transform target, float maxTime)
    {
        if (creature.attack[0].CanShoot())
        {
            yield return new WaitForSeconds(0.8f);
            yield return While(creature.Attack(target, 1), creature.LookAt(target));
            yield return new WaitForSeconds(0.3f);
        }
        else
            yield return 0;
    }
}
