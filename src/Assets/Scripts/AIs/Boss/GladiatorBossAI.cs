/*
 * Drives a hovering boss that drifts around the board center and attacks the player, using
 * coroutines for behavior and FixedUpdate for physics. Start runs a movement loop and an attack
 * loop side by side. Movement picks a new target point near the board after a random pause or as
 * soon as the player fires, and FixedUpdate pushes the rigidbody toward it. The attack loop
 * sometimes swaps a normal attack for a charge that pulses the boost particles, rams toward the
 * player, then vanishes and reappears at the board's center. The _shouldMove flag pauses the
 * physics steering while that charge runs.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class GladiatorBossAI : AI {
	public Rigidbody rigid;

	public float radius = 1.3f;

	[HideInInspector]
	public bool canAttack = true;
	[HideInInspector]
	public bool _shouldMove = true;
	public float HeadAttackDamage = 40;
	public float HeadAttackSpeed = 20;

	public bool canSpecialAttack;

	public ParticleSystem[] boostParticles;

	bool move;
	Transform targetHelper;

	float originalSize;
	float originalSpeed;

	/// <summary>
	/// Caches the first boost particle system's start size and speed as the baseline that Heat
	/// scales by four; with an empty array both stay zero.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		if (boostParticles.Length > 0) {
			originalSize = boostParticles[0].startSize;
			originalSpeed = boostParticles[0].startSpeed;
		}
	}

	public void ShutDownAllSystemsThrusters() {
	}

	/// <summary>
	/// Steps one unit from pos, usually within 30 degrees of dir, and keeps the first step that
	/// lands within radius of the board center in board space (radius 1.3 gives a squared limit of
	/// 1.69). After 20 failed tries it falls back to the board center at pos's height.
	/// </summary>
	public Vector3 findNextPoint(Vector3 pos, Vector3 dir) {
		dir = dir.normalized;
		Transform board = Board.Current.transform;
		Vector3 boardPos = board.InverseTransformPoint(board.position + new Vector3(0, pos.y, 0));

		for (int i = 0; i < 20; i++) {
			float angle = 0;
			if (Randomer.Chance(90))
				angle = Random.Range(-30f, 30f);
			else
				angle = Random.Range(0f, 360f);
			Vector3 candidate = pos + Quaternion.Euler(0, angle, 0)*dir;
			if ((board.InverseTransformPoint(candidate) - boardPos).sqrMagnitude < radius * radius)
				return candidate;
		}

		return board.position + new Vector3(0, pos.y, 0);
	}

	/// <summary>
	/// Chains ten points, each stepping on from the last along the previous step's direction, and
	/// eases a Bezier curve through them.
	/// </summary>
	public IEnumerable<Vector3> GenPoints2() {
		lst = new Vector3[10];
		lst[0] = transform.position;
		Vector3 dir = transform.forward;
		for (int i = 0; i < lst.Length-1; i++) {
			lst[i+1] = findNextPoint(lst[i], dir);
			dir = lst[i+1] - lst[i];
		}
		return Interpolate.NewBezier(Interpolate.Ease(Interpolate.EaseType.EaseInOutCubic), lst, lst.Length);
	}

	/// <summary>
	/// Puts the current position first, then ten points at 36 degree steps around the board center,
	/// each 1 to 2.5 units out, for a non-looping Catmull-Rom path.
	/// </summary>
	public IEnumerable<Vector3> GenPoints() {
		lst = new Vector3[11];
		Vector3 pos = transform.position;
		Transform board = Board.Current.transform;
		Vector3 boardPos = board.position + new Vector3(0, pos.y, 0);
		Vector3 boardDir = pos - boardPos;
		boardDir.Normalize();

		lst[0] = transform.position;
		float dir = 360f / (lst.Length - 1);
		for (int t = 0; t < lst.Length - 1; t++)
			lst[t + 1] = boardPos + Quaternion.Euler(0, t * dir, 0) * boardDir * Random.Range(1f, 2.5f);

		return Interpolate.NewCatmullRom(lst, lst.Length, false);
	}

	private bool goup;

	public IEnumerator movement() {
		yield return 0;
		// Turning off kinematic mode lets the forces added in FixedUpdate move the body.
		rigid.isKinematic = false;
		move = true;
		FindNewPoint();
		while (gameObject) {
			yield return FrameLock();
			// The pause ends early if the player starts firing, so the boss repositions as soon as
			// it is shot at.
			yield return FirstEnded(Wait(Random.Range(1f, 3)), PlayerShoot());
			FindNewPoint();
			yield return Wait(1);
		}
	}

	public IEnumerator PlayerShoot() {
		while (gameObject) {
			if (Player.Instance.isFiring)
				break;
			yield return 0;
		}
	}

	public IEnumerator SpecialAttack() {
		_shouldMove = false;
		creature.animator.SetTrigger("FrontAttack");
		yield return While(Heat(false, originalSize, originalSpeed),
			creature.LookAt(Player.Instance.transform));
		yield return While(Heat(true, originalSize, originalSpeed),
			creature.LookAt(Player.Instance.transform));
		yield return While(Heat(false, originalSize, originalSpeed),
			creature.LookAt(Player.Instance.transform));
		yield return While(FrontAttack(),
			RotateToFlight(false));
		yield return Heat(true, originalSize, originalSpeed);
		yield return Wait(0.2f);
		var boss = creature as GladiatorBoss;
		rigid.velocity = Vector3.zero;
		yield return While(boss.Disappear(),
			RotateToFlight(true));
		var newTransformPosition = Vector3.zero;
		newTransformPosition.y = 0.9f;
		transform.localPosition = newTransformPosition;
		yield return While(boss.Appear(),
			creature.LookAt(Player.Instance.transform));
		_shouldMove = true;
	}

	/// <summary>
	/// With isUp false, size and speed grow from the original value to four times it over 0.25
	/// seconds; with isUp true they shrink back.
	/// </summary>
	public IEnumerator Heat(bool isUp, float originalSize, float originalSpeed) {
		var targetSize = originalSize * 4;
		var targetSpeed = originalSpeed * 4;
		float t = 0;
		while (t < 0.25f) {
			foreach (var p in boostParticles) {
				if (isUp)
				{
					p.startSize = Mathf.Lerp(targetSize, originalSize, t / 0.25f);
					p.startSpeed = Mathf.Lerp(targetSpeed, originalSpeed, t / 0.25f);
				} else
				{
					p.startSize = Mathf.Lerp( originalSize, targetSize, t / 0.25f);
					p.startSpeed = Mathf.Lerp(originalSpeed, targetSpeed, t / 0.25f);

				}
			}
			t += Time.deltaTime;
			yield return 0;
		}
	}

	/// <summary>
	/// Each frame this turns about local X by a share of the angle still left, for 0.4 seconds.
	/// When aiming at the player it stops 10 degrees short, so a 90 degree gap becomes 80.
	/// </summary>
	public IEnumerator RotateToFlight(bool shouldRotateBack = false) {
		var targetDirr = Player.Instance.transform.position - transform.position;
		var currentDir = transform.up;
		if (shouldRotateBack)
		{
			targetDirr = Vector3.up;
		}
		float angel = Vector3.Angle(currentDir, targetDirr);

		if (!shouldRotateBack)
		{
			angel -= 10;
		}

		float time = 0;
		while (time < 0.4f) {
			float angleDelta = Mathf.Lerp(0, angel, time / 0.4f);
			transform.Rotate(angleDelta, 0, 0);
			angel -= angleDelta;

			time += Time.deltaTime;
			yield return 0;
		}
	}

	public IEnumerator FrontAttack() {
		var playerPosition = Player.Instance.transform.position;
		var bossPosition = transform.position;
		var direction = (playerPosition - bossPosition).normalized;
		// The aim point lies 10 units past the player, so the charge keeps going until the boss is
		// as far from the board center as that point.
		playerPosition = playerPosition + direction * 10;

		rigid.velocity = Vector3.zero;
		rigid.AddForce(direction * HeadAttackSpeed);
		var boardPosition = Board.Current.transform.position;
		var targetDir = boardPosition - transform.position;
		var playerDir = boardPosition - playerPosition;
		while (targetDir.sqrMagnitude <= playerDir.sqrMagnitude) {
			rigid.AddForce(direction * HeadAttackSpeed);
			yield return 0;

			targetDir = Board.Current.transform.position - transform.position;
			var targetPlayerDir = (Player.Instance.transform.position - transform.position);
			var error = 0.5f;
			// A squared distance below 0.25 (0.5 units) counts as a hit, which deals damage once
			// and ends the charge.
			if (targetPlayerDir.sqrMagnitude < error*error)
			{
				Player.Instance.TakeDamage(null, HeadAttackDamage, null, true);
				Player.Instance.ShowGlassHit();
				break;
			}
		}
	}

	/// <summary>
	/// Spins one full turn over the given time while keeping targetHelper at the player's height,
	/// so it needs attack to have created targetHelper first.
	/// </summary>
	public IEnumerator RotateY(float time) {
		float t = 0;
		while (t < time) {
			transform.Rotate(0, 360 * Time.deltaTime / time ,0);
			t += Time.deltaTime;
			var playerPosition = targetHelper.position;
			playerPosition.y = Player.Instance.transform.position.y;
			targetHelper.position = playerPosition;
			yield return 0;
		}
	}

	public void FindNewPoint() {
		// The flattened direction from the boss toward the board center, so the new point lies
		// past the center on the far side.
		targetPoint = Board.Current.transform.position - transform.position;
		targetPoint.y = 0;

		if (targetPoint.sqrMagnitude < float.Epsilon) {
			targetPoint = new Vector3(Random.Range(-1, 1), 0, Random.Range(-1, 1));
		}

		var rPointer = Board.Current.transform.position;
		rPointer.y = Mathf.Clamp(transform.position.y, 1f, 1.2f);
		// For a boss at (2, y, 0) around a center at the origin, the point is 0.6 units toward
		// negative X, turned by up to 45 degrees, at a height clamped to 1 to 1.2.
		targetPoint = rPointer + Quaternion.Euler(0, Random.Range(-45f, 45f), 0) * targetPoint.normalized * 0.6f;
	}

	public void FixedUpdate() {
		if (!_shouldMove)
		{
			return; 
		}
		if (rigid && move) {
			// The 0.6 and 0.7 thresholds give a band so the boss bobs up and down instead of
			// flipping direction each step.
			if (transform.localPosition.y < 0.6f)
			{
				goup = true;
			}

			if (transform.localPosition.y > 0.7f)
			{
				goup = false;
			}

			if (goup)
			{
				rigid.AddForce(0f, 2f, 0f);
			}
			else {
				rigid.AddForce(0f, -2f, 0f);
			}

			var vv = (targetPoint - transform.position);
			vv.y = 0;
			// Clamping to length 1 caps the steering force at 15 however far the target is.
			vv = Vector3.ClampMagnitude(vv, 1);
			rigid.AddForce(vv * 15);
			var velocity = rigid.velocity;
			var yForce = velocity.y;
			velocity.y = 0;
			// Horizontal speed is capped at 2.5, and vertical speed is kept between -0.5 and 2.
			velocity = Vector3.ClampMagnitude(velocity, 2.5f);
		   	velocity.y = Mathf.Min(yForce, 2);
			velocity.y = Mathf.Max(velocity.y, -0.5f);
			rigid.velocity = velocity;
		}
	}

	public IEnumerator attack() {

		yield return 0;

		targetHelper = new GameObject("Target").transform;
		targetHelper.parent = transform;
		// Starting true makes the first pass take a normal attack, and because a special attack
		// leaves it true, two special attacks never come back to back.
		bool isSpecialAttackActive = true;

		while (gameObject) {
			while (!canAttack)
			{
				yield return 0;
			}

			if (canSpecialAttack && isSpecialAttackActive == false && Randomer.Chance(30))
			{
				isSpecialAttackActive = true;
				var originalAttachTime = creature.attack[0].Cooldown;
				// Zeroing the first attack's cooldown during the charge and restoring it
				// afterwards keeps the saved value intact.
				creature.attack[0].Cooldown = 0;
				yield return SpecialAttack();
				creature.attack[0].Cooldown = originalAttachTime;
				continue;
			}

			isSpecialAttackActive = false;
			yield return While(FirstEnded(shouldAttack(), creature.Attack(Player.Instance.transform, 1)),
							creature.LookAt(Player.Instance.transform));
		}
	}


	/// <summary>
	/// Ends as soon as canAttack turns false, which is how a normal attack is cut short.
	/// </summary>
	public IEnumerator shouldAttack() {
		while (canAttack) {
			yield return 0;
		}
	}

	public void Start() {
		Add(Parallel(movement(), attack()), false);
	}
}
