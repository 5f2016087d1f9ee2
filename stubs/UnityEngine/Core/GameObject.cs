// Stand-in for UnityEngine's GameObject (components, active state, tags, layers, lookups, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool offScene;
		internal bool keepOnLoad;
		readonly Transform tr;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		internal GameObject(string name, bool offScene)
		{
			this.name = name;
			this.offScene = offScene;
			tr = new Transform();
			Engine.Attach(this, tr);
			Engine.gameObjects.Add(this);
		}

		public Transform transform
		{
			get { return tr; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf
		{
			get { return activeSelfFlag; }
		}

		internal bool ActiveChain
		{
			get { return activeSelfFlag && (tr.parent == null || tr.parent.gameObject.ActiveChain); }
		}

		public bool activeInHierarchy
		{
			get { return !destroyed && ActiveChain && !tr.root.gameObject.offScene; }
		}

		public bool active
		{
			get { return activeSelf; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (value != activeSelfFlag)
			{
				activeSelfFlag = value;
				Engine.RefreshTree(this);
			}
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in req.types)
				{
					if (GetComponent(t) == null)
					{
						AddComponent(t);
					}
				}
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Cloner.InitSerialized(c, 0);
			Engine.Attach(this, c);
			Engine.Refresh(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			if (includeInactive || ActiveChain)
			{
				CollectChildren(found, includeInactive);
			}
			return found.ToArray();
		}

		void CollectChildren<T>(List<T> found, bool includeInactive)
		{
			found.AddRange(GetComponents<T>());
			foreach (Transform child in tr.children)
			{
				if (includeInactive || child.gameObject.activeSelfFlag)
				{
					child.gameObject.CollectChildren(found, includeInactive);
				}
			}
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = tr; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.ActiveChain)
				{
					return c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Engine.SendToObject(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			for (Transform t = tr; t != null; t = t.parent)
			{
				received |= Engine.SendToObject(t.gameObject, methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach (GameObject go in Engine.Tree(this))
			{
				if (go.activeInHierarchy)
				{
					received |= Engine.SendToObject(go, methodName, parameter);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
			}
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.gameObjects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.gameObjects.Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
