/*
 * Drives a turret through the AI framework and keeps the turret's Target in step with the AI
 * target. From Start it aims at the target and fires whenever the cannon points within 10 degrees
 * of it. After attacking, a turret may hide, but only when CanHide is set and another living,
 * unhidden turret exists in the chapter.
 */
using System.Collections;
using UnityEngine;
public class TurretAI : AI
{
	public Turret turret;

	public bool Hidden;

	public bool CanHide;

	public void Awake()
	{
		base.Awake();
		turret = creature as Turret;
		// In VR a boss turret starts in its idle state with the grid effect enabled.
		if (GameManager.isVR && turret.IsBoss)
		{
			creature.animator.SetInteger("Wake", 0);
			creature.animator.CrossFadeInFixedTime("Idle", 0f, 0, 0f);
			if (GetComponent<GridEffectNew>())
			{
				GetComponent<GridEffectNew>().enabled = true;
			}
		}
	}

	public void Start()
	{
		turret.Target = GetTarget();
		Add(NetworkSync());
		Add(While(LookAtAttack(GetTarget()), creature.LookAt(GetTarget())));
	}

	public override void OnTargetChange(Targetable oldTarget, Targetable newTarget)
	{
		base.OnTargetChange(oldTarget, newTarget);
		if (newTarget)
		{
			turret.Target = newTarget.GetTarget();
		}
	}

	public IEnumerator Hide()
	{
		Hidden = true;
		yield return turret.Hide();
		yield return new WaitForSeconds(1f);
	}

	public IEnumerator LookAtAttack(Transform target)
	{
		int attacks = 0;
		bool laser = true;
		while (gameObject)
		{
			target = GetTarget();
			if (target && Vector3.Angle(target.position - turret.CannonLookAt.position, turret.CannonLookAt.forward) < 10f)
			{
				if (turret.IsBoss)
				{
					// After attack 2, attack 1 is forced next; after attack 1, a Randomer.Chance
					// roll picks between the two.
					if (laser || Randomer.Chance(50f))
					{
						yield return creature.Attack(GetTarget(), 1);
						laser = false;
					}
					else
					{
						laser = true;
						yield return creature.Attack(GetTarget(), 2);
					}
				}
				else
				{
					yield return creature.AttackRandom(GetTarget());
				}
				attacks++;
				// Hiding is considered after a chance roll or after two attacks; the attack count
				// resets only when the turret hides.
				if ((Randomer.Chance(50f) || attacks >= 2) && CanHide)
				{
					foreach (Enemy enemy in Chapter.Current.Enemies)
					{
						Turret _turret = enemy.creature as Turret;
						if (enemy.Alive && _turret && _turret != turret && !(_turret.ai as TurretAI).Hidden)
						{
							Hidden = true;
							yield return Hide();
							Hidden = false;
							yield return turret.WakeUp(0f, 0f);
							attacks = 0;
							break;
						}
					}
				}
			}
			yield return 0;
		}
	}
}
