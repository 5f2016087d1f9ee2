/*
 * Runs a boss ship's behaviour in Unity. Start places a portal on the far side of the board from
 * the player, puts the ship at the portal's origin and queues AILoop on a behaviour tree, which
 * FixedUpdate ticks while the ship is alive and GameManager.Tracked() is true. AILoop opens the
 * portal, steers the ship to the board centre, then alternates turret attacks with bomber waves. A
 * non-final ship gets extra HP; once its HP falls back to that amount it leaves through a new
 * portal and destroys itself. A final ship keeps attacking for as long as it exists.
 */
using UnityEngine;
using System;
using System.Collections;

public class FatherShipAI : AI
{
	public float MaxVelocity;
	public float MaxForce;
	public bool final;
	public Enemy bomberPrefab;
	public FatherShip ship;

	Rigidbody rigidbody;
	BehaviourTree fixedAI;

	/// <summary>
	/// Recomputed after each attack cycle; once true, Attack launches only bomber waves, and those
	/// waves include the extra origins.
	/// </summary>
	bool turretsDestroyed;

	/// <summary>
	/// Added to HP and FullHP for non-final ships; HighHP and KeepHP hold HP at this value.
	/// </summary>
	const float extraHP = 10;
	const float height = 1.5f;

	/// <summary>
	/// _goup and _goleft are latches that keep FixedUpdate's bobbing force pointing one way until
	/// the ship leaves its band.
	/// </summary>
	bool _goup;
	bool _goleft;
	bool _inPosition;

	/// <summary>
	/// Stays null until SetVRRenderQueue assigns it; AILoop invokes it once the ship is in
	/// position.
	/// </summary>
	System.Action restore;

	public override void Awake()
	{
		base.Awake();
		fixedAI = new BehaviourTree(this);
		rigidbody = GetComponent<Rigidbody>();
		ship = creature as FatherShip;
		ship.TurretTarget = Player.Instance.transform;
	}

	public void SetVRRenderQueue()
	{
		// Reset to an empty delegate so restore can be called outside VR and drops entries from an
		// earlier call.
		restore = delegate { };
		if (!GameManager.isVR)
		{
			return;
		}

		var renderers = GetComponentsInChildren<Renderer>();
		foreach (var rnd in renderers)
		{
			var queue = rnd.material.renderQueue;
			// Per-iteration copies let each closure restore its own renderer's original queue; the
			// null checks cover renderers destroyed in the meantime.
			var rnd2 = rnd;
			restore += delegate { if (rnd2 && rnd2.material) rnd2.material.renderQueue = queue; };
			// Particles get 3999 and other renderers 4000, so particles draw just before the ship.
			if (rnd is ParticleSystemRenderer)
			{
				rnd.material.renderQueue = 3999;
			}
			else 
			{
				rnd.material.renderQueue = 4000;
			}
		}
	}

	public void Start()
	{
		if (!final)
		{
			// For example, a ship with HP 30 and extraHP 10 starts at 40 and flees once it is back
			// down to 10.
			creature.dest.HP += extraHP;
			creature.dest.FullHP += extraHP;
		}
		fixedAI.Add(AILoop());

		// Euler(0,0,0) is the identity rotation. With the board at the origin and the player at
		// (0,0,-5), the portal lands at (0,0,2), and then y becomes 1.5 above the board.
		var position = Board.Current.transform.position 
		               + Quaternion.Euler(0, 0, 0) 
		               * (Board.Current.transform.position - Player.Instance.transform.position).normalized * 2f;
		position.y = height + Board.Current.transform.position.y;

		var prefab = ship.portalPrefab;
		if(GameManager.isVR) prefab = ship.portalVRPrefab;

		var portal = Instantiate(prefab, position, Quaternion.identity);
		portal.transform.parent = Chapter.Current.transform;
		portal.transform.localScale = prefab.transform.localScale;
		// ZeroY keeps the portal upright, turning it only about the vertical axis to face the
		// board.
		portal.transform.rotation = Quaternion.LookRotation((Board.Current.transform.position - portal.transform.position).ZeroY());
		transform.position = portal.shipOrigin.position;
		transform.rotation = portal.shipOrigin.rotation;
		ship.portal = portal;
		SetVRRenderQueue();
	}

	public IEnumerator RunAway()
	{
		var position = Board.Current.transform.position
		               + Quaternion.Euler(0, 0, 0)
		               * (Board.Current.transform.position - Player.Instance.transform.position).normalized * 2f;
		position.y = height + Board.Current.transform.position.y;

		var prefab = ship.portalPrefab;
		if (GameManager.isVR) prefab = ship.portalVRPrefab;

		var portal = Instantiate(prefab, position, Quaternion.identity);
		portal.transform.parent = Chapter.Current.transform;
		portal.transform.localScale = prefab.transform.localScale;
		portal.transform.rotation = Quaternion.LookRotation((Board.Current.transform.position - portal.transform.position).ZeroY());
		ship.portal = portal;

		StartCoroutine(FasterRotateSpeed());
		// KeepHP resets HP to extraHP every frame, so damage taken while retreating does not
		// stick.
		StartCoroutine(KeepHP());
		yield return While(portal.Open(3f), creature.LookAt(portal.shipOrigin));
		SetVRRenderQueue();
		yield return While(
					Nearby(portal.shipOrigin.position),
					Parallel(
						Seek(portal.shipOrigin.position),
						creature.LookAt(portal.shipOrigin))
		);
		yield return portal.Close(1f);
		Destroy(gameObject);
	}

	public IEnumerator KeepHP()
	{
		while (gameObject)
		{
			creature.dest.HP = extraHP;
			yield return 0;
		}
	}

	/// <summary>
	/// Finishes once HP drops to extraHP or lower, then lifts it back to exactly extraHP; a hit
	/// from 12 to 7 ends at 10.
	/// </summary>
	public IEnumerator HighHP()
	{
		while (creature.dest.HP > extraHP)
		{
			yield return 0;
		}
		creature.dest.HP = extraHP;
	}
	
	public IEnumerator FasterRotateSpeed()
	{
		// Adds deltaTime each frame, so starting from 0 it reaches 1 in about a second and may
		// overshoot slightly.
		while (creature.RotateSpeed < 1f)
		{
			creature.RotateSpeed += Time.deltaTime;
			yield return 0;
		}
	}

	public IEnumerator AILoop()
	{
		Transform target;
		yield return 0;
		rigidbody.isKinematic = false;
		rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		yield return ship.portal.Open(3f);
		StartCoroutine(ship.portal.MovePortalBack());
		target = Player.Instance.transform;
		var boardPosFixed = Board.Current.transform.position;
		// Keeping the ship's own height makes the approach horizontal.
		boardPosFixed.y = transform.position.y;
		// Runs on its own, closing the portal two seconds after the ship starts moving.
		StartCoroutine(closePortal());
		yield return While(
					Nearby(boardPosFixed), 
					Parallel(
						Seek(boardPosFixed), 
						creature.LookAt(Player.Instance.transform))
		);
		// Switches on FixedUpdate's bobbing around targetPoint, which seek last set to the board
		// centre.
		_inPosition = true;
		restore();
		yield return Wait(2f);
		if (!final)
		{
			yield return While(
							HighHP(),
							While(
								Float(),
								Parallel(
									Attack(target),
									creature.LookAt(target)
								)
							)
			);
			yield return RunAway();
		}
		else
		{
			yield return While(
				Float(),
				Parallel(
					Attack(target),
					creature.LookAt(target)
				)
			);
		}
	}

	IEnumerator closePortal()
	{
		yield return new WaitForSeconds(2);
		yield return StartCoroutine(ship.portal.Close(height));
	}

	IEnumerator Float()
	{
		var position = new Vector3(0, height + Board.Current.transform.position.y, 0);
        // Never finishes on its own; it yields every frame while the object exists.
        while (gameObject)
		{
			yield return 0;
		}
	}


	/// <summary>
	/// Opens the hangar and spawns one bomber per origin 0.2 s apart. With three origins and intact
	/// turrets, the wave takes 0.5 + 0.6 + 1 = 2.1 s before the hangar closes.
	/// </summary>
	IEnumerator whoLetTheBombsOutWhoWhoWho()
	{
		creature.animator.SetTrigger("OpenHangar");
		yield return new WaitForSeconds(0.5f);
		foreach (var origin in ship.BombersOrigins)
		{
			var bomber = Instantiate(bomberPrefab);
			bomber.transform.parent = Chapter.Current.transform;
			bomber.transform.position = origin.position;
			bomber.transform.forward = origin.forward;
			bomber.transform.localScale = bomberPrefab.transform.localScale;
			yield return new WaitForSeconds(0.2f);
		}

		if (turretsDestroyed)
		{
			yield return new WaitForSeconds(0.7f);
			foreach (var origin in ship.BombersOriginsExtra)
			{
				var bomber = Instantiate(bomberPrefab);
				bomber.transform.parent = Chapter.Current.transform;
				bomber.transform.position = origin.position;
				bomber.transform.forward = origin.forward;
				bomber.transform.localScale = bomberPrefab.transform.localScale;
				yield return new WaitForSeconds(0.2f);
			}
		}

		yield return new WaitForSeconds(1f);
		creature.animator.SetTrigger("CloseHangar");
	}

	IEnumerator Attack(Transform target)
	{
		while (gameObject)
		{
			if (!turretsDestroyed)
			{
				yield return creature.Attack(target, 1);
				// When Randomer.Chance(30) returns true, a bomber wave follows the turret attack.
				if (Randomer.Chance(30))
				{
					yield return whoLetTheBombsOutWhoWhoWho();
				}
			}
			else
			{
				yield return whoLetTheBombsOutWhoWhoWho();
				yield return Wait(UnityEngine.Random.Range(2f, 3f));
			}
			turretsDestroyed = ship.Turret.dead && ship.LeftTurret.dead && ship.RightTurret.dead;
		}
	}

	public IEnumerator HalfWaySeek(Transform target)
	{
		while (gameObject)
		{
			seek((transform.position + target.position) / 2);
			yield return 0;
		}
	}

	public IEnumerator Nearby(Transform target)
	{
		while (gameObject && target && !nearby(target.position))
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
		// Compares squared distance with 0.04, meaning within 0.2 units, without a square root.
		return (transform.position - point).sqrMagnitude < 0.2f * 0.2f;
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

	/// <summary>
	/// Steering force equals the desired velocity minus the current velocity, clamped to MaxForce.
	/// With MaxVelocity 2 and MaxForce 1 from rest, the desired (2,0,0) becomes a push of (1,0,0).
	/// It never brakes near the point, so the Nearby threshold decides arrival.
	/// </summary>
	void seek(Vector3 point)
	{
		targetPoint = point;
		var pointDiff = (point - transform.position).normalized;
		var desiredVelocity = pointDiff * MaxVelocity;
		var steering = desiredVelocity - rigidbody.velocity;
		steering = Vector3.ClampMagnitude(steering, MaxForce);
		rigidbody.AddForce(steering);
		rigidbody.velocity = Vector3.ClampMagnitude(rigidbody.velocity, MaxVelocity);
	}

	public void FixedUpdate()
	{
		if (_inPosition)
		{
			// Uses hysteresis bands of ±0.2 in y and ±0.7 in x. Starting 0.3 below the target, the
			// ship is pushed up until it rises 0.2 above, then down again, so it keeps
			// oscillating.
			if (transform.position.y < targetPoint.y - 0.2f)
			{
				_goup = true;
			}
			if (transform.position.y > targetPoint.y + 0.2f)
			{
				_goup = false;
			}
			if (_goup)
			{
				rigidbody.AddForce(0, 1f, 0);
			}
			else
			{
				rigidbody.AddForce(0, -1f, 0);
			}

			if (transform.position.x < targetPoint.x - 0.7f)
			{
				_goleft = true;
			}
			if (transform.position.x > targetPoint.x + 0.7f)
			{
				_goleft = false;
			}
			if (_goleft)
			{
				rigidbody.AddForce(2f, 0, 0);
			}
			else
			{
				rigidbody.AddForce(-2f, 0, 0);
			}
		}
		// While the ship is dead or not tracked, the tree is not ticked, so AILoop pauses.
		if (!creature.dest.dead && GameManager.Tracked())
		{
			fixedAI.Tick();
		}
	}

	public override void Update()
	{
		Tick();
	}


}
