// Stand-in for the Unity engine's player loop: object registry, lifecycle messages by reflection, destruction and frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<Component> live = new List<Component>();
		static readonly List<Component> startQueue = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), Message> messages = new Dictionary<(Type, string), Message>();

		class Message
		{
			public MethodInfo method;
			public Type param;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.attachedTo = go;
			go.components.Add(c);
			live.Add(c);
		}

		internal static List<GameObject> Tree(GameObject root)
		{
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
			{
				foreach (Transform child in list[i].transform.children)
				{
					list.Add(child.gameObject);
				}
			}
			return list;
		}

		internal static void RefreshTree(GameObject root)
		{
			foreach (GameObject go in Tree(root))
			{
				foreach (Component c in go.components.ToArray())
				{
					Refresh(c);
				}
			}
		}

		internal static void Refresh(Component c)
		{
			if (c.destroyed)
			{
				return;
			}
			bool active = c.attachedTo.activeInHierarchy;
			if (active && !c.awakeDone)
			{
				c.awakeDone = true;
				Send(c, "Awake", null);
				active = c.attachedTo.activeInHierarchy;
			}
			bool on = active && c.EnabledSelf && !c.destroyed;
			if (on && !c.enableDone)
			{
				c.enableDone = true;
				if (!c.startDone && !startQueue.Contains(c))
				{
					startQueue.Add(c);
				}
				Send(c, "OnEnable", null);
			}
			else if (!on && c.enableDone)
			{
				c.enableDone = false;
				Send(c, "OnDisable", null);
			}
			if (!active && c is MonoBehaviour mb)
			{
				Coroutines.Stop(mb, r => true);
			}
		}

		internal static void Awaken(Object asset)
		{
			Send(asset, "Awake", null);
			Send(asset, "OnEnable", null);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			return Find(type, name)?.method;
		}

		static Message Find(Type type, string name)
		{
			if (messages.TryGetValue((type, name), out Message found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name == name && ps.Length <= 1 && !m.IsGenericMethodDefinition)
					{
						found = new Message { method = m, param = ps.Length == 0 ? null : ps[0].ParameterType };
						break;
					}
				}
			}
			messages[(type, name)] = found;
			return found;
		}

		internal static bool Send(Object target, string name, object arg)
		{
			Message msg = Find(target.GetType(), name);
			if (msg == null)
			{
				return false;
			}
			try
			{
				object[] args = msg.param == null ? null : new[] { arg ?? (msg.param.IsValueType ? Activator.CreateInstance(msg.param) : null) };
				if (msg.method.Invoke(target, args) is IEnumerator routine && target is MonoBehaviour mb)
				{
					mb.StartCoroutine(routine);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return true;
		}

		internal static bool SendToObject(GameObject go, string method, object arg)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!c.destroyed)
				{
					received |= Send(c, method, arg);
				}
			}
			return received;
		}

		internal static void SendToAll(string method, object arg)
		{
			foreach (Component c in live.ToArray())
			{
				if (!c.destroyed && c.awakeDone && c.attachedTo.activeInHierarchy)
				{
					Send(c, method, arg);
				}
			}
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				Component[] batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (Component c in batch)
				{
					if (!c.startDone && c.enableDone && !c.destroyed)
					{
						c.startDone = true;
						Send(c, "Start", null);
					}
				}
			}
		}

		static void Broadcast(string method)
		{
			foreach (Component c in live.ToArray())
			{
				if (c.startDone && c.enableDone && !c.destroyed)
				{
					Send(c, method, null);
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			if (!obj)
			{
				return;
			}
			if (delay > 0f)
			{
				timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
			else if (!destroyQueue.Contains(obj))
			{
				destroyQueue.Add(obj);
			}
		}

		static void FlushDestroys()
		{
			foreach (KeyValuePair<Object, float> d in timedDestroys.ToArray())
			{
				if (d.Value <= Time.time)
				{
					timedDestroys.Remove(d);
					QueueDestroy(d.Key, 0f);
				}
			}
			for (int pass = 0; destroyQueue.Count > 0 && pass < 100; pass++)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch)
				{
					DestroyNow(o);
				}
			}
			live.RemoveAll(c => c.destroyed);
			gameObjects.RemoveAll(g => g.destroyed);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj)
			{
				return;
			}
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			GameObject owner = obj as GameObject ?? (obj as Component)?.gameObject;
			if (owner != null && owner.transform.root.gameObject.offScene)
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			var comps = new List<Component>();
			if (obj is GameObject go)
			{
				List<GameObject> tree = Tree(go);
				tree.ForEach(g => comps.AddRange(g.components));
				Disable(comps);
				tree.ForEach(g => g.destroyed = true);
				go.transform.parentTr?.children.Remove(go.transform);
			}
			else if (obj is Component c)
			{
				comps.Add(c);
				Disable(comps);
				c.attachedTo.components.Remove(c);
			}
			foreach (Component c in comps)
			{
				c.destroyed = true;
				if (c is MonoBehaviour mb)
				{
					Coroutines.Stop(mb, r => true);
					mb.CancelInvoke();
				}
			}
			obj.destroyed = true;
		}

		static void Disable(List<Component> comps)
		{
			foreach (Component c in comps)
			{
				if (c.enableDone)
				{
					c.enableDone = false;
					Send(c, "OnDisable", null);
				}
			}
			foreach (Component c in comps)
			{
				if (c.awakeDone)
				{
					Send(c, "OnDestroy", null);
				}
			}
		}

		internal static void DestroyScene()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.keepOnLoad && !go.offScene)
				{
					DestroyNow(go);
				}
			}
			FlushDestroys();
		}

		internal static void RunFrame(float step)
		{
			Time.Advance(step);
			Input.BeginFrame();
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time && Time.fixedDeltaTime > 0f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				Broadcast("FixedUpdate");
				EngineHost.RaiseFixedStep(Time.fixedDeltaTime);
				Coroutines.Resume(Phase.Fixed);
				Time.inFixed = false;
			}
			RunStarts();
			Broadcast("Update");
			Coroutines.RunInvokes();
			Coroutines.Resume(Phase.Update);
			Coroutines.TickOperations();
			Broadcast("LateUpdate");
			Camera.RenderAll();
			EngineHost.RaiseFrame();
			Broadcast("OnGUI");
			Coroutines.Resume(Phase.EndOfFrame);
			FlushDestroys();
			SceneManagement.SceneManager.LoadPending();
			EngineHost.RaiseFrameDone();
		}

		internal static void Reset()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.transform.parent == null && !go.offScene)
				{
					DestroyNow(go);
				}
			}
			foreach (GameObject go in gameObjects)
			{
				go.destroyed = true;
				go.components.ForEach(c => c.destroyed = true);
			}
			gameObjects.Clear();
			live.Clear();
			startQueue.Clear();
			destroyQueue.Clear();
			timedDestroys.Clear();
			Coroutines.Clear();
		}
	}
}
