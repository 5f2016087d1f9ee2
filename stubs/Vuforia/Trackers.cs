// Stand-in for the Vuforia AR SDK: trackers that start and stop, the tracker manager and the state manager.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public abstract class Tracker
	{
		public bool IsActive { get; private set; }

		public bool Start()
		{
			IsActive = true;
			return true;
		}

		public void Stop()
		{
			IsActive = false;
		}
	}

	public class ObjectTracker : Tracker
	{
	}

	public abstract class DeviceTracker : Tracker
	{
	}

	public class RotationalDeviceTracker : DeviceTracker
	{
		public enum MODEL_CORRECTION_MODE
		{
			NONE,
			HEAD,
			HANDHELD
		}
	}

	public class TrackerManager
	{
		internal static TrackerManager instance;
		readonly Dictionary<Type, Tracker> trackers = new Dictionary<Type, Tracker>();
		readonly StateManager state = new StateManager();

		public static TrackerManager Instance
		{
			get { return instance ?? (instance = new TrackerManager()); }
		}

		// One tracker of each kind, there once Vuforia is initialised (null before, as in Vuforia).
		public T GetTracker<T>() where T : Tracker
		{
			if (!VuforiaRuntime.Instance.HasInitialized)
			{
				return null;
			}
			Tracker t;
			if (!trackers.TryGetValue(typeof(T), out t))
			{
				trackers[typeof(T)] = t = Activator.CreateInstance<T>();
			}
			return (T)t;
		}

		public StateManager GetStateManager()
		{
			return state;
		}
	}

	public class StateManager
	{
		// Every trackable on an active object in the scene.
		public IEnumerable<TrackableBehaviour> GetTrackableBehaviours()
		{
			return UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>();
		}
	}
}
