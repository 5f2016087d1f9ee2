// Stand-in for UnityEngine's yield instructions, Coroutine and the scheduler that runs coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int framesLeft = 1;

		public bool isDone
		{
			get { return framesLeft <= 0; }
		}

		public float progress
		{
			get { return isDone ? 1f : 0.9f / (1 + framesLeft); }
		}

		internal AsyncOperation Track()
		{
			Coroutines.pending.Add(this);
			return this;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal int stepFrame;
		internal Phase phase;
		internal float until;
		internal Func<bool> ready;
	}

	internal enum Phase
	{
		Update,
		EndOfFrame,
		Fixed
	}

	internal static class Coroutines
	{
		internal class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float time, rate;
		}

		internal static readonly List<Coroutine> running = new List<Coroutine>();
		internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

		internal static void Clear()
		{
			running.Clear();
			invokes.Clear();
			pending.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner || !owner.attachedTo.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be startDone because the the game object '" + (owner ? owner.name : "") + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running.FindAll(c => c.owner == (object)owner && match(c)))
			{
				c.done = true;
			}
			running.RemoveAll(c => c.done);
		}

		static void Step(Coroutine c)
		{
			c.stepFrame = Time.frameCount;
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
					c.stack.Clear();
				}
				if (c.done)
				{
					return;
				}
				if (!more)
				{
					if (c.stack.Count > 0)
					{
						c.stack.Pop();
					}
					if (c.stack.Count == 0)
					{
						c.done = true;
						running.Remove(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				c.phase = Phase.Update;
				c.ready = null;
				c.until = float.NegativeInfinity;
				switch (y)
				{
					case CustomYieldInstruction custom:
						c.ready = () => !custom.keepWaiting;
						break;
					case WaitForSeconds w:
						c.until = Time.time + w.seconds;
						break;
					case WaitForEndOfFrame _:
						c.phase = Phase.EndOfFrame;
						break;
					case WaitForFixedUpdate _:
						c.phase = Phase.Fixed;
						break;
					case Coroutine other:
						c.ready = () => other.done;
						break;
					case AsyncOperation op:
						c.ready = () => op.isDone;
						break;
					case IEnumerator nested:
						c.stack.Push(nested);
						continue;
				}
				return;
			}
		}

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || c.phase != phase || (phase == Phase.Update && (c.stepFrame == Time.frameCount || Time.time < c.until)))
				{
					continue;
				}
				bool ready;
				try
				{
					ready = c.ready == null || c.ready();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					ready = true;
				}
				if (ready)
				{
					Step(c);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, rate = rate });
		}

		internal static void RunInvokes()
		{
			foreach (InvokeEntry i in invokes.ToArray())
			{
				if (!i.owner)
				{
					invokes.Remove(i);
					continue;
				}
				if (Time.time < i.time || !invokes.Contains(i))
				{
					continue;
				}
				if (i.rate > 0f)
				{
					i.time += i.rate;
				}
				else
				{
					invokes.Remove(i);
				}
				Engine.Send(i.owner, i.method, null);
			}
		}

		internal static void TickOperations()
		{
			foreach (AsyncOperation op in pending.ToArray())
			{
				if (--op.framesLeft <= 0)
				{
					pending.Remove(op);
				}
			}
		}
	}
}
