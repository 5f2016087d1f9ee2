/*
 * A creature with its own death, look, move and wake behaviour. If a force field is assigned, it
 * grows and fades when the bot dies. Dying skips any delay. Turning toward a target only changes
 * yaw. While the bot walks, the animator gets a steering direction. Waking shows the renderers,
 * waits for an optional callback, plays a random wake animation and a fixed delay, and only then
 * re-enables dest and sets WokeUp.
 */
using UnityEngine;
using System.Collections;

public class Bot : Creature
{
	public GameObject ForceField;
	public float AwakeAnimationTime = 2;
	
	override public void Start()
	{
		base.Start();
		if (ForceField)
		{
			// Registered only when a force field exists, because the handler animates it.
			AddDeathHandle(DeathHandle);
		}
	}

	public bool DeathHandle(Weapon w, Collision c)
	{
		// The field grows to 2.5 times its scale over 0.3 s while its alpha fades to 0 over 0.2 s.
		TweenScale.Begin(ForceField, 0.3f, ForceField.transform.localScale * 2.5f);
		iTween.ColorTo(ForceField, iTween.Hash("a",
		                                       0, "namedcolorvalue", Extender.MainColorProperty(ForceField.GetComponent<Renderer>().material, "_Color"), "time",
		                                       0.2f
		                                       ));
		
		return false;
	}
	
	public override IEnumerator Dead(float time)
	{
		// The requested time is ignored; death always runs with zero delay.
		return base.Dead(0);
	}
	
	public override IEnumerator Hit(Vector3 position, float damage)
	{
		return HitTrigger(position, damage);
	}
	
	#region Creature starters
	public override IEnumerator LookAt(Transform target)
	{
		yield return 0;
		while (target != null)
		{
			var def = transform.position;
			
			var location = target.position;
			
			// Flattening the target to the bot's height makes the rotation pure yaw.
			location.y = def.y;
			
			
			Quaternion rotation = Quaternion.LookRotation(location - def);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
			yield return 0;
		}
	}
	
	public override IEnumerator Move(Vector3 target, bool local = false, bool stop = true)
	{
		animator.SetInteger("Walk", move.WalkIndex);
		// AnimationFixer has no exit of its own, so it only runs paired with the movement inside
		// ai.While.
		yield return ai.While(move.MovementTo(target, local),
		                      AnimationFixer(target, local));
		if (stop)
		{
			animator.SetInteger("Walk", 0);
		}
	}
	
	public IEnumerator AnimationFixer(Vector3 target, bool local = false)
	{
		while (true)
		{
			// The target direction in the bot's local frame: for a target straight to the right,
			// DirX is 1 and DirY is 0.
			var adir = Vector3.zero;
			
			if (local)
				adir = transform.InverseTransformVector(target - transform.localPosition).normalized;
			else
				adir = transform.InverseTransformVector(target - transform.position).normalized;
			
			animator.SetFloat("DirY", adir.z);
			animator.SetFloat("DirX", adir.x);
			yield return 0;
		}
	}
	
	public override IEnumerator WakeUp(float time, float colliderTime = 0)
	{
		// dest stays disabled for the whole wake sequence and is turned back on only at its end.
		dest.enabled = false;
		foreach (var renderer in renderers)
		{
			renderer.enabled = true;
		}
		
		if (OnWakeUp != null)
		{
			// The handler may raise colliderTime through the ref argument to set how long to wait
			// before continuing.
			colliderTime = 0;
			OnWakeUp.Invoke(ref colliderTime);
			yield return ai.Wait(colliderTime);
			colliderTime = 0;
		}
		
		if (wakeAnimations > 0)
		{
			// Random.Range with ints excludes the upper bound, so it picks 1 through
			// wakeAnimations. The value is reset to 0 one frame later.
			animator.SetInteger("Wake", Random.Range(1, wakeAnimations + 1));
			yield return 0;
			animator.SetInteger("Wake", 0);
		}

		// Together with the next wait, waking takes AwakeAnimationTime plus 0.3 s.
		yield return new WaitForSeconds(AwakeAnimationTime);
		
		yield return new WaitForSeconds(0.3f);
		dest.enabled = true;
		WokeUp = true;
	}
	#endregion
}
