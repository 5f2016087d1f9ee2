/*
 * Drives one of a pair of cooperating mech enemies whose two instances find each other through
 * static fields. FixedUpdate pushes the rigidbody toward the inherited target point every physics
 * step, and the coroutines steer behaviour by moving that target and changing speed and steering
 * limits. KillAll, added together with AttackRockets from Start, attacks the player, raises a
 * shield when the mech stands still and moves the mech elsewhere when the player gets around the
 * shield. When either brother's health crosses 70% or 40%, the first brother starts a handshake
 * and both run GoUp: they fly to opposite points, spin together around the chapter origin while
 * attacking, land, and call Start again. AttackRockets picks one good-side AreaOfDamage shot,
 * beams it with the laser and destroys it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MechTwinAI : AI {
	public float forwardForce;
	public float torqueForce;
	public float steeringForce;
	public float maxVelocity;
	[NonSerialized]
	private float _originalFoward;
	private Rigidbody _rigidbody;

	public LineRenderer laser;

	public bool flying;

	/// <summary>
	/// The first instance to run Awake fills FirstBrother and any later one overwrites
	/// SecondBrother; OnDestroy empties whichever slot holds the destroyed instance.
	/// </summary>
	static MechTwinAI FirstBrother;
	static MechTwinAI SecondBrother;
	public float radius = 1f;
	private bool shootingLazors;
	private Transform lookAt;

	public float laserCooldown = 3f;
	private bool gettingInPosition;
	/// <summary>
	/// Handshake value, read only on FirstBrother: 1 means the first brother is waiting, 2 means
	/// the second has answered, 0 means reset.
	/// </summary>
	private int sync;

	private bool canShootLazers;

	const float lineWidth = 0.2f;

	/// <summary>
	/// Latches for the 70% and 40% health phases so each one starts a synced flight once; only the
	/// FirstBrother instance sets them.
	/// </summary>
	private bool hp1;
	private bool hp2;

	/// <summary>
	/// Yaw angles in degrees that FindNewPoint tries, in this order, to rotate the target around
	/// the world origin.
	/// </summary>
	private readonly float[] angles = new float[] { 90f, -90f, 135f, -135f, 180f };

	public override void Awake() {
		base.Awake();
		_originalFoward = forwardForce;
		_rigidbody = GetComponent<Rigidbody>();
		if (!FirstBrother) {
			FirstBrother = this;
		} else {
			SecondBrother = this;
		}
		// On death the mech is reparented to the chapter so it leaves any spinning pivot made in
		// GetInPlace, and the laser beam is faded out.
		creature.dest.DeathEvent += (w, c) => {
			if (shield) {
				shield.GetComponentInChildren<Shield>().FadeOutDestroy(shield);
			}
			transform.parent = Chapter.Current.transform;
			StartCoroutine(FadeOutLaser());
		};
	}

	public void SpawnSheild() {
		if (shieldPrefab) {
			DespawnShield();
			// The shield stands at the movement target, not at the mech, and faces the player on
			// the horizontal plane only.
			shield = Instantiate(shieldPrefab, target, Quaternion.LookRotation((Player.Instance.transform.position - target).ZeroY()));
			shield.transform.parent = Chapter.Current.transform;
			shield.transform.localScale = shieldPrefab.transform.localScale;
		}
	}

	public void DespawnShield() {
		if (shield) {
			shield.GetComponentInChildren<Shield>().FadeOutDestroy(shield);
			shield = null;
		}
	}

	public void OnDestroy() {
		base.OnDestroy();
		if (FirstBrother == this) {
			FirstBrother = null;
		}
		if (SecondBrother == this) {
			SecondBrother = null;
		}
	}

	public void Start() {
		// Also the restart point: GoUp calls Start after KillAll has ended with a break.
		Add(While(KillAll(), AttackRockets()), false);
	}

	public void SetTargetPosition(Vector3 target) {
		this.target = target;
	}

	public IEnumerator AttackRockets() {
		if (laser) {
			// Each pass waits out any flight, then scans the good-side shots. An untagged
			// AreaOfDamage shot ends the scan; otherwise the last one already tagged "Helper" is
			// used. Tagging the shot steers the other brother toward a different one. After one
			// beam and the cooldown the coroutine ends until Start runs again.
			while (this.gameObject) {
				while (flying) {
					yield return null;
				}
				Transform areaOfDamage = null;
				foreach (var shoot in ShootsMemory.Shoots[Side.Good]) {
					if (shoot && shoot.GetComponent<AreaOfDamage>()) {
						areaOfDamage = shoot.transform;
						if (!shoot.gameObject.CompareTag("Helper")) {
							break;
						}
					}
				}
				if (areaOfDamage) {
					areaOfDamage.gameObject.tag = "Helper";
					yield return While(ShootLasezors(areaOfDamage), LookAtDynamic(areaOfDamage, Player.Instance.transform));
					yield return Wait(laserCooldown);
					break;
				}
				yield return Wait(0.1f);
			}
		}
	}

	/// <summary>
	/// Faces target1 until it is destroyed, then target2 until that one is gone.
	/// </summary>
	public IEnumerator LookAtDynamic(Transform target1, Transform target2) {
		while (target1) {
			yield return FrameLock();
			yield return creature.LookAt(target1);
		}

		while (target2) {
			yield return FrameLock();
			yield return creature.LookAt(target2);
		}
	}

	/// <summary>
	/// Draws a three-point line: the muzzle, a point 0.1 short of the target, and the target
	/// itself. lineWidth also serves as a duration, so the width grows over the first 0.2 seconds
	/// (at t = 0.1 it is 0.1 wide). shootLazerTime always comes out as 0.5.
	/// </summary>
	public IEnumerator ShootLasezors(Transform target) {
		float t;
		laser.useWorldSpace = true;
		Vector3 prevPos;

		t = 0f;

		laser.SetVertexCount(3);

		prevPos = Vector3.zero;
		float shootLazerTime = UnityEngine.Random.Range(0.5f, 0.5f);
		var rigidbody = target.GetComponent<Rigidbody>();
		float eyeLvl = target.position.y;
		while (target && t < shootLazerTime) {
			laser.SetPosition(0, laser.transform.position);
			var toTarget = target.position - laser.transform.position;
			var dist = toTarget.magnitude;
			laser.SetPosition(1, laser.transform.position + toTarget.normalized * Mathf.Clamp(dist - 0.1f, 0, float.PositiveInfinity));
			laser.SetPosition(2, target.position);

			if (t < lineWidth) {
				laser.SetWidth(Mathf.Lerp(0f, lineWidth, t / lineWidth), Mathf.Lerp(0f, lineWidth, t / lineWidth));
			}
			t += Time.deltaTime;
			prevPos = target.position;

			// Bends the shot's velocity toward the point (0, 1.5, 0) while keeping its speed, and
			// spins it around the axis it is being turned on.
			if (rigidbody) {
				rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, (new Vector3(0, 1.5f, 0) - rigidbody.transform.position).normalized * rigidbody.velocity.magnitude, Time.deltaTime);
				rigidbody.AddTorque(Vector3.Cross(rigidbody.transform.forward, rigidbody.velocity).normalized * 10f);
			}
			eyeLvl = target.position.y;
			yield return null;
		}
		// After 0.5 seconds, or once the target is gone, the beam is set to full width, the target
		// is destroyed, the beam is held for 0.2 seconds and then shrunk over 0.1 seconds toward
		// the last position it tracked.
		laser.SetWidth(lineWidth, lineWidth);
		if (target) {
			Destroy(target.gameObject);
		}
		yield return Wait(lineWidth);
		t = 0f;
		while (t < 0.1f) {
			laser.SetWidth(Mathf.Lerp(lineWidth, 0f, t / 0.1f), Mathf.Lerp(lineWidth, 0f, t / 0.1f));
			t += Time.deltaTime;
			laser.SetPosition(0, laser.transform.position);
			var toTarget = prevPos - laser.transform.position;
			var dist = toTarget.magnitude;
			laser.SetPosition(1, laser.transform.position + toTarget.normalized * Mathf.Clamp(dist - 0.1f, 0, float.PositiveInfinity));
			yield return null;
		}
		laser.SetVertexCount(0);
	}

	/// <summary>
	/// Used by the death handler; shrinks the beam to nothing over 0.1 seconds and clears its
	/// vertices.
	/// </summary>
	public IEnumerator FadeOutLaser() {
		float t = 0f;
		while (t < 0.1f) {
			laser.SetWidth(Mathf.Lerp(lineWidth, 0f, t / 0.1f), Mathf.Lerp(lineWidth, 0f, t / 0.1f));
			t += Time.deltaTime;
			yield return null;
		}
		laser.SetVertexCount(0);
	}

	public IEnumerator KillAll() {
		float shieldInterval = 8f;
		// Starting one interval in the past lets the first shield spawn as soon as the mech stands
		// still.
		float startTime = Time.time - shieldInterval;
		bool beforeFirstShield = true;
		if (!hp1) {
			yield return Wait(0.5f);
		}
		while (this.gameObject) {
			Player player = Player.Instance;
			if (player != null) {
				yield return While(LookAtAttack(player.transform, player), creature.LookAt(player.transform));
			}
			yield return Wait(0.1f);

			// Syncing needs both brothers alive and needs this instance to have raised at least
			// one shield.
			bool canSync = !beforeFirstShield && FirstBrother && !FirstBrother.creature.dest.dead && SecondBrother && !SecondBrother.creature.dest.dead;
			// Only the first brother checks the thresholds, and canSync is re-enabled only by a
			// threshold that is newly crossed. Example: HP 60 of 100 gives 0.6 < 0.7 and sets hp1;
			// a later 35 of 100 sets hp2. If both are crossed in one pass, both latches are set
			// but only one sync happens.
			if (canSync && FirstBrother == this) {
				canSync = false;
				bool firstBelow70 = FirstBrother && FirstBrother.creature.dest.HP / FirstBrother.creature.dest.FullHP < 0.7f;
				bool secondBelow70 = SecondBrother && SecondBrother.creature.dest.HP / SecondBrother.creature.dest.FullHP < 0.7f;
				if (!hp1) {
					if (firstBelow70 || secondBelow70) {
						hp1 = true;
						canSync = true;
					}
				}
				bool firstBelow40 = FirstBrother && FirstBrother.creature.dest.HP / FirstBrother.creature.dest.FullHP < 0.4f;
				bool secondBelow40 = SecondBrother && SecondBrother.creature.dest.HP / SecondBrother.creature.dest.FullHP < 0.4f;
				if (!hp2) {
					if (firstBelow40 || secondBelow40) {
						hp2 = true;
						canSync = true;
					}
				}
			}

			// The first brother sets sync to 1 and waits. The second, seeing 1, writes 2, which
			// ends that wait. The second's two extra frames give the first time to compute the
			// shared laser positions before GoUp reads them.
			if (canSync && (FirstBrother == this || FirstBrother.sync == 1)) {
				if (FirstBrother == this) {
					sync = 1;
					while (sync == 1 && SecondBrother && !SecondBrother.creature.dest.dead) {
						yield return null;
					}
					FirstBrother.sync = 0;

					// The first brother's point is 0.4 out from the origin in its horizontal
					// direction, at height 1, and the second's is that point turned 180°. Example:
					// a mech at (2,0,0) gives F = (0.4,1,0) and S = (-0.4,1,0).
					laserPositionF = transform.position.ZeroY().normalized * 0.4f;
					laserPositionF.y = 1;
					laserPositionS = Quaternion.Euler(0, 180, 0) * laserPositionF;
				} else {
					FirstBrother.sync = 2;
					yield return null;
					yield return null;
				}
				// If both brothers are still alive, GoUp runs and the break ends this loop; GoUp
				// calls Start again afterwards.
				if (FirstBrother && !FirstBrother.creature.dest.dead && SecondBrother && !SecondBrother.creature.dest.dead) {
					yield return GoUp();
					startTime = Time.time;
					break;
				}
			}

			if (shield) {
				// Once the player is more than 60° off the shield's facing, the shield is dropped,
				// the mech moves to a new point, and the interval is reset so a new shield can go
				// up when the mech arrives.
				float angle = Vector3.Angle((Player.Instance.transform.position - transform.position).ZeroY(), shield.transform.forward.ZeroY());
				if (angle > 60) {
					DespawnShield();
					yield return Wait(0.5f);
					FindNewPoint();
					startTime = Time.time - shieldInterval;
				}
			}

			// Standing still means being within 0.2 units of the target (0.04 is that distance
			// squared).
			bool notMoving = (target - transform.position).sqrMagnitude < 0.04f;
			bool canSpawnShield = shield == null || Vector3.Angle(shield.transform.forward, (Player.Instance.transform.position - transform.position).ZeroY()) > 15;
			if (notMoving && shield == null && Time.time - startTime > shieldInterval && canSpawnShield) {
				SpawnSheild();
				startTime = Time.time;
				beforeFirstShield = false;
			}
		}
	}

	/// <summary>
	/// Returns the point on the ray from the origin through the mech, at the player's horizontal
	/// distance and at the player's height. Example: mech at (1,0,0) and player at (1,0,3) give
	/// (4,0,0) with the player's y.
	/// </summary>
	private Vector3 getLookAtLaserPoint() {
		Vector3 toPlayer = (Player.Instance.transform.position - transform.position).ZeroY();
		var pos = transform.position + transform.position.ZeroY().normalized * toPlayer.magnitude;
		pos.y = Player.Instance.transform.position.y;
		return pos;
	}

	/// <summary>
	/// Saves the steering force and top speed. The mech first drives in reverse to the ground point
	/// under its assigned spot while facing the lookAt point, then climbs to height 1 with
	/// thrusters on. It holds position through GetInPlace, lands 1.2 units ahead, restores its
	/// limits and restarts its coroutines.
	/// </summary>
	public IEnumerator GoUp() {
		DespawnShield();
		flying = true;
		float l = steeringForce;
		target = laserPositionF;
		if (FirstBrother != this) {
			target = laserPositionS;
		}
		target.y = 0;
		(creature as SmallMech).Reverse();
		gettingInPosition = true;
		shootingLazors = true;
		if (!lookAt) {
			lookAt = new GameObject().transform;
		}
		lookAt.transform.position = getLookAtLaserPoint();
		yield return creature.LookAt(lookAt.transform);

		float speed = maxVelocity;

		steeringForce = 50f;
		maxVelocity = 5f;
		while (this.gameObject && (target - transform.position).sqrMagnitude >= 0.04f) {
			yield return null;
		}

		target.y = 1;
		creature.animator.SetInteger("Fly", 1);
		steeringForce = 80;
		foreach (var t in thrusters) {
			t.SetActive(true);
		}
		while (this.gameObject && (target - transform.position).sqrMagnitude >= 0.04f) {
			yield return null;
		}

		yield return GetInPlace();

		// maxVelocity here is 5 set above, so landing runs at 10.
		maxVelocity *= 2f;
		(creature as SmallMech).Normal();
		steeringForce = 100f;
		creature.animator.SetInteger("Fly", 0);
		foreach (var t in thrusters) {
			t.SetActive(false);
		}

		target = transform.position + transform.forward * 1.2f;
		target.y = 0;
		while (this.gameObject && (target - transform.position).sqrMagnitude >= 0.01f) {
			yield return null;
		}

		shootingLazors = false;

		steeringForce = l;
		maxVelocity = speed;
		flying = false;
		Start();
	}

	static Vector3 laserPositionF = new Vector3(0.4f, 1, 0);
	static Vector3 laserPositionS = new Vector3(-0.4f, 1, 0);

	/// <summary>
	/// Waits until every living brother is flying and then until each is within 0.1 of its target.
	/// If both are still alive, they turn kinematic and the first brother parents both under a new
	/// object at the chapter origin that rotates at 50 around the up axis. After the attack with
	/// index 2, physics is restored and the mech is reparented to the chapter.
	/// </summary>
	private IEnumerator GetInPlace() {
		gettingInPosition = true;
		float cacheRotateSpeed = creature.RotateSpeed;
		creature.RotateSpeed = 3f;
		var realPos = laserPositionF;
		if (FirstBrother != this) {
			realPos = laserPositionS;
		}
		target = realPos;
		yield return creature.LookAt(lookAt.transform);
		shootingLazors = true;
		while ((FirstBrother && !FirstBrother.creature.dest.dead && !FirstBrother.flying) || (SecondBrother && !SecondBrother.creature.dest.dead && !SecondBrother.flying)) {
			yield return null;
		}

		while (FirstBrother && !FirstBrother.creature.dest.dead) {
			var diff = (FirstBrother.target - FirstBrother.transform.position).sqrMagnitude;
			if (diff < 0.01f) {
				break;
			}
			yield return null;
		}
		while (SecondBrother && !SecondBrother.creature.dest.dead) {
			var diff = (SecondBrother.target - SecondBrother.transform.position).sqrMagnitude;
			if (diff < 0.01f) {
				break;
			}
			yield return null;
		}
		gettingInPosition = false;
		if (FirstBrother && !FirstBrother.creature.dest.dead && SecondBrother && !SecondBrother.creature.dest.dead) {
			_rigidbody.velocity = Vector3.zero;
			_rigidbody.angularVelocity = Vector3.zero;
			_rigidbody.isKinematic = true;
			creature.RotateSpeed = 100f;
			if (FirstBrother == this) {
				GameObject go = new GameObject();
				go.transform.parent = Chapter.Current.transform;
				go.transform.localPosition = Vector3.zero;
				Rotate r = go.AddComponent<Rotate>();
				r.Dir = Vector3.up;
				r.Speed = 50f;
				r.MaxSpeed = 50f;
				FirstBrother.transform.parent = go.transform;
				SecondBrother.transform.parent = go.transform;
			}
			yield return creature.Attack(Player.Instance.transform, 2);
		}
		_rigidbody.isKinematic = false;
		creature.RotateSpeed = cacheRotateSpeed;

		transform.parent = Chapter.Current.transform;
	}

	/// <summary>
	/// Attacks only when the turret's TopLookAt is within 20° of the target horizontally, attack 0
	/// can shoot and the mech is within 0.2 of its move target. With four or more attacks, a
	/// Randomer.Chance(random, 30) roll picks index 4, otherwise 3. With three attacks the same
	/// roll picks 3, and every other case uses index 1.
	/// </summary>
	public IEnumerator LookAtAttack(Transform targetTransform, Destroyable targetDest) {
		Transform target = targetTransform;
		SmallMech sm = creature as SmallMech;

		Vector3 dirToTarget = (targetTransform.position - sm.TopLookAt.position);
		float angle = Vector3.Angle(sm.TopLookAt.forward.ZeroY(), dirToTarget.ZeroY());
		bool moved = (this.target - transform.position).sqrMagnitude < 0.04f;
		if (angle < 20 && creature.attack[0].canShoot && moved) {
			if (creature.attack.Count >= 4) {
				if (Randomer.Chance(random, 30)) {
					yield return creature.Attack(target, 4);
				} else {
					yield return creature.Attack(target, 3);
				}
			} else if (Randomer.Chance(random, 30) && creature.attack.Count >= 3) {
				yield return creature.Attack(target, 3);
			} else {
				yield return creature.Attack(target, 1);
			}
		}
		yield return null;
	}

	/// <summary>
	/// Rotates the target around the world Y axis through the origin by the first angle whose
	/// result is at least 1.4 from every living enemy and from every other MechTwinAI target; if
	/// none fits, the target stays put. Example: target (2,0,0) turned 90° becomes (0,0,-2). With
	/// at most one enemy alive, a random angle is used.
	/// </summary>
	private void FindNewPoint() {
		var remainTargets = Chapter.Current.EnemiesAlive();
		if (remainTargets > 1) {
			foreach(var angle in angles) {
				bool found = true;
				foreach (var enemy in Chapter.Current.Enemies) {
					if (enemy && !enemy.dead) { 
						Vector3 offset = (Quaternion.Euler(0, angle, 0) * target);
						if ((offset - enemy.transform.position).sqrMagnitude < 1.4f * 1.4f) {
							found = false;
						} else {
							var m = enemy.creature.ai as MechTwinAI;
							if (m) {
								if ((offset - m.target).sqrMagnitude < 1.4f * 1.4f) {
									found = false;
								}
							}
						}
						if (!found) {
							break;
						}
					}
				}
				if (found) {
					target = Quaternion.Euler(0, angle, 0) * target;
					break;
				}
			}
		} else {
			target = Quaternion.Euler(0, angles[UnityEngine.Random.Range(0, angles.Length)], 0) * target;
		}
	}

	public void Update() {
		base.Update();
		// During the laser phase the mech turns to face away from the origin, or toward its target
		// while getting in position, and the lookAt point follows the player.
		if (shootingLazors) {
			var rotate = Quaternion.LookRotation(transform.position.ZeroY());
			if (gettingInPosition) {
				rotate = Quaternion.LookRotation(target.ZeroY());
			}
			transform.rotation = Quaternion.Slerp(transform.rotation, rotate, Time.deltaTime * creature.RotateSpeed);
			lookAt.transform.position = getLookAtLaserPoint();
		}
	}

	public void FixedUpdate() {
		if (creature.dest.dead) {
			return;
		}
		float distanceToTarget = (target - transform.position).magnitude;
		Vector3 directionToTarget = (target - transform.position).normalized;

		Vector3 desiredVelocity = directionToTarget * maxVelocity;

		// Classic steering: desired velocity minus current velocity, clamped to steeringForce. On
		// the ground the vertical part, and the target's height, are zeroed; in flight the
		// steering is doubled before the clamp.
		Vector3 steering = desiredVelocity - _rigidbody.velocity;
		if (!flying) {
			steering.y = 0;
			target.y = 0;
		} else {
			steering *= 2;
		}
		steering = Vector3.ClampMagnitude(steering, steeringForce);
		_rigidbody.AddForce(steering);
		if (!flying) {
			if (distanceToTarget > 0.1f) {
				bool shouldMoveForvard = true;
				float dot = Vector3.Dot(transform.forward, directionToTarget);
				// Forward thrust scales with facing. Example: sideways, dot 0 gives 0.3 and is
				// clamped to 0.5; dot 0.8 gives 1.1 and is clamped to 1.
				float val = Mathf.Clamp(dot + 0.3f, 0.5f, 1);
				if (distanceToTarget < 0.1f) {
					shouldMoveForvard = false;
				}
				if (shouldMoveForvard) {
					_rigidbody.AddRelativeForce(
						new Vector3(0, 0, forwardForce * val)
					);
				}
				if (distanceToTarget > 0.1f) {
					Vector3 leftOrRight = transform.InverseTransformVector(Vector3.Cross(transform.forward, directionToTarget.normalized));
					leftOrRight.x = 0;
					leftOrRight.z = 0;
					leftOrRight.Normalize();
					// The sign of the torque comes from the cross product. When the target is
					// almost straight behind, that value is near zero, so a turn is forced to keep
					// the mech from stalling.
					if (Mathf.Abs(leftOrRight.y) < 0.1f && Vector3.Angle(target - transform.position, transform.forward) > 90f) {
						leftOrRight.y = 1;
					}
					_rigidbody.AddRelativeTorque(
						new Vector3(
							0,
							leftOrRight.y * torqueForce,
							0
						)
					);
				}
			}
		}

		_rigidbody.velocity = Vector3.ClampMagnitude(_rigidbody.velocity, maxVelocity);
		Debug.DrawLine(transform.position, target);
	}
}
