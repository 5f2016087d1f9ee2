/*
 * Drives an enemy body as a NetworkBehaviour. It gathers the renderers and colliders under it,
 * hooks its Destroyable's hit and death events, and offers coroutines for waking, moving,
 * attacking, taking hits, dying and visual fades. Awake caches the render and collider lists,
 * builds a center point and height, and wires deathHandler. Start fetches renderers and colliders
 * again, makes child rigidbodies kinematic and hides the creature, which stays hidden and without
 * damage until WakeUp. Movement coroutines set Animator integers such as Walk, Slide or Jump,
 * yield to the MovementScript, then reset them. matColors holds one base color per renderer index,
 * so it must stay aligned with renderers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class Creature : NetworkBehaviour
{

	public AI ai;
	public Destroyable dest;
	public NetworkEnemy networkEnemy;
	public Animator animator;
	public Transform animatorRoot;
	public List<AttackScript> attack;
	public MovementScript move;
	public float RotateSpeed = 2;

	public int hitAnimations = 1;
	public int deadAnimations = 1;
	public int wakeAnimations = 1;

	[HideInInspector]
	public Renderer[] renderers;

	[HideInInspector]
	public List<Renderer> mainRenderers;

	[HideInInspector]
	public bool WokeUp = false;

	public Collider[] colliders;

	public Transform center;
	/// <summary>
	/// WakeUp calls this with colliderTime reset to 0. A subscriber sets the delay that WakeUp
	/// hands to DelayAction for re-enabling dest and setting WokeUp.
	/// </summary>
	public wakeUpDel OnWakeUp;

	public delegate void wakeUpDel(ref float colliderTime);

	/// <summary>
	/// One array per main renderer with one entry per shared material: the material's _Color, or
	/// white when the material is null or has no _Color.
	/// </summary>
	private List<Color[]> mainColors;

	/// <summary>
	/// Base color per renderer, indexed like renderers. FlashHit fades back to it, and the color
	/// tweens lerp from or toward it.
	/// </summary>
	private Color[] matColors;

	private bool flashHitted;
	private bool hitted;
	/// <summary>
	/// Set by GridOut and GridOutRed. While it is set, FlashHit does nothing and repeated grid-outs
	/// return at once.
	/// </summary>
	private bool griddingOut;

	/// <summary>
	/// HP seen at the previous HitTrigger, or at Start. HitTrigger uses it to detect crossing into
	/// a lower health slice.
	/// </summary>
	private float lastHP;

	[HideInInspector]
	public float height;

	/// <summary>
	/// Raised before an attack launches, with its weapon, the 1-based attack type and the target.
	/// The empty default lambda lets it be invoked without a null check.
	/// </summary>
	public Action<Weapon, int, GameObject> OnAttack = (weapon, type, target) => { };

	/// <summary>
	/// Handlers fed by dest.DeathEvent. Awake adds PreDeathHandle at priority -1 and
	/// DefaultDeathHandle at 5.
	/// </summary>
	public SmartEventList<Weapon, Collision> deathHandler = new SmartEventList<Weapon, Collision>();

	public virtual void Awake() {
		networkEnemy = GetComponent<NetworkEnemy>();
		WokeUp = false;

		// Hit reactions run only while HP is above zero. A hit without a weapon is placed at
		// center with zero damage, which Hit ignores because it returns early below 1 damage.
		dest.HitEvent += delegate(Weapon w, Collision c) {
			if (dest.HP > 0) {
				if (w) {
					StartCoroutine(Hit(w.transform.position, w.Damage));
				} else {
					StartCoroutine(Hit(center.position, 0));
				}
			}
		};

		deathHandler.AddHandle(PreDeathHandle, -1);
		deathHandler.AddHandle(DefaultDeathHandle, 5);
		dest.DeathEvent += deathHandler.Handler;

		renderers = gameObject.GetComponentsInChildren<Renderer>();

		// Leaves out particle renderers and objects tagged Shadow or Particle, so height is
		// measured from the visible body only.
		mainRenderers = renderers.Where((r) => {
			return !(r is ParticleSystemRenderer || 
				r is ParticleRenderer ||
				r.gameObject.tag == "Shadow" || 
				r.gameObject.tag == "Particle");
		}).ToList();
		mainColors = mainRenderers.Select((rnd) => {
			return rnd.sharedMaterials.Select((m) => {
				return m != null && m.HasColor("_Color") ? m.color : Color.white;
			}).ToArray();
		}).ToList();
		colliders = gameObject.GetComponentsInChildren<Collider>();

		// Each qualifying material overwrites the renderer's slot, so the last one wins. For
		// example, materials [Body with red _Color, GridFx] leave red. A renderer whose materials
		// are all null or named Grid keeps the default all-zero Color.
		matColors = new Color[renderers.Length];
		for (int i = 0; i < renderers.Length; i++) {
			for (int j = 0; j < renderers[i].sharedMaterials.Length; j++) {
				if (!renderers[i].sharedMaterials[j] || renderers[i].sharedMaterials[j].name.Contains("Grid")) continue;
				if (renderers[i].sharedMaterials[j].HasColor("_Color")) {
					matColors[i] = renderers[i].sharedMaterials[j].MainColor("_Color");
				} else {
					matColors[i] = Color.white;
				}
			}
		}

		// CalculateCenter reads colliders, so it must run after the fetch above.
		CalculateCenter();

		CalculateHighestColliderAndRenderer();
	}

	public void AddDeathHandle(Func<Weapon, Collision, bool> handle, int priority = 0) {
		deathHandler.AddHandle(handle, priority);
	}

	/// <summary>
	/// Starts Dead with no extra wait before removal.
	/// </summary>
	public virtual bool DefaultDeathHandle(Weapon w, Collision c) {
		StartCoroutine(Dead(0));
		return true;
	}

	/// <summary>
	/// When no center is assigned, creates a child at the mean of all collider bounds centers. Each
	/// center is divided by the count before summing: centers (0,1,0) and (0,3,0) give (0,2,0).
	/// With no colliders the new child keeps the world position it was created at.
	/// </summary>
	public void CalculateCenter() {
		if (center == null) {
			center = new GameObject("center").transform;
			center.transform.parent = transform;
			center.transform.localRotation = Quaternion.identity;
			if (colliders.Length == 1) {
				center.position = colliders[0].bounds.center;
			}
			if (colliders.Length > 1) {
				Collider c = colliders[0];
				Vector3 res = c.bounds.center / colliders.Length;
				for (int i = 1; i < colliders.Length; i++) {
					res += colliders[i].bounds.center / colliders.Length;
				}
				center.position = res;
			}
		}
		// Each call adds another MainTarget. CanHit(Destroyable) aims at center and uses this link
		// to accept a ray that hits the creature's own colliders.
		center.gameObject.AddComponent<MainTarget>().MainObject = gameObject;
	}

	/// <summary>
	/// Swaps the collider and the main renderer with the highest bounds top into index 0, so
	/// mainRenderers[0] is the one GetHeight measures. For example, tops [1, 3, 2] become [3, 1,
	/// 2].
	/// </summary>
	public void CalculateHighestColliderAndRenderer() {
		if (colliders.Length > 0) {
			Collider elevated = colliders[0];
			int k = 0;
			for (int i = 1; i < colliders.Length; i++) {
				if (elevated.bounds.max.y < colliders[i].bounds.max.y) {
					elevated = colliders[i];
					k = i;					
				}
			}
			colliders[k] = colliders[0];
			colliders[0] = elevated;
		}
		if (mainRenderers.Count > 0) {
			Renderer elevated = mainRenderers[0];
			int k = 0;
			for (int i = 1; i < mainRenderers.Count; i++) {
				if (elevated.bounds.max.y < mainRenderers[i].bounds.max.y) {
					elevated = mainRenderers[i];
					k = i;					
				}
			}
			mainRenderers[k] = mainRenderers[0];
			mainRenderers[0] = elevated;
		}
		height = GetHeight(true) * 2;
	}

	/// <summary>
	/// Returns the cached height and recomputes it from mainRenderers[0] only when update is true.
	/// With no main renderers it logs a warning and returns 5 without changing height.
	/// </summary>
	public float GetHeight(bool update = false) {
		if (mainRenderers.Count > 0) {
			if (update) {
				height = Mathf.Abs(mainRenderers[0].bounds.max.y - transform.position.y);
			}
			return height;
		}
		Debug.LogWarning("Getting height of object without renderer");
		return 5f;
	}

	/// <summary>
	/// Renderers and colliders are fetched again here, while mainRenderers, mainColors and center
	/// keep their Awake values.
	/// </summary>
	public virtual void Start() {
		lastHP = dest.HP;

		renderers = gameObject.GetComponentsInChildren<Renderer>();
		colliders = gameObject.GetComponentsInChildren<Collider>();

		Rigidbody[] rigids = gameObject.GetComponentsInChildren<Rigidbody>();
		// When the root has no Rigidbody, each child Rigidbody not already passing collisions to
		// this object gets a MainTarget pointing here, so hits on it resolve to the creature. In
		// both branches every Rigidbody becomes kinematic.
		if (!GetComponent<Rigidbody>()) {
			foreach (Rigidbody rigidbody in rigids) {
				CollisionPasser cp = rigidbody.GetComponent<CollisionPasser>();
				if (cp == null || cp.MainObject != gameObject) {
					rigidbody.gameObject.AddComponent<MainTarget>().MainObject = gameObject;
				}
				rigidbody.isKinematic = true;
			}
		} else {
			foreach (Rigidbody rigidbody in rigids) {
				rigidbody.isKinematic = true;
			}
		}
		// Rebuilt to match the re-fetched renderers array, because FlashHit and the tween
		// coroutines index matColors by renderer position.
		matColors = new Color[renderers.Length];
		for (int i = 0; i < renderers.Length; i++) {
			for (int j = 0; j < renderers[i].sharedMaterials.Length; j++) {
				if (!renderers[i].sharedMaterials[j] || renderers[i].sharedMaterials[j].name.Contains("Grid")) continue;
				if (renderers[i].sharedMaterials[j].HasColor("_Color")) {
					matColors[i] = renderers[i].sharedMaterials[j].MainColor("_Color");
				} else {
					matColors[i] = Color.white;
				}
			}
		}

		// The creature starts hidden and with dest disabled until WakeUp.
		Disable();
	}

	public void Disable() {
		foreach (var item in renderers) {
			item.enabled = false;
		}
		dest.enabled = false;
	}



	/// <summary>
	/// Stops every child particle system and returns false.
	/// </summary>
	public bool PreDeathHandle(Weapon w, Collision c) {
		ParticleSystem[] ps = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < ps.Length; i++) {
			ps[i].Stop();
		} 
		return false;
	}

	/// <summary>
	/// Aims at the other creature's center when it has a Creature, otherwise at its transform.
	/// </summary>
	public bool CanHit(Destroyable dest, out RaycastHit hit) {
		Creature cr = dest.GetComponent<Creature>();
		Transform tar = dest.transform;
		if (cr) tar = cr.center;
		return CanHit(dest.gameObject, tar, out hit);
	}

	public bool CanHit(Destroyable dest) {
		RaycastHit hit;
		return CanHit(dest, out hit);
	}

	public bool CanHit(Transform target) {
		RaycastHit hit;
		return CanHit(target.gameObject, target, out hit);
	}

	public virtual bool CanHit(GameObject obj, Transform target, out RaycastHit hit) {
		return CanHit(center.position, obj, target, out hit);
	}

	/// <summary>
	/// Casts from from toward target and keeps only the nearest of all hits; hits at 4, 2 and 7
	/// select the one at 2. The line counts as clear when that collider is the target or obj, has a
	/// MainTarget for either, shares a MainObject with the target's MainTarget, or is the object
	/// that MainTarget names. No hit returns false.
	/// </summary>
	public static bool CanHit(Vector3 from, GameObject obj, Transform target, out RaycastHit hit) {
		RaycastHit[] hits = Physics.RaycastAll(from, target.position - from);
		hit = new RaycastHit();
		float min = Mathf.Infinity;
		bool res = false;
		for (int i = 0; i < hits.Length; i++) {
			if (hits[i].distance < min) {
				hit = hits[i];
				res = true;
				min = hit.distance;
			}
		}
		if (res) {
			if (hit.collider.gameObject == target.gameObject || hit.collider.gameObject == obj) {
				return true;
			}

			MainTarget m = hit.collider.GetComponent<MainTarget>();
			if (m != null) {
				if (m.MainObject == obj || m.MainObject == target.gameObject) {
					return true;
				}
			}
			MainTarget m2 = target.GetComponent<MainTarget>();
			if ((m != null && m2 != null && m2.MainObject == m.MainObject) || (m2 != null && m2.MainObject == hit.collider.gameObject)) {
				return true;
			}
		}
		return false;
	}



	/// <summary>
	/// Enables all renderers but leaves dest disabled until the DelayAction callback. When OnWakeUp
	/// has subscribers, the colliderTime argument is replaced by their value. Wake gets a random
	/// value from 1 to wakeAnimations (3 gives 1, 2 or 3) for one frame and is then cleared, and
	/// the coroutine ends time seconds later.
	/// </summary>
	public virtual IEnumerator WakeUp(float time, float colliderTime = 0) {
		dest.enabled = false;

		foreach (var item in renderers) {
			if (item) item.enabled = true;
		}

		if (OnWakeUp != null) {
			colliderTime = 0;
			OnWakeUp(ref colliderTime);
		}

		this.DelayAction(colliderTime, () => {
			dest.enabled = true;
			WokeUp = true;		
		});

		if (wakeAnimations > 0 && animator) {
			animator.SetInteger("Wake", UnityEngine.Random.Range(1, (wakeAnimations + 1)));
			yield return null;
			animator.SetInteger("Wake", 0);
		}
		yield return new WaitForSeconds(time);
	}

	public IEnumerator FlashHit(float fadeInTime = 0.1f, float stayTime = 0, float fadeOutTime = 0.2f) {
		return FlashHit(new Color(1f,0.3f,0.3f), fadeInTime, stayTime, fadeOutTime);
	}

	/// <summary>
	/// Tweens each renderer toward color, waits fadeInTime plus stayTime, then tweens back to its
	/// matColors entry, keeping hitted true meanwhile. Material index 0 is skipped, so a renderer
	/// with a single material gets no tween.
	/// </summary>
	public IEnumerator FlashHit(Color color, float fadeInTime = 0.1f, float stayTime = 0, float fadeOutTime = 0.2f) {
		if (griddingOut || gameObject == null || dest.dead) {
			yield break;
		}
		hitted = true;
		foreach (var item in renderers) {
			if (item != null) {
				for (int j = 1; j < item.materials.Length; j++) {
					iTween.Stop(item.gameObject);
					var mat = item.materials[j];
					iTween.ColorTo(item.gameObject, iTween.Hash("r",color.r*255, 
						"g", color.g*255, 
						"b", color.b*255,
						"namedcolorvalue", new Color(1,1,1),
						"time", fadeInTime, 
						"includechildren", false));
				}
			}
		}
		yield return new WaitForSeconds(fadeInTime + stayTime);
		// The grid-out may have started or the object may be gone during the wait, so the fade
		// back is abandoned.
		if (!gameObject || griddingOut) {
			hitted = false;
			yield break;
		}
		// Indexes matColors by i, so renderers and matColors must keep the same length and order.
		for (int i = 0; i < renderers.Length; i++) {
			for (int j = 1; j < renderers[i].materials.Length; j++) {
				iTween.Stop(renderers[i].gameObject);
				var mat = renderers[i].materials[j];
				iTween.ColorTo(renderers[i].gameObject, iTween.Hash(
					"color", matColors[i],
					"namedcolorvalue", mat.MainColorProperty("_Color"),
					"time", fadeOutTime, 
					"includechildren", false));
			}
		}
		yield return new WaitForSeconds(fadeOutTime);
		hitted = false;
	}

	/// <summary>
	/// Each frame writes the lerp from matColors[i] toward to by elapsed/time; with time 2, at 0.5
	/// seconds the color is 25% of the way. Particles, shadows and materials without _Color are
	/// skipped.
	/// </summary>
	public IEnumerator TweenColor(Color to, float time) {
		float sTime = Time.time;
		while (Time.time - sTime <= time) {
			for (int i = 0; i < renderers.Length; i++) {
				Renderer rnd = renderers[i];
				if (rnd == null || 
					rnd is ParticleSystemRenderer || 
					rnd is ParticleRenderer || 
					!rnd.material.HasColor("_Color") ||
					rnd.gameObject.tag == "Shadow") continue;

				rnd.sharedMaterial.color = Color.Lerp(matColors[i], to, (Time.time - sTime) / time);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Lerps from the current color rather than the start color with the same elapsed/time
	/// fraction, so the approach compounds each frame and runs faster than linear.
	/// </summary>
	public IEnumerator TweenRestoreColor(float time) {
		float sTime = Time.time;
		while (Time.time - sTime <= time) {
			for (int i = 0; i < renderers.Length; i++) {
				Renderer rnd = renderers[i];
				if (rnd == null || 
					rnd is ParticleSystemRenderer || 
					rnd is ParticleRenderer || 
					!rnd.material.HasColor("_Color") ||
					rnd.gameObject.tag == "Shadow") continue;

				rnd.sharedMaterial.color = Color.Lerp(rnd.sharedMaterial.color, matColors[i], (Time.time - sTime) / time);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Runs the move and slideAnimation together through ai.While, then clears Walk and Slide.
	/// slideAnimation ignores its time argument and pulses Slide for 0.5 seconds.
	/// </summary>
	public virtual IEnumerator Slide(Vector3 target, bool local = false) {
		animator.SetInteger("Walk", move.RunIndex);

		var time = move.MoveTime(target, local, false);
		yield return ai.While(
			move.MovementTo(target, local, true, Interpolate.EaseType.Linear),
			slideAnimation(time));
		animator.SetInteger("Walk", 0);
		animator.SetInteger("Slide", 0);
	}

	public virtual IEnumerator slideAnimation(float time) {
		yield return new WaitForSeconds(0);
		animator.SetInteger("Slide", 1);
		yield return new WaitForSeconds(0.5f);
		animator.SetInteger("Slide", 0);
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Moves dir*distance away, then back to the start position, awaiting each leg in turn.
	/// </summary>
	public virtual IEnumerator Push(Vector3 dir, float distance) {
		Vector3 pos = transform.position;
		yield return StartCoroutine(move.MovementTo(transform.position + dir * distance, false, true, Interpolate.EaseType.Linear));		
		yield return StartCoroutine(move.MovementTo(pos, false, true, Interpolate.EaseType.Linear));		
	}

	/// <summary>
	/// With stop false, Walk stays at the run index so a following move keeps the animation going.
	/// </summary>
	public virtual IEnumerator Run(Vector3 target, bool local = false, bool stop = true) {
		animator.SetInteger("Walk", move.RunIndex);
		yield return move.MovementTo(target, local, true, Interpolate.EaseType.Linear);
		if (stop) animator.SetInteger("Walk", 0);
	}

	/// <summary>
	/// Visits targets in order under one Walk setting.
	/// </summary>
	public virtual IEnumerator Run(bool local = false, bool stop = true, params Vector3[] targets) {
		animator.SetInteger("Walk", move.RunIndex);
		foreach (var target in targets) {
			yield return move.MovementTo(target, local, true, Interpolate.EaseType.Linear);
		}
		if (stop) animator.SetInteger("Walk", 0);
	}

	public virtual IEnumerator Move(IEnumerable<Vector3> targets, bool local = false, bool stop = true) {
		animator.SetInteger("Walk", move.WalkIndex);
		yield return move.MovementTo(targets, local);
		if (stop) animator.SetInteger("Walk", 0);
	}

	public virtual IEnumerator Move(Vector3 target, bool local = false, bool stop = true) {
		animator.SetInteger("Walk", move.WalkIndex);
		yield return move.MovementTo(target, local, false, Interpolate.EaseType.Linear);
		if (stop) animator.SetInteger("Walk", 0);
	}

	/// <summary>
	/// Flattens the target to the current height and turns a step per frame in place with the walk
	/// animation. Once it faces within 15 degrees, or is already there, it moves while still
	/// turning through ai.While. The loop also ends if the object is destroyed.
	/// </summary>
	public virtual IEnumerator SmartMove(Vector3 target, bool local = false, bool stop = true) {
		target.y = transform.position.y;
		while (gameObject) {
			animator.SetInteger("Walk", move.WalkIndex);
			LookAtStep(target);
			Vector3 dir = target - transform.position;
			dir.y = 0;
			if (Vector3.Angle(transform.forward, dir) < 15f || dir.sqrMagnitude < float.Epsilon) {
				yield return ai.While(
					move.MovementTo(target, local, false, Interpolate.EaseType.Linear),
					LookAt(target));
				break;
			}
			yield return null;
		}				
		if (stop) animator.SetInteger("Walk", 0);
	}

	/// <summary>
	/// The parameter hides the component's own transform inside this method.
	/// </summary>
	public virtual IEnumerator Follow(Transform transform) {
		animator.SetInteger("Walk", move.WalkIndex);
		yield return move.Follow(transform);
		animator.SetInteger("Walk", 0);
	}

	/// <summary>
	/// Picks a 1-based attack type; with three attacks, Range(1, 4) gives 1, 2 or 3. With none it
	/// logs an error and returns an empty coroutine.
	/// </summary>
	public virtual IEnumerator AttackRandom(Transform target) {
		if (attack.Count > 0) {
			return Attack(target, UnityEngine.Random.Range(1, attack.Count + 1));
		}
		Debug.LogError("Creature does not have attacks");
		return Empty();
	}

	/// <summary>
	/// Returns when Jump is already 1, so an overlapping call does not restart the jump.
	/// </summary>
	public virtual IEnumerator Jump(Vector3 target, bool local = false) {
		if (animator.GetInteger("Jump") == 1) yield break;
		animator.SetInteger("Jump", 1);
		yield return move.MovementTo(target, local, true, Interpolate.EaseType.Linear);
		animator.SetInteger("Jump", 0);
	}

	/// <summary>
	/// Waits one frame, then does nothing if already sitting. Stand mirrors this for Sit 0.
	/// </summary>
	public virtual IEnumerator Sit() {
		yield return null;
		if (animator.GetInteger("Sit") == 1) yield break;
		animator.SetInteger("Sit", 1);
		yield return new WaitForSeconds(0.3f);
	}
	public virtual IEnumerator Stand() {
		yield return null;
		if (animator.GetInteger("Sit") == 0) yield break;
		animator.SetInteger("Sit", 0);
		yield return new WaitForSeconds(0.3f);
	}

	public IEnumerator Empty() {
		yield break;
	}

	/// <summary>
	/// type is 1-based into attack.
	/// </summary>
	public virtual IEnumerator Attack(Transform target, int type = 1) {
		if (transform != null && this) {
			AttackScript sc = attack[type - 1];
			AttackScriptAnimated anim = sc as AttackScriptAnimated;
			if (anim) {
				// Polls until canShoot, every frame or every 0.1 seconds through ai.Wait when the
				// attack has a cooldown.
				while(true) {
					if (anim.canShoot) {
						if (networkEnemy) networkEnemy.SyncTriggerAttack(target, type);
						anim.trigger = false;
						// A negative AnimationIndex skips the animation and marks the trigger at
						// once. Otherwise the trigger waits for AttackEvent with a matching index.
						if (anim.AnimationIndex >= 0) {
							animator.SetTrigger("Attack" + anim.AnimationIndex);
						} else {
							anim.trigger = true;
						}
						while(!anim.trigger) {
							yield return null;
						}
						// The target may have been destroyed while waiting for the trigger, so the
						// attack is dropped.
						if (!target) {
							yield break;
						}
						OnAttack(anim.weapon, type, target.gameObject);
						// The attack is started without being awaited; only anim.Time is waited.
						StartCoroutine(anim.Attack(target));
						if (anim.Time > 0) yield return ai.Wait(anim.Time);
						yield break;
					}
					if (anim.Cooldown > 0) yield return ai.Wait(0.1f);
					else yield return null;
				}
			} else {
				// Non-animated attacks raise OnAttack and are awaited in full.
				OnAttack(attack[type - 1].weapon, type, target.gameObject);
				yield return StartCoroutine(attack[type - 1].Attack(target));
			}
		}
	}

	/// <summary>
	/// Sets trigger on every animated attack whose AnimationIndex equals type, which releases the
	/// wait in Attack.
	/// </summary>
	public void AttackEvent(int type) {
		foreach (var attack in attack) {
			AttackScriptAnimated anim = attack as AttackScriptAnimated;
			if (anim && anim.AnimationIndex == type) {
				anim.trigger = true;
			}
		}
	}

	public virtual IEnumerator Hit(Vector3 position, float damage) {
		return Hit(position, damage, UnityEngine.Random.Range(1, hitAnimations + 1));
	}

	/// <summary>
	/// Damage below 1 does nothing, so 0.5 shows no numbers and no flash. Otherwise, after one
	/// frame, it shows hit points, flashes if alive and pulses Hit for one frame; a type above
	/// hitAnimations falls back to 1.
	/// </summary>
	public virtual IEnumerator Hit(Vector3 position, float damage, int type) {
		if (damage < 1) yield break;
		yield return null;
		dest.ShowHitPoints(damage, position);
		if (!dest.dead) {
			StartCoroutine(FlashHit());
		}
		if (hitAnimations > 0) {
			if (type > hitAnimations) {
				type = 1;
			}
			animator.SetInteger("Hit", type);
			yield return null;
			animator.SetInteger("Hit", 0);
		}
	}

	/// <summary>
	/// Fires the Hit trigger only when HP crosses into a lower slice of FullHP. With 5 slices and
	/// FullHP 100, going from 85 to 75 moves from slice 4 to 3 and fires, while 85 to 81 stays in
	/// slice 4.
	/// </summary>
	public virtual IEnumerator HitTrigger(Vector3 position, float damage, int slices = 5) {
		if (dest && gameObject) {
			if (!dest.dead) {
				StartCoroutine(FlashHit());
			}
			if (hitAnimations > 0) {
				float sliceSize = 1f / slices;
				if ((int)(lastHP/dest.FullHP/sliceSize) > (int)(dest.HP / dest.FullHP / sliceSize)) {
					animator.SetTrigger("Hit");
				}
			}
			lastHP = dest.HP;
		}
		yield break;
	}

	/// <summary>
	/// If dest is not yet dead, applies FullHP damage through dest and exits; the animation and
	/// removal run only on a call made once dest reports dead.
	/// </summary>
	public virtual IEnumerator Dead(float time) {
		if (!dest.dead) {
			dest.TakeDamage(null, dest.FullHP, null);
			yield break;
		}
		if (deadAnimations > 0) {
			animator.SetInteger("Dead", UnityEngine.Random.Range(1, deadAnimations + 1));
		}
		yield return new WaitForSeconds(time);
		// A non-host destroys at once. A host with a NetworkGame deactivates the object and
		// destroys it after 1 second; otherwise the host destroys at once.
		if (!NetworkPlayer.IsHost) Destroy(gameObject);
		else
		if (NetworkGame.instance) {
			gameObject.SetActive(false);
			Destroy(gameObject, 1f);
		} else {
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Turns around the vertical axis with Slerp factor deltaTime*RotateSpeed; at 60 fps and speed
	/// 2, each frame covers about 3% of the remaining angle. It runs until target is destroyed.
	/// </summary>
	public virtual IEnumerator LookAt(Transform target) {
		while (target != null) {
			Vector3 pos = transform.position;
			Vector3 camPos = target.position;
			camPos.y = pos.y;

			Quaternion rotation = Quaternion.LookRotation(camPos - pos);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
			yield return null;
		}
	}

	/// <summary>
	/// A Slerp factor of 1 snaps to face target every frame. The loop never ends on its own, so the
	/// caller must stop it.
	/// </summary>
	public IEnumerator RotateTo(Transform target) {
		while (true) {
			Vector3 pos = transform.position;
			Vector3 camPos = target.position;
			camPos.y = pos.y;
			Quaternion rotation = Quaternion.LookRotation(camPos - pos);

			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, 1);
			yield return null;
		}
	}

	/// <summary>
	/// Compares only the flattened yaw toward target with the current rotation, in degrees.
	/// </summary>
	public virtual bool IsLookingAt(Transform target, float angle = 4) {
		var cur = base.transform.position;
		var t2 = target.position;
		t2.y = cur.y;
		Quaternion tr = Quaternion.LookRotation(t2 - cur);
		return Quaternion.Angle(tr, base.transform.rotation) < angle;
	}

	/// <summary>
	/// Never ends on its own. SmartMove pairs it with MovementTo through ai.While.
	/// </summary>
	public virtual IEnumerator LookAt(Vector3 target) {
		yield return null;
		while (true) {
			Vector3 pos = transform.position;
			Vector3 camPos = target;
			camPos.y = pos.y;

			Quaternion rotation = Quaternion.LookRotation(camPos - pos);
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * RotateSpeed);
			yield return null;
		}
	}

	/// <summary>
	/// One frame's turn toward target, flattened to the current height.
	/// </summary>
	public void LookAtStep(Vector3 target) {
		var from = base.transform.position;
		var to = target;
		to.y = from.y;
		Quaternion tr = Quaternion.LookRotation(to - from);
		base.transform.rotation = Quaternion.Slerp(
			base.transform.rotation,
			tr,
			Time.deltaTime * RotateSpeed);
	}

	/// <summary>
	/// Particle renderers only stop emitting. Other renderers switch to Transparent/Specular, are
	/// forced to alpha 1 and tween to alpha 0 over time minus 0.1 seconds, so the tween ends before
	/// the wait does.
	/// </summary>
	public IEnumerator FadeOut(Renderer rndr, float time) {
		rndr.enabled = true;
		if (rndr is ParticleSystemRenderer) {
			rndr.GetComponent<ParticleSystem>().Stop();
			yield return new WaitForSeconds(time);
		} else {
			rndr.enabled = true;
			var oldShader = rndr.material.shader;
			rndr.material.shader = ShaderCache.Find("Transparent/Specular");
			var c = rndr.material.color;
			c.a = 1;
			rndr.material.color = c;
			c.a = 0;
			iTween.ColorTo(rndr.gameObject, c, time - 0.1f);
			yield return new WaitForSeconds(time);
		}
	}

	public IEnumerator FadeOut(float time) {
		foreach (var item in renderers) {
			item.enabled = true;
			if (item is ParticleSystemRenderer) {
				item.GetComponent<ParticleSystem>().Stop();
			} else {
				item.enabled = true;
				var oldShader = item.material.shader;
				item.material.shader = ShaderCache.Find("Transparent/Specular");
				var c = item.material.color;
				c.a = 1;
				item.material.color = c;
				c.a = 0;
				iTween.ColorTo(item.gameObject, c, time - 0.1f);
			}
		}
		yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// Builds a GridEffectNew from the GridOut resource with times divided by speed, so speed 2
	/// halves them. It stops iTween on this object, starts the effect and waits its total time.
	/// Outside arcade mode it then spawns the prefab's effect at animatorRoot.
	/// </summary>
	public IEnumerator GridOut(float speed = 1, bool sound = true) {
		if (griddingOut) yield break;
		var prefab = (Resources.Load("GridOut") as GameObject).GetComponent<GridOutEffect>();
		GridEffectNew effect = gameObject.AddComponent<GridEffectNew>();
		GameObject deadPref = null;
		if (!GameManager.Instance.IsArcade) {
			deadPref = prefab.Effect;
		}
		effect.Reverse = true;
		effect.material = (Resources.Load("GridOutMat") as Material);
		effect.GridOutTime = prefab.GridOutTime * 1 / speed;
		effect.GridInTime = prefab.GridInTime * 1 / speed;
		if (sound) effect.Sound = prefab.Sound;
		if (gameObject) iTween.Stop(gameObject); // stop all animation
		float sTime = 0;
		effect.StartGrinIn(ref sTime);
		griddingOut = true;
		yield return new WaitForSeconds(effect.TotalTime());
		if (deadPref) Instantiate(deadPref, animatorRoot.position, Quaternion.identity);
	}

	/// <summary>
	/// Same sequence as GridOut, using the red prefab's material and also scaling its delay by
	/// speed.
	/// </summary>
	public IEnumerator GridOutRed(float speed = 1, bool sound = true) {
		if (griddingOut) yield break;
		var prefab = (Resources.Load("GridOutRed") as GameObject).GetComponent<GridOutEffect>();
		GridEffectNew effect = gameObject.AddComponent<GridEffectNew>();
		GameObject deadPref = null;
		if (!GameManager.Instance.IsArcade) {
			deadPref = prefab.Effect;
		}
		effect.Reverse = true;
		effect.material = prefab.GridOutMaterial;
		effect.GridOutTime = prefab.GridOutTime * 1 / speed;
		effect.GridInTime = prefab.GridInTime * 1 / speed;
		effect.Delay = prefab.GridDelay * 1 / speed;
		if (sound) effect.Sound = prefab.Sound;
		if (gameObject) iTween.Stop(gameObject); // stop all animation
		float sTime = 0;
		effect.StartGrinIn(ref sTime);
		griddingOut = true;
		yield return new WaitForSeconds(effect.TotalTime());
		if (deadPref) Instantiate(deadPref, animatorRoot.position, Quaternion.identity);
	}

	/// <summary>
	/// Makes material 0 opaque and every other material fully transparent, waits 1 second, then
	/// raises the other materials' alpha linearly by t/time.
	/// </summary>
	public IEnumerator GridInOld(float time) {
		yield return null;
		foreach (var item in renderers) {
			item.enabled = true;
			for (int j = 1; j < item.materials.Length; j++) {
				Material mat = item.materials[j];
				Color col = mat.MainColor("_Color");
				col.a = 0;
				mat.SetMainColor(col, "_Color");
				item.materials[j] = mat;
			}
			Material mat2 = item.materials[0];
			Color c = mat2.color;
			c.a = 1;
			mat2.color = c;
			item.materials[0] = mat2;
		}
		yield return new WaitForSeconds(1);
		float t = 0;
		while (t < time) {
			if (t > time) t = time;
			foreach (var item in renderers) {
				for (int j = 1; j < item.materials.Length; j++) {
					Material mat = item.materials[j];
					Color col = mat.MainColor("_Color");
					col.a = Mathf.Lerp(0, 1, t / time);
					mat.SetMainColor(col, "_Color");
					item.materials[j] = mat;
				}
			}
			t += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Non-particle renderers start at alpha 0 under Transparent/Specular and tween to alpha 1.
	/// backShader goes to DelayAction with time to put the old shader back. Particle renderers stay
	/// hidden and stopped until the wait ends, then play.
	/// </summary>
	public IEnumerator FadeIn(float time) {
		yield return null;
		foreach (var item in renderers) {
			if (item) {
				item.enabled = true;
				if (item is ParticleSystemRenderer) {
					item.enabled = false;
					item.GetComponent<ParticleSystem>().Stop();
				} else {
					item.enabled = true;
					Shader oldShader = item.material.shader;
					item.material.shader = ShaderCache.Find("Transparent/Specular");
					Color c = item.material.color;
					c.a = 0;
					item.material.color = c;
					c.a = 1;
					iTween.ColorTo(item.gameObject, c, time - 0.1f);
					this.DelayAction(time, backShader(item, oldShader));
				}
			}
		}
		yield return new WaitForSeconds(time);
		foreach (var item in renderers) {
			if (item is ParticleSystemRenderer) {
				item.GetComponent<ParticleSystem>().Play();
				item.enabled = true;
			}
		}
	}


	/// <summary>
	/// Captures the renderer and shader so the callback can restore that shader later.
	/// </summary>
	public Action backShader(Renderer rndr, Shader oldShader) {
		return delegate {
			rndr.material.shader = oldShader;
		};
	}

	/// <summary>
	/// Wraps the creature in a temporary scaler under the same parent at local origin, scaled to
	/// 0.001. The creature's own local scale and position are reapplied inside it, so it grows from
	/// the parent's origin as the scaler tweens to 1. It is then reparented back and the scaler
	/// destroyed.
	/// </summary>
	public IEnumerator ScaleIn(float time) {
		yield return null;
		foreach (var item in renderers) {
			if (item) {
				item.enabled = true;
			}
		}
		var cont = new GameObject("scaler");
		cont.transform.parent = transform.parent;
		cont.transform.localScale = Vector3.one * 0.001f;
		cont.transform.localPosition = Vector3.zero;
		cont.transform.localRotation = Quaternion.identity;
		Vector3 sc = transform.localScale;
		Vector3 pos = transform.localPosition;
		transform.parent = cont.transform;
		transform.localScale = sc;
		transform.localPosition = pos;
		TweenScale.Begin(cont, time, Vector3.one);
		yield return new WaitForSeconds(time);
		transform.parent = cont.transform.parent;
		Destroy(cont);
	}

	private void UNetVersion() {}

	public override bool OnSerialize(NetworkWriter writer, bool forceAll)
	{
		bool dummy=default(bool);
		return dummy;
	}

	public override void OnDeserialize(NetworkReader reader, bool initialState)
	{
	}
}
