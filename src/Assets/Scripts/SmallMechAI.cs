/*
 * Drives a walking mech enemy. On the host, FixedUpdate steers the rigidbody toward the shared
 * `target` point using steering force, forward thrust and yaw torque. Coroutines queued by
 * SetTargetPosition do the rest: they move `target` around the world origin, raise and drop a
 * shield, fire at targetables and laser Good-side damage areas. MainLogic sets `canShootLazers`,
 * which LasezorsLoop waits on. Once Legs is dead, the host pushes the body, drops the shield and
 * hands control to `hoverAI`; clients keep the rigidbody kinematic and skip the physics.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmallMechAI : AI
{
	public float FowardForce;
	public float TorqueForce;
	public float SteeringForce;
	public float MaxVelocity;

	float _originalFoward;

	Rigidbody _rigidbody;

	public Destroyable Legs;

	public AI hoverAI;

	public LineRenderer laser;

	/// <summary>
	/// Seconds LasezorsLoop waits after each laser shot before looking for another area.
	/// </summary>
	public const float laserCooldown = 4f;
	/// <summary>
	/// Full laser width; the same 0.2 is also reused as a time in seconds in Flash and
	/// ShootLasezors.
	/// </summary>
	private const float lineWidth = 0.2f;

	/// <summary>
	/// Gate for LasezorsLoop; MainLogic sets it true when it starts.
	/// </summary>
	bool canShootLazers;

	public float radius = 1f;
	/// <summary>
	/// Yaw angles in degrees, applied as rotations of `target` about the world Y axis through the
	/// origin, so each new position stays at the same distance from the origin.
	/// </summary>
	readonly float[] angles = new[] { 90f, -90f, 135f, -135f, 180f };

	public override void Awake()
	{
		base.Awake();
		_originalFoward = FowardForce;
		_rigidbody = GetComponent<Rigidbody>();
		// Clients keep the body kinematic, and FixedUpdate returns early there, so only the host
		// simulates movement.
		if (!NetworkPlayer.IsHost)
		{
			_rigidbody.isKinematic = true;
		}

		// The laser fade runs on a Helper added to the laser's own object rather than on this
		// component.
		creature.dest.DeathEvent += (w, c) =>
		{
			DestroyShield();
			if (laser)
			{
				laser.gameObject.AddComponent<Helper>().StartCoroutine(FadeOutLaser(laser));
			}
		};
	}

	public void DestroyShield()
	{
		// Only a networked host sends the RPC. Every peer fades out its local shield and clears
		// the reference, so a repeat call finds no shield to fade.
		if (NetworkPlayer.IsHost && NetworkGame.instance)
		{
			((SmallMech)this.creature).CallRpcDestroyShield();
		}
		if (shield)
		{
			shield.GetComponentInChildren<Shield>().FadeOutDestroy(shield);
		}
		shield = null;
	}

	/// <summary>
	/// Four FlashHit calls with gaps of 0.4, 0.3 and 0.2 seconds, then six more 0.1 seconds apart.
	/// </summary>
	public IEnumerator Flash()
	{
		yield return StartCoroutine(creature.FlashHit(lineWidth, 0f, 0.4f));
		yield return new WaitForSeconds(0.4f);
		yield return StartCoroutine(creature.FlashHit(lineWidth, 0f, 0.3f));
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine(creature.FlashHit(lineWidth, 0f, lineWidth));
		yield return new WaitForSeconds(lineWidth);
		yield return StartCoroutine(creature.FlashHit(0.1f, 0f, lineWidth));
		for (int l = 0; l < 6; l++)
		{
			yield return new WaitForSeconds(0.1f);
			yield return StartCoroutine(creature.FlashHit(0.1f, 0f, 0.1f));
		}
	}

	public void SetTargetPosition(Vector3 targetPos)
	{
		target = targetPos;

		// When the target equals the current position, LookAt has no direction, so the mech faces
		// the ground-level position of GetTarget instead.
		if ((transform.position - target).magnitude < float.Epsilon)
		{
			transform.LookAt(GetTarget().position.ZeroY());
		}
		else
		{
			transform.LookAt(target);
		}
		// Combines the death check for lost legs and weapons and facing GetTarget with MainLogic
		// and LasezorsLoop running in parallel.
		Add(NetworkSync());
		Add(
			While(
				While(DieIfNoLegsAndNoHands(), this.creature.LookAt(GetTarget())),
				Parallel(this.MainLogic(), this.LasezorsLoop())
				)
			);
	}

	public IEnumerator MainLogic()
	{
		// On the first pass the mech only walks to its point; on later passes it also fires
		// through KillAll while moving.
		bool p = true;
		canShootLazers = true;

		while (gameObject)
		{
			if (p)
			{
				yield return InPosition();
			}
			else
			{
				yield return While(InPosition(), KillAll());
			}

			p = false;

			// Shield phase: PlayerIsFar ends once the player leaves the shield's cover, with the
			// shield and firing running meanwhile.
			yield return While(PlayerIsFar(), Parallel(SpawnSheild(), KillAll()));

			// With other enemies alive, the five angles are tried in order. A candidate is
			// rejected within 0.5 units (0.25 squared) of a living enemy or another SmallMechAI's
			// target. For example, target (4,0,0) rotated 90° gives (0,0,-4). If all five are
			// blocked, target stays unchanged.
			int enemiesAlive = Chapter.Current.EnemiesAlive();
			if (enemiesAlive > 1)
			{
				foreach (float angle in angles)
				{
					bool isFree = true;
					foreach (Enemy enemy in Chapter.Current.Enemies)
					{
						if (enemy && !enemy.dead)
						{
							Vector3 candidate = Quaternion.Euler(0f, angle, 0f) * target;
							if ((candidate - enemy.transform.position).sqrMagnitude < 0.25f)
							{
								isFree = false;
							}
							else
							{
								SmallMechAI otherMech = enemy.creature.ai as SmallMechAI;
								if (otherMech)
								{
									if ((candidate - otherMech.target).sqrMagnitude < 0.25f)
									{
										isFree = false;
									}
								}
							}
							if (!isFree)
							{
								break;
							}
						}
					}
					if (isFree)
					{
						target = Quaternion.Euler(0f, angle, 0f) * target;
						break;
					}
				}
			}
			else
			{
				// Alone, the mech takes one of the five angles at random.
				target = Quaternion.Euler(0f, angles[Random.Range(0, angles.Length)], 0f) * target;
			}
		}
	}

	public IEnumerator InPosition()
	{
		float distance;
		while (gameObject)
		{
			distance = (target - transform.position).sqrMagnitude;
			// Arrival means within 0.1 units, compared as 0.01 squared.
			if (distance < 0.1f * 0.1f) { break; }
			yield return Wait(0.1f);
		}
	}

	public IEnumerator SpawnSheild()
	{
		if (shieldPrefab)
		{
			// A random 0–1 s delay staggers the shield's appearance.
			yield return Wait(Random.Range(0f, 1f));
			// The shield goes at the destination, facing the player on the ground plane; in a
			// networked game an RPC mirrors it.
			InstantiateShield(position: target, rotation: Quaternion.LookRotation((GetTarget().position - target).ZeroY()));
			if (NetworkGame.instance)
			{
				((SmallMech)this.creature).CallRpcSpawnShield(position: target, rotation: Quaternion.LookRotation((GetTarget().position - target).ZeroY()));
			}
		}
	}

	public void InstantiateShield(Vector3 position, Quaternion rotation)
	{
		if (shieldPrefab)
		{
			shield = Instantiate(shieldPrefab, position, rotation);
			shield.transform.parent = Chapter.Current.transform;
			// Reparenting keeps the world transform, so the local scale is reset to the prefab's
			// own.
			shield.transform.localScale = shieldPrefab.transform.localScale;
		}
	}

	public IEnumerator PlayerIsFar()
	{
		float angle;
		// Waits for a shield to exist, then every 0.3 s compares the player's direction with the
		// shield's facing. Past 60° the shield is dropped after 1 s, followed by a 1–3 s pause.
		while (gameObject && shield == null)
		{
			yield return Wait(0.3f);
		}
		while (gameObject)
		{
			angle = Vector3.Angle((GetTarget().position - transform.position).ZeroY(), shield.transform.forward.ZeroY());
			if (angle > 60f)
			{
				break;
			}
			yield return Wait(0.3f);
		}
		yield return Wait(1f);
		DestroyShield();
		yield return Wait(Random.Range(1f, 3f));
	}

	bool GotLegs()
	{
		// With no Legs assigned, the mech counts as having legs and never switches to flight.
		if (!Legs)
		{
			return true;
		}
		return !Legs.dead;
	}

	public IEnumerator DieIfNoLegsAndNoHands()
	{
		while (gameObject)
		{
			// Checked every frame; the mech is killed only when both its legs and all its weapon
			// origins are gone.
			if (!GotLegs() && !attacksExists())
			{
				creature.dest.Kill();
				break;
			}
			yield return 0;
		}
	}

	public IEnumerator LasezorsLoop()
	{
		// The laser runs only outside a networked game and only when a LineRenderer is assigned.
		if (NetworkGame.instance || !laser)
		{
			yield break;
		}
		while (gameObject)
		{
			while (!canShootLazers && gameObject)
			{
				yield return Wait(0.3f);
			}

			Transform targetAoE = null;
			// Prefers the first Good-side AreaOfDamage not yet tagged "Helper". If every one is
			// tagged, it falls back to the last one found. The tag marks an area as claimed, so
			// other mechs pick different ones.
			foreach (var aoe in ShootsMemory.Shoots[Side.Good])
			{
				if (aoe && aoe.GetComponent<AreaOfDamage>())
				{
					targetAoE = aoe.transform;
					if (!aoe.gameObject.CompareTag("Helper"))
					{
						break;
					}
				}
			}

			if (targetAoE)
			{
				targetAoE.gameObject.tag = "Helper";
				// While the beam runs, the mech faces the area, then turns back to the player once
				// the area is gone.
				yield return this.While(
					this.ShootLasezors(target: targetAoE),
					this.LookAtDynamic(targetAoE, GetTarget())
					);
				yield return Wait(laserCooldown);
			}
			else
			{
				yield return Wait(0.1f);
			}
		}
	}

	public IEnumerator ShootLasezors(Transform target)
	{
		if (target != null)
		{
			laser.useWorldSpace = true;
			var t = 0f;

			laser.SetVertexCount(3);

			var targetPosLastFrame = Vector3.zero;
			// Both bounds are equal, so the beam always lasts 0.5 s.
			var dieInTime = Random.Range(0.5f, 0.5f);
			var rigidBody = target.GetComponent<Rigidbody>();
			var lastY = target.position.y;
			float spin = 30f;
			if (Randomer.Chance(50f))
			{
				spin = -spin;
			}
			while (target && t < dieInTime)
			{
				laser.SetPosition(0, laser.transform.position);
				var vector3 = target.position - laser.transform.position;
				var num = vector3.magnitude;
				// The middle vertex stops 0.1 short of the target, clamped at zero when closer.
				laser.SetPosition(1, laser.transform.position + vector3.normalized * Mathf.Clamp(num - 0.1f, 0f, float.PositiveInfinity));
				laser.SetPosition(2, target.position);
				// Width ramps from 0 to 0.2 over the first 0.2 s; for example, at t = 0.1 it is
				// 0.1.
				if (t < lineWidth)
				{
					laser.SetWidth(Mathf.Lerp(0f, lineWidth, t / lineWidth), Mathf.Lerp(0f, lineWidth, t / lineWidth));
				}

				t += Time.deltaTime;
				targetPosLastFrame = target.position;
				if (rigidBody)
				{
					// Each frame bends the target's velocity toward the point (0, 1.5, 0) while
					// keeping its speed, blending by 5·deltaTime, and adds a spin torque.
					rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, (new Vector3(0, 1.5f, 0) - rigidBody.transform.position).normalized * rigidBody.velocity.magnitude, Time.deltaTime * 5f);
					rigidBody.AddTorque(Vector3.Cross(rigidBody.transform.forward, rigidBody.velocity).normalized * 10f);
				}
				lastY = target.position.y;
				yield return 0;
			}
			laser.SetWidth(lineWidth, lineWidth);
			if (target)
			{
				// After the target is destroyed, the beam holds for 0.2 s, then narrows to zero
				// over 0.1 s toward the last known position, and the vertices are cleared.
				UnityEngine.Object.Destroy(target.gameObject);
			}
			yield return Wait(lineWidth);
			t = 0f;
			while (t < 0.1f)
			{
				laser.SetWidth(Mathf.Lerp(lineWidth, 0f, t / 0.1f), Mathf.Lerp(lineWidth, 0f, t / 0.1f));
				t += Time.deltaTime;
				laser.SetPosition(0, laser.transform.position);

				var vector3 = targetPosLastFrame - laser.transform.position;
				var num = vector3.magnitude;
				laser.SetPosition(1, laser.transform.position + vector3.normalized * Mathf.Clamp(num - 0.1f, 0f, float.PositiveInfinity));

				yield return 0;
			}
			laser.SetVertexCount(0);
		}
	}

	public Enemy GetEnemy()
	{
		// Returns the nearest enemy by squared distance that is enabled, alive, above y = -0.2 and
		// has no Weapon component; it returns null when there is none or no chapter.
		float num = float.PositiveInfinity;
		Enemy result = null;
		if (Chapter.Current != null)
		{
			foreach (Enemy enemy in Chapter.Current.Enemies)
			{
				if (enemy && enemy.enabled && !enemy.dead)
				{
					if (enemy.transform.position.y > -0.2f && !enemy.GetComponent<Weapon>())
					{
						var distance = (transform.position - enemy.transform.position).sqrMagnitude;
						if (distance < num)
						{
							num = distance;
							result = enemy;
						}
					}
				}
			}
		}
		return result;
	}

	public IEnumerator KillAll()
	{
		// After a random 0.5–1 s start, the mech retargets every 0.1 s, aiming and firing at each
		// targetable found.
		yield return Wait(Random.Range(0.5f, 1f));
		while (gameObject)
		{
			var enemy = GetTargetable();
			if (enemy != null)
			{
				yield return While(LookAtAttack(enemy.GetTarget(), enemy.dest), creature.LookAt(enemy.GetTarget()));
			}
			yield return Wait(0.1f);
		}
	}

	public IEnumerator LookAtDynamic(Transform target1, Transform target2)
	{
		// Tracks target1 each frame until it is destroyed, then target2 until it is gone.
		while (target1)
		{
			yield return FrameLock();
			yield return this.creature.LookAt(target1);
		}
		while (target2)
		{
			yield return FrameLock();
			yield return this.creature.LookAt(target2);
		}
	}

	public static IEnumerator FadeOutLaser(LineRenderer wLaser)
	{
		if (!wLaser)
		{
			yield break;
		}
		float t = 0f;
		// Same 0.1 s width fade as the end of ShootLasezors, without moving the vertices.
		while (t < 0.1f)
		{
			wLaser.SetWidth(Mathf.Lerp(lineWidth, 0f, t / 0.1f), Mathf.Lerp(lineWidth, 0f, t / 0.1f));
			t += Time.deltaTime;
			yield return 0;
		}
		wLaser.SetVertexCount(0);
	}

	public IEnumerator LookAtAttack(Transform target, Destroyable targetDest)
	{
		Transform actualTarget = target;
		SmallMech polarTransform = (SmallMech)creature;
		Vector3 difference = target.position - polarTransform.TopLookAt.position;
		float angle = Vector3.Angle(polarTransform.TopLookAt.forward.ZeroY(), difference.ZeroY());
		// Fires only when the turret faces within 20° of the target on the ground plane and the
		// first attack can shoot.
		if (angle < 20f && this.creature.attack[0].canShoot)
		{
			yield return creature.Attack(actualTarget, 1);
		}
		yield return 0;
	}

	bool attacksExists()
	{
		// Burst scripts count if any TrueOrigins entry survives; any other script counts if its
		// origin survives.
		foreach (AttackScript at in this.creature.attack)
		{
			AttackScriptBrustAnimatedMuzzleManual testScript = at as AttackScriptBrustAnimatedMuzzleManual;
			if (testScript)
			{
				foreach (Transform tr in testScript.TrueOrigins)
				{
					if (tr)
					{
						return true;
					}
				}
			}
			else if (at.origin)
			{
				return true;
			}
		}
		return false;
	}

	public void TurnFlightMode()
	{
		// The host hands control to hoverAI and disables this component, which stops FixedUpdate
		// so this runs once there. It also adds drag and sets the hover height. Every peer lights
		// the thruster; clients also kill the legs locally.
		if (NetworkPlayer.IsHost)
		{
			hoverAI.enabled = true;
			creature.ai = hoverAI;
			hoverAI.ClearAndStop();
			hoverAI.SetTarget(GetTargetable());

			enabled = false;

			_rigidbody.drag = 5f;
			_rigidbody.angularDrag = 3f;
			((HoverAI)hoverAI).baseHeight = 0.5f;
		}
		Thruster.SetActive(true);
		creature.animator.applyRootMotion = false;

		if (!NetworkPlayer.IsHost)
		{
			if (Legs)
			{
				if (!Legs.dead)
				{
					Legs.Kill();
					Legs.OnHit(null, null, true);
				}
			}
		}

		((SmallMech)creature).TurnFlightMode();
	}

	public void FixedUpdate()
	{
		if (!NetworkPlayer.IsHost)
		{
			return;
		}
		if (!GotLegs())
		{
			SmallMech sm = (SmallMech)creature;
			// Pushes the body up and away from where the turret faces as the legs are lost.
			_rigidbody.AddForce((-sm.TopLookAt.forward + Vector3.up) * 300f);
			DestroyShield();
			TurnFlightMode();
			return;
		}

		// Clamped to length 1, so the desired speed shrinks near the goal; for example, 0.5 units
		// away gives 0.5·MaxVelocity.
		Vector3 moveDirection = Vector3.ClampMagnitude(target - transform.position, 1f);
		Vector3 vel = moveDirection * MaxVelocity;

		// Steering corrects only horizontal velocity and is capped at SteeringForce.
		var steeringVel = vel - _rigidbody.velocity;
		steeringVel.y = 0f;
		steeringVel = Vector3.ClampMagnitude(steeringVel, SteeringForce);

		_rigidbody.AddForce(steeringVel);

		bool moveForward = true;
		float dot = Vector3.Dot(transform.forward, moveDirection);
		// Thrust scale is dot + 0.3 clamped to 0.5–1. Facing the goal (dot 1) gives 1,
		// perpendicular gives 0.5, and facing away also gives 0.5.
		float forwardVelocityMultiplier = Mathf.Clamp(dot + 0.3f, 0.5f, 1.0f);

		float distanceToDestination = (target - transform.position).magnitude;
		if (distanceToDestination < 0.1f) { moveForward = false; }

		if (moveForward)
		{
			_rigidbody.AddRelativeForce(0, 0, FowardForce * forwardVelocityMultiplier);
		}

		if (distanceToDestination > 0.1f)
		{
			Vector3 torqueDir = transform.InverseTransformVector(Vector3.Cross(transform.forward, moveDirection.normalized));
			torqueDir.x = 0.0f;
			torqueDir.z = 0.0f;
			torqueDir.Normalize();

			// After zeroing x and z, y is ±1 or 0; 0 means the goal lies straight ahead or behind,
			// and if behind a full turn is forced.
			if (Mathf.Abs(torqueDir.y) < 0.1f && Vector3.Angle(target - transform.position, transform.forward) > 90f)
			{
				torqueDir.y = 1f;
			}

			_rigidbody.AddRelativeTorque(0, torqueDir.y * TorqueForce, 0);
		}

		// Caps total speed, including vertical, at MaxVelocity.
		_rigidbody.velocity = Vector3.ClampMagnitude(_rigidbody.velocity, MaxVelocity);

		Debug.DrawLine(transform.position, target);
	}
}
