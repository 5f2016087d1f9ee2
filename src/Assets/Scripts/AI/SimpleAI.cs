/*
 * Keeps a creature turning toward its target and, when autoAttack is set, attacking it whenever no
 * commands are queued; Start first queues a NetworkSync command.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;




public class SimpleAI : AI
{
	public bool autoRotate = false;

	public void Start()
	{
		Add(NetworkSync(), false);
	}

	public override void Update()
	{
		if (CommandsCount() == 0) {
			if (autoAttack) {
				Add(While(LookAtAttack(GetTarget()), creature.LookAt(GetTarget())), false);
			} else if (autoRotate) {
				Add(While(Wait(0.2f), creature.LookAt(GetTarget())), false);
			}
		}

		Tick();
	}

	public IEnumerator LookAtAttack(Transform target)
	{
		// Ends once the target changes; attacks only within 30 degrees horizontally, or when
		// standing right on the target.
		while (gameObject && target) {
			if (target != GetTarget())
				break;
			var diff = target.position - transform.position;
			diff.y = 0;
			var angle = Vector3.Angle (transform.forward, diff);
			var closeEnough = diff.sqrMagnitude < float.Epsilon;
			if (angle < 30 || closeEnough) {
				yield return creature.AttackRandom(target);
			}
			yield return 0;
		}
	}
}
