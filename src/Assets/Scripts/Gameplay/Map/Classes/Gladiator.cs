/*
 * A networked creature whose legs and pelvis turn toward a replicated movement heading while the
 * upper body stays at the root rotation, with coroutines for turning before a move, waking up,
 * falling to the ground and a short hovering attack. Code that changes the heading goes through
 * NetworkMovementDir, which marks dirty bit 1 so OnSerialize sends MovementDir and OnDeserialize
 * applies it on the other side. Each LateUpdate eases CurrentMovementDir toward MovementDir and
 * twists the bones by the yaw difference. Move waits on that eased value, so turning in place ends
 * only as LateUpdate catches up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Networking;

public class Gladiator : Creature {	
	/// <summary>
	/// Replicated heading; assign through NetworkMovementDir so the change is marked dirty and
	/// sent.
	/// </summary>
	[SyncVar] public Quaternion MovementDir;
	/// <summary>
	/// Smoothed local copy of MovementDir, advanced only in LateUpdate.
	/// </summary>
	Quaternion CurrentMovementDir;
	public GameObject ThrustersParticles;

	public Transform Pelvis;
	public Transform Spline;
	public Transform CenterOfLegs;
	public Transform LeftLeg;
	public Transform RightLeg;
    public AnimationCurve ShortFlightCurve;
    /// <summary>
    /// Raised by flightLoop partway through the flight and polled by attackListener.
    /// </summary>
    private bool flightAttack;

    public Gladiator () {
		
	}

	public void Start () {
        // Seeding both values with the same heading makes the first LateUpdate apply no twist.
        CurrentMovementDir = Quaternion.LookRotation(transform.forward);
        NetworkMovementDir = CurrentMovementDir;
        dest.DeathEvent += (Weapon w, Collision c) =>
        {
            ThrustersParticles.SetActive(false);
        };
		base.Start ();
	}

	/// The Hit method is called when the AI takes damage.
	public override IEnumerator Hit (Vector3 position, float damage, int type) {
		// Hits below 0.1 damage are ignored entirely.
		if(damage < 0.1f) yield break;
		
		yield return 0;
		if(!dest.dead)
		{
			//flash all the body parts red
			StartCoroutine(FlashHit());
			animator.SetTrigger("Hit");
		}
	}

    public IEnumerator MoveBack()
    {
        // Steps 0.5 units backward over about 0.5 s; t * 2 maps the elapsed 0..0.5 s onto the 0..1
        // lerp range.
        var dest = transform.position - transform.forward * 0.5f;
        var start = transform.position;
        var t = 0f;
        while (t < 0.5f)
        {
            transform.position = Vector3.Lerp(start, dest, t * 2);
            t += Time.deltaTime;
            yield return 0;
        }
    }

    public override IEnumerator Move(Vector3 target, bool local = false, bool stop = true)
    {
        if (local) target = transform.parent.TransformPoint(target);
        var dir = target - transform.position;
        // Flattened so only yaw is used for the heading.
        dir.y = 0;
        // A target at the current position ends the coroutine without calling the base move.
        var isZero = dir.sqrMagnitude < float.Epsilon;
        if (!isZero)
        {
            NetworkMovementDir = Quaternion.LookRotation(dir);
        }
        else
        {
            yield break;
        }
        
        // Turns in place until the smoothed heading is within 10° of the target. For example, at
        // 90° Rotate is 1 until the angle drops below 30°, then 0 until it drops below 10°.
        var angle = Vector3.Angle(CurrentMovementDir * Vector3.forward, dir);
        while (!isZero && gameObject && angle > 10)
        {
            if (angle < 30)
                animator.SetInteger("Rotate", 0);
            else
                animator.SetInteger("Rotate", 1);
            angle = Vector3.Angle(CurrentMovementDir * Vector3.forward, dir);
            yield return 0;
        }
        animator.SetInteger("Rotate", 0);
        // The actual travel is left to the base class once facing is close enough.
        yield return base.Move(target, false, stop);
    }

    public override IEnumerator Move(IEnumerable<Vector3> targets, bool local = false, bool stop = true)
    {
        // AutoFixLegs runs through ai.While next to the base multi-point move, so the legs follow
        // each path segment.
        yield return ai.While(base.Move(targets, local, stop), AutoFixLegs());
    }

    private IEnumerator AutoFixLegs()
    {
        var parent = transform.parent;
        while (gameObject)
        {
            // The heading is kept unchanged while not moving or while the blend is zero.
            if (move.direction.sqrMagnitude > float.Epsilon && move.Blend > 0.0f)
            {
                NetworkMovementDir = Quaternion.LookRotation(parent.InverseTransformVector(move.direction));
            }
            yield return 0;
        }
    }

    public override IEnumerator WakeUp(float time, float colliderTime = 0)
    {
        
        // Position sync stays off for the whole wake-up and is restored at the end.
        yield return ai.DisablePositionSync();
        dest.enabled = false;
        foreach (var item in renderers) item.enabled = true;
        if (OnWakeUp != null)
        {
            // When a handler exists, the passed colliderTime is discarded and the handler supplies
            // the delay.
            colliderTime = 0;
            OnWakeUp(ref colliderTime);
        }
        // Two extra seconds are added, so a handler value of 1 enables dest and sets WokeUp after
        // 3 s.
        colliderTime += 2f;
        this.DelayAction(colliderTime, () =>
        {
            dest.enabled = true;
            WokeUp = true;
        });
        // Keeps x and z and starts the creature 2.5 units up; it falls back to y 0.
        var localPos = transform.localPosition.WithY(0);
        var targetPos = transform.localPosition.WithY(2.5f);
        transform.localPosition = targetPos;
        if (wakeAnimations > 0)
        {
            // The integer Random.Range excludes its upper bound, so this picks an animation from 1
            // to wakeAnimations; the value is reset to 0 one frame later.
            animator.SetInteger("Wake", Random.Range(1, wakeAnimations + 1));
            yield return 0;
            animator.SetInteger("Wake", 0);
        }
        // FallDown never ends by itself, so the 2 s wait bounds it.
        yield return ai.While(ai.Wait(2f), FallDown(targetPos, localPos));
        yield return ai.EnablePositionSync();
    }

    public IEnumerator FallDown(Vector3 frm, Vector3 target)
    {
        var t = 0f;
        while (true)
        {
            // Position follows the animator's Height: 1 keeps it at frm, 0 puts it at target, and
            // 0.5 is halfway.
            t = 1 - animator.GetFloat("Height");
            transform.localPosition = frm * (1 - t) + target * t;
            t += Time.deltaTime;
            yield return 0;
        }
    }

    public void ShutDownAllSystemsThrusters()
    {
        // Stops emission on every child system instead of deactivating the object.
        var particles = ThrustersParticles.GetComponentsInChildren<ParticleSystem>();
        foreach (var item in particles)
        {
            item.Stop();
        }
    }

    public IEnumerator FlyUpAttack(Transform target)
    {
        flightAttack = false;
        yield return ai.While(
           flightLoop(), 
           ai.Parallel(attackListener(target), LookAt(target)));
    }

    IEnumerator flightLoop()
    {
        //Particle
        ThrustersParticles.SetActive(false);
        // Switching off and then on restarts the thruster effects.
        ThrustersParticles.SetActive(true);
        // Fly up
        var upDir = transform.localPosition + new Vector3(0, 0.6f, 0);
        var start = transform.localPosition;
        var isDamageFired = false;
        var isFlyDown = false;
        var t = 0f;
        while (t < 1.0f)
        {
            var y = ShortFlightCurve.Evaluate(t);
            transform.localPosition = start * (1 - y) + upDir * y;
            // Dividing by 2.5 makes the flight last 2.5 s. The attack flag rises after about 0.5 s
            // (t > 0.2), and FlyDown triggers after about 1.4 s (t > 0.55).
            t += Time.deltaTime/2.5f;
            if (t > 0.2f && !isDamageFired)
            {
                isDamageFired = true;
                flightAttack = true;
            }
            if (t > 0.55f && !isFlyDown)
            {
                isFlyDown = true;
                animator.SetTrigger("FlyDown");
            }
            yield return 0;
        }
    }

    IEnumerator attackListener(Transform target)
    {
        while (gameObject)
        {
            // Faces the player every frame, not the target parameter.
            NetworkMovementDir = Quaternion.LookRotation(Player.Instance.transform.position - transform.position);
            if (flightAttack)
            {
                // Attacks once and then ends the listener.
                yield return Attack(target);
                yield break;
            }
            else
                yield return 0;
        }
    }

    /// <summary>
    /// Leglook controller
    /// </summary>
    public void LateUpdate()
    {
        if (!animator.enabled || dest.dead) return;
        Debug.DrawRay(transform.position, CurrentMovementDir * Vector3.forward, Color.green);
        Debug.DrawRay(transform.position, MovementDir * Vector3.forward, Color.red);
        // Each frame moves a fraction of Time.deltaTime * 10 toward the replicated heading.
        CurrentMovementDir = Quaternion.Slerp(CurrentMovementDir, MovementDir, Time.deltaTime * 10);
        // Rotation blend LowerLimbs to UpperLimbs
        var difAngle = CurrentMovementDir.eulerAngles.y - transform.rotation.eulerAngles.y;
        Pelvis.RotateAround(Pelvis.position, Vector3.up, difAngle);
        Spline.RotateAround(Spline.position, Vector3.up, -difAngle);
        // The legs pivot together around CenterOfLegs instead of their own origins.
        LeftLeg.RotateAround(CenterOfLegs.position, Vector3.up, difAngle);
        RightLeg.RotateAround(CenterOfLegs.position, Vector3.up, difAngle);
    }

    /// Determine the real angle between the card's forward vector and any vector.
    public float RealAngleFromForward (Vector3 dir) {
		float ang = Vector3.Angle(dir, transform.forward);
		
		// More than 90° from right means dir lies on the left, giving results from 0 to 360; for
		// example, −right is 90° from forward and is returned as 270.
		if (Vector3.Angle(dir, transform.right) > 90.0f) {
			return 360.0f-ang;
		}
		
		return ang;
	}

    private void UNetVersion()
    {
    }

    /// <summary>
    /// The setter records the change under dirty bit 1.
    /// </summary>
    public Quaternion NetworkMovementDir { get { return MovementDir; } [param: In] set { SetSyncVar(value, ref MovementDir, 1u); } }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = base.OnSerialize(writer, forceAll);

        
        // Full state writes the heading with no mask.
        if (forceAll)
        {
            
            writer.Write(MovementDir);
            
            return true;
        }
        bool wroteSyncVar = false;
        // Delta state writes the packed dirty mask, followed by the heading only when bit 1 is
        // set; the mask is written even when nothing changed.
        if ((syncVarDirtyBits & 1u) != 0u)
        {
            if (!wroteSyncVar)
            {
                writer.WritePackedUInt32(syncVarDirtyBits);
                wroteSyncVar = true;
            }
            writer.Write(MovementDir);
        }
        if (!wroteSyncVar)
        {
            writer.WritePackedUInt32(syncVarDirtyBits);
        }
        return wroteSyncVar || dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
        // Mirrors OnSerialize: initial state reads the raw value, and updates read the mask first.
        if (initialState)
        {
            MovementDir = reader.ReadQuaternion();
        }
        else
        {
            int num = (int)reader.ReadPackedUInt32();
            if ((num & 1) != 0)
            {
                MovementDir = reader.ReadQuaternion();
            }
        }
    }
}
