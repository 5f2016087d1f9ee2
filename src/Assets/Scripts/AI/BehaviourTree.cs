using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// A queue of coroutine commands stepped by hand: each Tick resumes the innermost running routine once. A yielded
// IEnumerator is pushed and starts on the next Tick; when a routine ends its parent resumes in the same Tick;
// engine yield instructions (WaitForSeconds, Coroutine, WWW ...) are awaited through a coroutine on the owner.
// Commands run one after another. (Self-test: TestAI in ThrowTest.cs.)
public class BehaviourTree {
	class Awaiter {
		public bool done;
	}

	readonly MonoBehaviour owner;
	readonly List<IEnumerator> commands = new List<IEnumerator>();
	readonly Stack<IEnumerator> running = new Stack<IEnumerator>();
	Awaiter awaiting;
	int clears;

	public BehaviourTree(MonoBehaviour owner) {
		this.owner = owner;
	}

	// Queued commands, the running one included.
	public int Count {
		get { return commands.Count; }
	}

	public void Add(IEnumerator command) {
		commands.Add(command);
	}

	public void Clear() {
		commands.Clear();
		running.Clear();
		awaiting = null;
		clears++;
	}

	// One step; false once nothing is left to run.
	public bool Tick() {
		if (awaiting != null) {
			if (!awaiting.done) {
				return true;
			}
			awaiting = null;
		}
		while (true) {
			if (running.Count == 0) {
				if (commands.Count == 0) {
					return false;
				}
				running.Push(commands[0]);
			}
			IEnumerator routine = running.Peek();
			int before = clears;
			bool alive = routine.MoveNext();
			if (clears != before) {
				// the routine cleared the queue (and maybe queued new commands): what it yielded is dropped
				return true;
			}
			if (!alive) {
				running.Pop();
				if (running.Count == 0) {
					commands.RemoveAt(0);
				}
				continue;
			}
			object yielded = routine.Current;
			if (yielded is IEnumerator) {
				running.Push((IEnumerator)yielded);
			} else if (yielded is YieldInstruction || yielded is CustomYieldInstruction) {
				awaiting = new Awaiter();
				owner.StartCoroutine(Await(yielded, awaiting));
			}
			return true;
		}
	}

	static IEnumerator Await(object instruction, Awaiter awaiter) {
		yield return instruction;
		awaiter.done = true;
	}
}
