/*
 * A treasure creature turns to face the player, then walks three half-circle arcs around its
 * parent's origin, taunting after each, and finally vanishes. A watcher coroutine runs in parallel
 * and cuts this short once the creature's GemDropper has taken enough hits. Both paths end in Run,
 * which spawns a puff effect and destroys the object. Hit events set a shared flag that ends a
 * taunt early, and death hides the particle object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreasureAI : AI
{
	public AudioClip HahaSound;
	private bool hit;

	public void Start()
	{
		Vector3 position = Player.Instance.transform.position;
		// Flattening the target's height keeps LookAt a pure turn about Y, so the creature does
		// not tilt.
		position.y = base.transform.position.y;
		base.transform.LookAt(position);
		base.ClearAndStop();
		base.Awake();
		base.creature.dest.DeathEvent += delegate(Weapon w, Collision c)
		{
			this.Particle.SetActive(false);
		};
		base.creature.dest.HitEvent += delegate(Weapon w, Collision c)
		{
			this.hit = true;
		};
		// Either branch can reach Run, whichever finishes first.
		base.Add(base.Parallel(new IEnumerator[]
		{
			this.loopActions(),
			this.runIfEmpty()
		}), false);
	}

	private IEnumerator isHit()
	{
		// Clearing the flag here means only hits landed during this taunt count.
		this.hit = false;
		while (!this.hit)
		{
			yield return 0;
		}
		yield break;
	}

	public IEnumerator HahaLol()
	{
		if (this.HahaSound)
		{
			this.HahaSound.Play(1f, 0f, 1f);
		}
		base.creature.animator.ResetTrigger("EndHaha");
		base.creature.animator.SetTrigger("Haha");
		// The taunt lasts at most 2.3 s; a hit ends it about 0.3 s later through endHaha, while
		// the creature keeps facing the player.
		yield return base.While(base.FirstEnded(new IEnumerator[]
		{
			base.Wait(2.3f),
			base.Sequence(new IEnumerator[]
			{
				this.isHit(),
				this.endHaha()
			})
		}), base.creature.LookAt(Player.Instance.transform));
		yield break;
	}

	private IEnumerator endHaha()
	{
		yield return base.Wait(0.3f);
		base.creature.animator.SetTrigger("EndHaha");
		yield break;
	}

	public IEnumerator runIfEmpty()
	{
		GemDropper gd = base.gameObject.GetComponent<GemDropper>();
		while (base.gameObject)
		{
			// The loop also stops if the GameObject is gone, so the exit below then runs on a
			// destroyed object.
			if (gd.Hits >= gd.ByHits)
			{
				break;
			}
			yield return 0;
		}
		// Clearing first stops loopActions, so Run is not reached twice.
		base.ClearAndStop();
		base.Add(base.Wait(0.1f), false);
		base.Add(this.Run(), false);
		yield break;
	}

	public IEnumerator Run()
	{
		Vector3 point = base.transform.position + (base.transform.position - Board.Current.transform.position).normalized * 2000f;
		GameObject.Instantiate<GameObject>(this.PuffParticle, this.creature.center.position, this.PuffParticle.transform.localRotation);
		GameObject.Destroy(base.gameObject);
		yield break;
	}

	public IEnumerator loopActions()
	{
		yield return this.moveBezier(this.addNewPoints());
		yield return this.HahaLol();
		yield return this.moveBezier(this.addNewPoints());
		yield return this.HahaLol();
		yield return this.moveBezier(this.addNewPoints());
		yield return this.HahaLol();
		yield return this.Run();
		yield break;
	}

	public IEnumerator<Vector3> addNewPoints()
	{
		Vector3 armPos = base.transform.localPosition;
		Vector3[] points = new Vector3[5];
		// With five points the step is 180/4 = 45° about Y, so the four steps sweep 180°. For
		// example, local (10,0,0) ends at (-10,0,0), the opposite side of the parent.
		Quaternion rot = Quaternion.Euler(0f, 180f / (float)(points.Length - 1), 0f);
		points[0] = armPos;
		for (int i = 1; i < points.Length; i++)
		{
			armPos = rot * armPos;
			points[i] = armPos;
		}
		return Interpolate.NewCatmullRom(points, 4, false).GetEnumerator();
	}

	public IEnumerator moveBezier2(IEnumerator<Vector3> bezier)
	{
		Vector3 moveTo;
		Vector3 worldPoint;
		Queue<Vector3> moveBuffer = new Queue<Vector3>();
		// The five pre-read samples keep the move target five samples behind the newest one, which
		// serves as the world-space look target.
		for (int i = 0; i < 5; i++)
		{
			bezier.MoveNext();
			moveBuffer.Enqueue(bezier.Current);
		}
		while (bezier.MoveNext())
		{
			moveTo = moveBuffer.Dequeue();
			moveBuffer.Enqueue(bezier.Current);
			worldPoint = base.transform.parent.TransformPoint(bezier.Current);
			yield return base.While(base.creature.Move(moveTo, true, false), base.creature.LookAt(worldPoint));
		}
		// Once the curve runs out, the buffered points are drained while facing the player; only
		// the last move passes true as its third argument.
		while (moveBuffer.Count > 1)
		{
			yield return base.While(base.creature.Move(moveBuffer.Dequeue(), true, false), base.creature.LookAt(Player.Instance.transform));
		}
		yield return base.While(base.creature.Move(moveBuffer.Dequeue(), true, true), base.creature.LookAt(Player.Instance.transform));
		yield break;
	}

	public IEnumerator moveBezier(IEnumerator<Vector3> bezier)
	{
		// The whole curve is gathered before any movement so MovementTo receives the full path.
		List<Vector3> pos = new List<Vector3>();
		while (bezier.MoveNext())
		{
			pos.Add(bezier.Current);
		}
		base.creature.animator.SetInteger("Walk", base.creature.move.RunIndex);
		yield return base.While(base.creature.move.MovementTo(pos, true, false), this.lookOnDir());
		base.creature.animator.SetInteger("Walk", 0);
		yield break;
	}

	private IEnumerator lookOnDir()
	{
		while (base.gameObject)
		{
			Vector3 dir = base.creature.move.direction;
			dir.y = 0f;
			// Y is zeroed so turning stays horizontal, and the direction is mapped from the
			// parent's space to world space. Scaling by deltaTime times RotateSpeed eases the turn
			// frame by frame.
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.LookRotation(base.transform.parent.TransformDirection(dir)), Time.deltaTime * base.creature.RotateSpeed);
			yield return 0;
		}
		yield break;
	}
}
