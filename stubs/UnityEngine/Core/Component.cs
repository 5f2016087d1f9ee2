// Stand-in for UnityEngine's Component, Behaviour and ScriptableObject (lookups delegated to the GameObject).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject attachedTo;
		internal bool awakeDone, enableDone, startDone;

		public GameObject gameObject
		{
			get { return attachedTo; }
		}

		public Transform transform
		{
			get { return attachedTo.transform; }
		}

		internal override string GetName()
		{
			return attachedTo.name;
		}

		internal override void SetName(string value)
		{
			if (attachedTo != null)
			{
				attachedTo.name = value;
			}
		}

		internal virtual bool EnabledSelf
		{
			get { return true; }
		}

		public string tag
		{
			get { return attachedTo.tag; }
			set { attachedTo.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return attachedTo.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return attachedTo.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return attachedTo.GetComponent(type);
		}

		public T[] GetComponents<T>()
		{
			return attachedTo.GetComponents<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return attachedTo.GetComponentInChildren<T>(includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return attachedTo.GetComponentsInChildren<T>(includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return attachedTo.GetComponentInParent<T>();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			attachedTo.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			attachedTo.SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			attachedTo.BroadcastMessage(methodName, parameter, options);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			attachedTo.BroadcastMessage(methodName, null, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (value != enabledFlag)
				{
					enabledFlag = value;
					Engine.Refresh(this);
				}
			}
		}

		internal override bool EnabledSelf
		{
			get { return enabledFlag; }
		}

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && attachedTo.activeInHierarchy; }
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Cloner.InitSerialized(so, 0);
			Engine.Awaken(so);
			return so;
		}
	}
}
