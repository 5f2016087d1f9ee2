/*
 * Drives a flying enemy through a command queue inherited from AI, using Add, ClearAndStop, While,
 * Parallel and Wait. Start queues a climb; after that, Update picks the next action whenever the
 * queue is empty. For the first ten seconds it chooses at random among a dodge, a dive attack and
 * two fire attacks; after that it flies down and destroys itself. The attackType field is shared
 * by Update, gettingFired and AttackZ. It stops a dive or dodge from being chosen straight after a
 * dive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

public class VortexAI : AI
{
    public enum AttackType {Z, Fire, FireAround, None};

    public List<float> HeightPointsUp;
    public List<float> HeightPointsDown;
    public float[] radiuses;
    public Interpolate.EaseType easeType;
    public int index = 0;

    public float AttackZDamage = 25f;
    public AudioClip AttackZSound;
	public AudioClip Laugh;

	private AttackType attackType = AttackType.Z;

	private float lastAttackTime = 0;

	private float lastShakeTime = 0;

	private float createTime = 0;

	private const float ROBOT_FANATASY_CONVERSTATION_RATIO = 256f;

    public void Start()
    {
	    // The queue is cleared before base.Awake runs. The hit-event subscription after it uses
	    // creature.dest.
	    ClearAndStop();
	    base.Awake();
	    createTime = Time.time;

	    creature.dest.HitEvent += (w, c) => { lastAttackTime = Time.time; };
	    Add(FlyUp());
    }

	public override void Update()
	{
        if (CommandsCount() == 0)
        {
        	if (createTime + 10 < Time.time)
	        {
			    Add(FlyDown());
			    return;
		    }
	        else
	        {
	            // Each condition draws its own random value, so the branch odds chain. Example:
	            // when firing doesn't apply, a dive happens with chance 0.3; a single fire happens
	            // with 0.7·0.8 = 0.56; fire-around happens with the remaining 0.14.
	            if (Player.Instance.isFiring && (Crosshair.TargetEnemy == creature.dest) && (attackType != AttackType.Z) && (UnityEngine.Random.value > 0.5f))
	           {
    	            Add(dodgeAndAttack());
	           }
		        else
		        if ((UnityEngine.Random.value > 0.7f) && (attackType != AttackType.Z))
		        {
			        Add(AttackZ());
		        }
		        else
		        if ((UnityEngine.Random.value > 0.2f) ||(attackType == AttackType.FireAround))
		        {
			        attackType = AttackType.Fire;
			        Add(While(
				        creature.Attack(Player.Instance.transform, 1),
				        Parallel(
			                gettingFired(),
					        creature.LookAt(Player.Instance.transform)
				        )
				        ));
		        }
		        else
		        {
			        attackType = AttackType.FireAround;
			        Add(creature.Attack(Player.Instance.transform, 2));
		        }
	        }
        }
        base.Update();
    }
	public IEnumerator gettingFired()
	{
		while (true)
		{
			if (Player.Instance.isFiring && (Crosshair.TargetEnemy == creature.dest) && (attackType != AttackType.Z) && (UnityEngine.Random.value > 0.5f))
			{
				// Clearing the queue also cancels the fire command that is running this loop, so
				// the dodge replaces it.
				ClearAndStop();
				yield return dodgeAndAttack();
			}
			yield return Wait(0.3f);
		}
	}
	public IEnumerator dodgeAndAttack()
	{
		yield return While(
		    Dodge(),
				creature.LookAt(Player.Instance.transform)
			);
		yield return While(
			creature.Move(new Vector3(0f, 1f, 0f), true, true),
			While(
				creature.Attack(Player.Instance.transform, 1),
				creature.LookAt(Player.Instance.transform)
			)
		);
	}

    /// <summary>
    /// Adds the point power times; zero or negative power adds nothing.
    /// </summary>
    public void AddPoint(Vector3 pt, int power = 1)
    {
	    for (int i=0; i<power; i++)
	    Points.Add(pt);
    }

    public IEnumerator FlyUp()
    {
	    Vector3 start = transform.localPosition;
	    Vector3 end = start;
	    end.y = 1f;
	    start.y = 0.8f;
	    yield return While(
		    creature.Move(start, true, false),
		    creature.LookAt(Player.Instance.transform)
	    );
	    // Speed is divided and later multiplied by the same factor, so the final approach runs at
	    // a quarter speed and the original value is restored.
	    creature.move.speed /= 4f;
	    yield return While(
		    creature.Move(end, true, true),
			creature.LookAt(Player.Instance.transform)
        );
	    creature.move.speed *= 4f;
    }

    public IEnumerator FlyRoutine()
    {
	    Vector3 posUp = new Vector3(0, transform.localPosition.y, 0);
	    AddPoint(transform.localPosition);
	    Vector3 norm = transform.localPosition.normalized;
		norm.y = 0;
		norm.Normalize();

	    Quaternion q = Quaternion.Euler(0, 45f, 0);
		// These calls change the inspector lists in place, so each call adds one more entry to
		// both lists. radiuses needs at least Count−1 entries for each list.
		HeightPointsUp.Insert(0, transform.localPosition.y);
		HeightPointsDown.Add(transform.localPosition.y);
	    for (int i=1; i<HeightPointsUp.Count; i++)
	    {
			// Eight 45° turns make one full circle per height band. Heights are interpolated at
			// 1/9 … 8/9. Example: bands 1→2 give 1.11, 1.22 … 1.89.
			for (int j=0; j<8; j++)
			{
				norm = q * norm;
				AddPoint(norm * radiuses[i-1] + Vector3.up * Mathf.Lerp(HeightPointsUp[i-1], HeightPointsUp[i], (j+1f) / 9f ));
			}
	    }
	    for (int i=0; i<HeightPointsDown.Count-1; i++)
	    {
		    for (int j=0; j<8; j++)
		    {
			    norm = q * norm;
			    AddPoint(norm * radiuses[radiuses.Length-i-1] + Vector3.up * Mathf.Lerp(HeightPointsDown[i], HeightPointsDown[i+1], (j+1f) / 9f ));
		    }
	    }
	    AddPoint(transform.localPosition);

	    bezier = Interpolate.NewCatmullRom(Points.ToArray(), 5, false).GetEnumerator();

	    foreach (Vector3 pt in Interpolate.NewCatmullRom(Points.ToArray(), 5, false))
	    {
		    DrawPoints.Add(transform.parent.TransformPoint(pt));
	    }

	    // The queue holds five samples, so the creature moves to a point five samples behind the
	    // one it looks at; it is always facing ahead along the spline.
	    Queue<Vector3> qq = new Queue<Vector3>();
	    for (int i=0; i<5; i++)
	    {
		    bezier.MoveNext();
		    qq.Enqueue(bezier.Current);
	        Vector3 norm2 = bezier.Current;
	    }

	    while (bezier.MoveNext())
	    {
		    Vector3 start = qq.Dequeue();
	        Vector3 norm2 = bezier.Current;
	        index++;
	        qq.Enqueue(bezier.Current);
	        Vector3 target = transform.parent.TransformPoint(norm2);
		    yield return While(
			    creature.Move(start, true, false),
				Parallel(
				    IsLookOnPlayer(),
					creature.LookAt(target)
					)
			);
	    }
	    UnityEngine.Object.Destroy(gameObject);
    }

    public IEnumerator Dodge()
	{
		Vector3 tangent;
		tangent = Stage.Current.transform.position - transform.position;
		tangent.y = 0;
		tangent.Normalize();
		tangent = transform.right;
		tangent.y = 0;
		tangent.Normalize();
		tangent = tangent * Extender.RandomSign();
	    // The speed is the inverse of the move duration, so RotateZ makes exactly one full roll
	    // during the dodge. Example: MoveTime 0.5 gives speed 2, which is 720°/s for 0.5 s.
	    float speed = 1f/creature.move.MoveTime(transform.position + tangent * 2.734375f, false, false);
		yield return While(
			creature.Move(transform.position + tangent * 2.734375f, false, true),
			RotateZ(speed)
		);
    }

    public IEnumerator RotateZ(float speed)
    {
	    // This loop only ends when the creature dies; it depends on the surrounding While to stop
	    // it.
	    while (!creature.dest.dead)
	    {
		    transform.Rotate(0, 0, Time.deltaTime * 360 * speed);
		    yield return 0;
        }
    }

    public IEnumerator AttackZ()
    {
	    Extender.Play(Laugh);
        // Setting Z here blocks Update and gettingFired from picking a dodge or another dive until
        // a fire attack resets the type.
        attackType = AttackType.Z;
        Vector3 v1 = transform.position;
	    Vector3 v2 = Player.Instance.transform.position;
	    v2.y -= 0.5859375f;
	    // The target is dropped below the player and pushed past them along the approach line, so
	    // the dive carries through the player.
	    v2 += (v2-transform.position).normalized * 1.171875f;
        creature.animator.SetInteger("Attack", 2);
	    Extender.Play(AttackZSound);
	    float t = creature.move.speed;
	    creature.move.speed*=1.5f;
	    yield return While(
		    creature.Move(v2, false, true),
		    Parallel(
		        HitIfClose(),
		        creature.LookAt(v2)
	        )
	    );
	    creature.move.speed = t;
        creature.animator.SetInteger("Attack", 0);

	    yield return While(
		    creature.Run(new Vector3(0f, 1f, 0f), true, true),
		    creature.LookAt(v2)
	    );
    }

    public IEnumerator HitIfClose()
    {
	    while(true)
	    {
		    if (Vector3.Distance(transform.position, Player.Instance.transform.position) < 1.5625f)
		    {
			    // Damage is applied once per dive because the loop exits after the first hit.
			    Player.Instance.TakeDamage(null, AttackZDamage, null);
			    Player.Instance.ShowGlassHit();
			    yield break;
		    }
		    else yield return 0;
	    }
    }

    public IEnumerator IsLookOnPlayer()
    {
	    while(true)
	    {
		    if (creature.IsLookingAt(Player.Instance.transform, 20f))
		    {
			    if (UnityEngine.Random.value > 0f)
			    {
				    // Clearing the queue cancels the flight that is running this check and
				    // replaces it with a dive.
				    ClearAndStop();
				    Add(AttackZ());
			    }
			    else
			    {
				    yield return creature.Attack(Player.Instance.transform, 1);
			    }
			    yield break;
		    }
		    yield return 0;
	    }
    }

    public IEnumerator FlyDown()
	{
	    creature.animator.SetTrigger("GetDown");
		yield return Wait(0.5f);
		Vector3 pt = Vector3.zero;
	    pt.y = -2f;
	    // The speed is not restored, because the object is destroyed at the end.
	    creature.move.speed /= 3f;
		yield return While(
			creature.Move(pt, true, false),
			creature.LookAt(Player.Instance.transform)
		);
		yield return creature.GridOut(1, false);
		UnityEngine.Object.Destroy(gameObject);
	}
}
