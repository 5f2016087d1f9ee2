/*
 * Runs an endless jump-then-attack loop for one creature and reacts to hits. Start resets the
 * command list, frees the barrel at the first explosive point after two seconds and subscribes to
 * hits. Update queues AttackJumpHit whenever no commands remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OggerAI : AI
{
	public bool gotHit;
	public void Start()
	{
		ClearAndStop();

		Awake();

		Extender.DelayAction(this, 2f, () => {
			var point = ExplosivePoint.Points[0];
			point.Disable();
			point.GetComponentInChildren<Barrel>().TurnOnRigids();
		});
		creature.dest.HitEvent += (w, c) => {
			gotHit = true;
			// About 30% of grenade hits clear the queued commands and stagger with HitStrong;
			// every other hit just pulses the hit animation for one frame.
			if (Random.value < 0.3f && w is Granade) {
				ClearAndStop();
				Add(HitStrong(), false);
			} else {
				StartCoroutine(Hit());
			}
		};
	}

	public IEnumerator Hit()
	{
		creature.animator.SetInteger("Hit", 1);
		yield return 0;
		creature.animator.SetInteger("Hit", 0);
	}

	public IEnumerator HitStrong()
	{
		creature.animator.SetInteger("Hit", 2);
		creature.animator.SetInteger("Walk", 0);
		creature.animator.SetInteger("Attack", 0);
		creature.animator.SetInteger("Jump", 0);
		yield return 0;
		creature.animator.SetInteger("Hit", 0);
		yield return Wait(1.5f);
	}

	public override void Update()
	{
		if (CommandsCount() == 0) {
			Add(AttackJumpHit(), false);
		}
		base.Update();
	}

	public IEnumerator AttackJumpHit()
	{
		Vector3 dir = new Vector3(Random.Range(-1, 1f), 0, Random.Range(-1, 1f)).normalized;
		dir = transform.parent.TransformPoint(dir);

		// Heads roughly toward the stage: towards (1,0,0) plus random offsets (-0.5, 0.3) gives
		// (0.86,0,0.51) in the parent's space.
		Vector3 towards = Stage.Current.transform.position - transform.position;
		towards = transform.parent.InverseTransformDirection(towards);
		towards.Normalize();
		Vector3 dirLocal = new Vector3(
			Random.Range(-1f, 1f) + towards.x,
			0,
			Random.Range(-1f, 1f) + towards.z).normalized;
		dir = transform.parent.TransformPoint(dirLocal);



		yield return While(creature.Jump(dir, false),creature.LookAt(dir));

		var attack = 1;
		// Attack 3 is picked about 30% of the time; otherwise the integer range 1..3 excludes 3,
		// so attacks 1 and 2 split the rest.
		if (Random.value < 0.3f)
			attack = 3;
		else
			attack = Random.Range(1, 3);
		yield return While(creature.Attack(Player.Instance.transform, attack),creature.LookAt(Player.Instance.transform));
		yield return Wait(0.5f);
	}
}
