using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Base of the enemies' and support units' AIs: a queue of coroutine commands run one after another and stepped by
// Tick (from Update), the combinators that build commands (While, Parallel, Sequence, FirstEnded, Wait ...), the
// creature's state and its target.
public class AI : MonoBehaviour {
	public EntityState state;
	public bool autoAttack;
	// Speed factor: the queue is stepped timeScale times a frame (Wait keeps game time, GladiatorAI divides by it).
	public float timeScale = 1f;
	public System.Random random;

	public Vector3 target;
	public Vector3 targetPoint;
	public Vector3 center;
	// What the AI took cover behind or raised, found or made at run time.
	[HideInInspector]
	public GameObject rock, shield;
	public GameObject shieldPrefab;
	public GameObject Particle;
	public List<Vector3> Points = new List<Vector3>(), DrawPoints = new List<Vector3>();
	public IEnumerator<Vector3> bezier;
	public Vector3[] lst;

	// Fields of single subclasses (which are not partial): SmallMechAI, MechTwinAI, RobotGemAI, TreasureAI,
	// SuicideAI, GremlinAI, SupportAI.
	public GameObject Thruster;
	public GameObject[] thrusters;
	public GameObject particle, puffParticle, PuffParticle, flyParticle;
	public Vector3 lastHole;
	public GameObject ScanLine;

	// Older names of the state of an AI not yet started (both callers clear the queue of a unit that is already busy
	// when it is called in: ChopperAI state != State.Default, SupportAI state != States.Idle).
	public static class State {
		public const EntityState Default = EntityState.Null;
	}

	public static class States {
		public const EntityState Idle = EntityState.Null;
	}

	Creature _creature;
	BehaviourTree commands, wakingTree;
	Targetable targetable;
	float steps;

	// The Creature on this object (GladiatorAI reads it before calling base.Awake).
	public Creature creature {
		get {
			if (!_creature) {
				_creature = GetComponent<Creature>();
			}
			return _creature;
		}
		set { _creature = value; }
	}

	BehaviourTree Commands {
		get { return commands ?? (commands = new BehaviourTree(this)); }
	}

	BehaviourTree Waking {
		get { return wakingTree ?? (wakingTree = new BehaviourTree(this)); }
	}

	// Called again by subclasses to re-initialise ("ClearAndStop(); Awake();" in their Start). A creature starts asleep
	// (Creature.Start disables it) and nothing else wakes one that a chapter spawns: the queue is emptied and the AI
	// wakes its creature alongside it, in state Starting, then Idle. The wake-up does not hold the queue: some never end
	// (Goblin and KMummy keep turning to the stage). GolemAI and GolemBossAI clear it in Start and wake their creature
	// their own way.
	public virtual void Awake() {
		if (creature && !creature.ai) {
			creature.ai = this;
		}
		if (random == null) {
			random = new System.Random(Random.Range(int.MinValue, int.MaxValue));
		}
		ClearAndStop();
		if (creature) {
			Waking.Add(Sequence(SetState(EntityState.Starting), WakeUp(), SetState(EntityState.Idle)));
		}
	}

	IEnumerator WakeUp() {
		yield return creature.WakeUp(0f, 0f);
	}

	public virtual void Update() {
		Tick();
	}

	public void OnDestroy() {
		ClearAndStop();
	}

	public void Tick() {
		for (steps += timeScale; steps >= 1f; steps--) {
			Waking.Tick();
			Commands.Tick();
		}
	}

	// Whether the steering (FixedUpdate) part may run: alive and the board in view.
	public bool CanTick() {
		return creature && !creature.dest.dead && GameManager.Tracked();
	}

	// Queues a command after the others. The callers pass false or nothing as the second argument (none passes true,
	// and nothing reads it back), so only its false case is used: a plain queued command.
	public void Add(IEnumerator command, bool flag = false) {
		Commands.Add(command);
	}

	public int CommandsCount() {
		return Commands.Count;
	}

	// Drops the queued commands and stops the running one (and the wake-up).
	public void ClearAndStop() {
		Commands.Clear();
		Waking.Clear();
	}

	BehaviourTree Run(IEnumerator routine) {
		BehaviourTree tree = new BehaviourTree(this);
		tree.Add(routine);
		return tree;
	}

	// Runs side alongside main; ends when main ends.
	public IEnumerator While(IEnumerator main, IEnumerator side) {
		BehaviourTree m = Run(main), s = Run(side);
		while (m.Tick()) {
			s.Tick();
			yield return null;
		}
	}

	// Runs all together; ends when all have ended.
	public IEnumerator Parallel(params IEnumerator[] routines) {
		List<BehaviourTree> trees = new List<BehaviourTree>();
		foreach (IEnumerator r in routines) {
			trees.Add(Run(r));
		}
		while (true) {
			bool any = false;
			foreach (BehaviourTree t in trees) {
				any |= t.Tick();
			}
			if (!any) {
				yield break;
			}
			yield return null;
		}
	}

	// Runs all together; ends as soon as one of them ends.
	public IEnumerator FirstEnded(params IEnumerator[] routines) {
		List<BehaviourTree> trees = new List<BehaviourTree>();
		foreach (IEnumerator r in routines) {
			trees.Add(Run(r));
		}
		while (true) {
			foreach (BehaviourTree t in trees) {
				if (!t.Tick()) {
					yield break;
				}
			}
			yield return null;
		}
	}

	public IEnumerator Sequence(params IEnumerator[] routines) {
		foreach (IEnumerator r in routines) {
			yield return r;
		}
	}

	// Game time from the moment the command starts.
	public IEnumerator Wait(float seconds) {
		float end = Time.time + seconds;
		while (Time.time < end) {
			yield return null;
		}
	}

	// Counts only while the board is in view, like the support units' countdown.
	public IEnumerator WaitGameTime(float seconds) {
		while (seconds > 0) {
			if (GameManager.Tracked()) {
				seconds -= Time.deltaTime;
			}
			yield return null;
		}
	}

	// Waits for the next frame (a loop passing it runs at most once a frame, even when ticked from FixedUpdate).
	public IEnumerator FrameLock() {
		return NextFrame(Time.frameCount);
	}

	IEnumerator NextFrame(int frame) {
		while (Time.frameCount == frame) {
			yield return null;
		}
	}

	public IEnumerator SetState(EntityState newState) {
		state = newState;
		yield break;
	}

	// In a network game the host runs the AIs and clients get the transforms over the network: on a client this
	// command never ends, so what is queued after it runs on the host (or offline) only.
	public IEnumerator NetworkSync() {
		while (!NetworkPlayer.IsHost) {
			yield return null;
		}
	}

	// Stop / resume the network sync of the position while the creature plays a move of its own.
	public IEnumerator DisablePositionSync() {
		return PositionSync(false);
	}

	public IEnumerator EnablePositionSync() {
		return PositionSync(true);
	}

	IEnumerator PositionSync(bool on) {
		if (NetworkGame.instance) {
			foreach (NetworkInterpolatedTransform nit in GetComponents<NetworkInterpolatedTransform>()) {
				if (nit.SendPosition) {
					nit.enabled = on;
				}
			}
		}
		yield break;
	}

	// The current target, found again when it is gone or dead.
	public Targetable GetTargetable() {
		if (!targetable || !targetable.IsAlive()) {
			SetTarget(FindTarget());
		}
		return targetable;
	}

	public Transform GetTarget() {
		Targetable t = GetTargetable();
		return t ? t.GetTarget() : null;
	}

	public void SetTarget(Targetable newTarget) {
		if (newTarget != targetable) {
			Targetable old = targetable;
			targetable = newTarget;
			OnTargetChange(old, newTarget);
		}
	}

	// The nearest network player that can be targeted, or the local player.
	public virtual Targetable FindTarget() {
		NetworkPlayer best = null;
		if (NetworkGame.instance) {
			foreach (NetworkPlayer p in NetworkPlayer.players) {
				if (p && !p.untargetable && (!best || (p.transform.position - transform.position).sqrMagnitude < (best.transform.position - transform.position).sqrMagnitude)) {
					best = p;
				}
			}
		}
		if (best) {
			return Targetable.GetTargetable(best.gameObject, true);
		}
		return Player.Instance ? Targetable.GetTargetable(Player.Instance.gameObject, true) : null;
	}

	public virtual void OnTargetChange(Targetable oldTarget, Targetable newTarget) {
	}
}
