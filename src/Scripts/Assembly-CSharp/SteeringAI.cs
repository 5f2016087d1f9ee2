/*
 * Flies a rigidbody toward points with steering forces, and on the host it runs a loop that orbits
 * the board and periodically dives at the target. Awake snapshots the inspector force values so
 * that Boost can scale them and Default can restore them. seek computes one step of force and
 * torque, and the Seek, HalfWaySeek and Nearby coroutines repeat it frame by frame. Update ticks
 * the base behaviour, while FixedUpdate ticks a separate tree that holds the loop.
 */
using System.Collections;
using UnityEngine;
public class SteeringAI : AI
{
	public float MaxVelocity;

	public float MaxForce;

	public float ForwardForce;

	public float UpForce;

	public float TorqueForce;

	public float ZTorqueForce;

	private Rigidbody rigidbody;

	private BehaviourTree fixedAI;

	private float defaultMaxVelocity;

	private float defaultMaxForce;

	private float defaultForwardForce;

	private float defaultTorqueForce;

	public override void Awake()
	{
		base.Awake();
		// This separate tree is ticked from FixedUpdate, so seek's forces are applied on physics
		// steps.
		fixedAI = new BehaviourTree(this);
		rigidbody = GetComponent<Rigidbody>();
		Add(NetworkSync());
		// NetworkSync is added on every instance, but only the host gets the AILoop.
		if (NetworkPlayer.IsHost)
		{
			fixedAI.Add(AILoop());
		}
		// The baseline is taken here; Default writes these values back.
		defaultMaxVelocity = MaxVelocity;
		defaultMaxForce = MaxForce;
		defaultTorqueForce = TorqueForce;
		defaultForwardForce = ForwardForce;
	}

	public IEnumerator AILoop()
	{
		rigidbody.isKinematic = false;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		// A random horizontal direction of length 1.3 at height 1 becomes the first orbit offset
		// from the board.
		Vector2 direction3 = Random.insideUnitCircle.normalized * 1.3f;
		Vector3 orbitPoint2 = new Vector3(direction3.x, 1f, direction3.y);
		Vector3 orbitDir = orbitPoint2;
		Transform target = GetTarget();
		// First the bomber flies to a point 1 unit above the board, jittered by up to 0.2 units on
		// X and Z.
		Vector3 boardPos = Board.Current.transform.position + new Vector3(Random.Range(-0.2f, 0.2f), 1f, Random.Range(-0.2f, 0.2f));
		yield return While(Nearby(boardPos), Seek(boardPos));
		// Attacks are held off for 2 seconds after arrival.
		float time = Time.time + 2f;
		float oribitSign = 1f;
		while (gameObject)
		{
			yield return FrameLock();
			Vector3 boardPos2 = Board.Current.transform.position;
			yield return While(Nearby(boardPos2 + orbitDir), Parallel(Seek(boardPos2 + orbitDir)));
			// Each lap turns the orbit offset 80 degrees around Y, on the side given by
			// oribitSign, and picks a new height between 0.7 and 1.3.
			orbitDir = Quaternion.Euler(0f, 80f * oribitSign, 0f) * orbitDir;
			orbitDir.y = Random.Range(0.7f, 1.3f);
			float angle = Vector3.Angle(target.position - base.transform.position, base.transform.forward);
			// The dive is skipped while the cooldown runs, or when the target is 90 degrees or
			// more off the nose unless a Randomer.Chance roll passes.
			if ((angle >= 90f && !Randomer.Chance(10f)) || !(time < Time.time))
			{
				continue;
			}
			yield return While(Attack(target, 1), Seek(target));
			if (Randomer.Chance(50f))
			{
				oribitSign = 0f - oribitSign;
			}
			// The break-off point is the current heading turned 90 degrees toward the orbit side,
			// 1.4 units out and 1.2 to 1.3 units high.
			orbitDir = Quaternion.Euler(0f, 90f * oribitSign, 0f) * (rigidbody.velocity.normalized * 1.4f);
			orbitDir.y = Random.Range(1.2f, 1.3f);
			yield return While(Nearby(boardPos2 + orbitDir), Parallel(Seek(boardPos2 + orbitDir)));
			time = Time.time + 1.5f;
		}
	}

	public void Boost(float amount)
	{
		// The scaling compounds when Boost is called repeatedly, and ForwardForce is left
		// unscaled; only Default resets these values.
		MaxVelocity *= amount;
		MaxForce *= amount;
		TorqueForce *= amount;
	}

	public void Default()
	{
		MaxVelocity = defaultMaxVelocity;
		MaxForce = defaultMaxForce;
		TorqueForce = defaultTorqueForce;
		ForwardForce = defaultForwardForce;
	}

	private IEnumerator Attack(Transform target, float maxTime)
	{
		float time = Time.time + maxTime;
		while (gameObject && !(Time.time >= time))
		{
			// It fires only when the target is within 15 degrees of the nose and the first attack
			// is ready. Forward thrust drops to 40% for the shot and is then restored. The attack
			// gives up after maxTime seconds.
			float angle = Vector3.Angle(target.position - base.transform.position, base.transform.forward);
			if (angle < 15f && creature.attack[0].CanShoot())
			{
				ForwardForce = defaultForwardForce * 0.4f;
				yield return new WaitForSeconds(0.5f);
				yield return creature.Attack(target, 1);
				yield return new WaitForSeconds(0.2f);
				ForwardForce = defaultForwardForce;
				break;
			}
			yield return 0;
		}
	}

	public IEnumerator HalfWaySeek(Transform target)
	{
		while (gameObject)
		{
			seek((base.transform.position + target.position) / 2f);
			yield return 0;
		}
	}

	public IEnumerator Nearby(Transform target)
	{
		while (target && !nearby(target.position))
		{
			yield return 0;
		}
	}

	public IEnumerator Nearby(Vector3 target)
	{
		while (!nearby(target))
		{
			yield return 0;
		}
	}

	public bool nearby(Vector3 point)
	{
		// True within 1.5 units, since 2.25 is 1.5 squared.
		return (base.transform.position - point).sqrMagnitude < 2.25f;
	}

	public IEnumerator Seek(Transform target)
	{
		while (gameObject)
		{
			seek(target.position);
			yield return 0;
		}
	}

	public IEnumerator Seek(Vector3 point)
	{
		while (gameObject)
		{
			seek(point);
			yield return 0;
		}
	}

	private void seek(Vector3 point)
	{
		targetPoint = point;
		Vector3 direction = (point - base.transform.position).normalized;
		Vector3 desiredVelocity = direction * MaxVelocity;
		// This is the steering error; its forward part is removed below, so thrust along the nose
		// comes only from ForwardForce.
		Vector3 DiffVelocity = desiredVelocity - rigidbody.velocity;
		float forward = Vector3.Dot(DiffVelocity, base.transform.forward);
		float up = Vector3.Dot(DiffVelocity, Vector3.up);
		DiffVelocity -= base.transform.forward * forward;
		// dot measures how well the travel direction matches the target direction. Below 0.3 the
		// bomber brakes along the nose: dot -1 gives t 0.4, and dot 0.3 gives t 0.1. Above 0.9 it
		// adds 30% extra thrust.
		float dot = Vector3.Dot(rigidbody.velocity.normalized, direction);
		if (dot < 0.3f)
		{
			float t = Mathf.Lerp(0.4f, 0.1f, (dot + 1f) / 1.3f);
			rigidbody.AddForce((0f - ForwardForce) * t * base.transform.forward);
		}
		else if (dot > 0.9f)
		{
			rigidbody.AddForce(ForwardForce * 0.3f * base.transform.forward);
		}
		DiffVelocity = Vector3.ClampMagnitude(DiffVelocity, MaxForce);
		rigidbody.AddForce(ForwardForce * base.transform.forward);
		rigidbody.AddForce(DiffVelocity);
		// Caps the current velocity; forces added above take effect on the next physics step.
		rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, MaxVelocity);
		float angle = Vector3.Angle(base.transform.forward, direction);
		Vector3 TorqueV = Vector3.Cross(base.transform.forward, direction);
		if (TorqueV.y < 0f)
		{
			angle = 0f - angle;
		}
		Vector3 torque = TorqueV * TorqueForce;
		// When the bomber faces nearly away from the target, the cross product can be tiny. In
		// that case a fallback torque about the local side axis turns the nose.
		if (dot < 0.1f && torque.sqrMagnitude < 1f)
		{
			torque = Vector3.Cross(base.transform.forward, base.transform.up) * TorqueForce;
		}
		Debug.DrawRay(base.transform.position, torque, Color.blue);
		// Banking torque about local Z, derived from the target direction blended halfway with
		// world up.
		Vector3 sideV = base.transform.InverseTransformVector(Vector3.Cross(base.transform.up, ((direction + Vector3.up) / 2f).normalized));
		rigidbody.AddRelativeTorque(0f, 0f, sideV.z * ZTorqueForce);
		rigidbody.AddTorque(torque);
	}

	public void FixedUpdate()
	{
		if (CanTick())
		{
			fixedAI.Tick();
		}
	}

	public override void Update()
	{
		Tick();
		Debug.DrawLine(base.transform.position, targetPoint);
	}
}
