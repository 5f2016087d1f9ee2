// Stand-in for the Vuforia AR SDK: initialisation, the "Vuforia started" callbacks and the AR camera behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public class VuforiaRuntime
	{
		internal static VuforiaRuntime instance;

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.Frame += TrackableBehaviour.Poll;
			EngineHost.WorldReset += () =>
			{
				instance = null;
				VuforiaARController.instance = null;
				VuforiaBehaviour.on.Clear();
				VuforiaConfiguration.instance = null;
				TrackerManager.instance = null;
				CameraDevice.instance = null;
				VuforiaRenderer.instance = null;
				TrackableBehaviour.all.Clear();
			};
		}

		public static VuforiaRuntime Instance
		{
			get { return instance ?? (instance = new VuforiaRuntime()); }
		}

		public bool HasInitialized { get; private set; }

		public void InitVuforia()
		{
			HasInitialized = true;
			VuforiaARController.Instance.Refresh();
		}
	}

	// Vuforia has started while it is initialised and a VuforiaBehaviour is enabled on an active object; it
	// stops when none is. The started callbacks run each time it starts, and at once when registered while started.
	public class VuforiaARController
	{
		internal static VuforiaARController instance;
		readonly List<Action> started = new List<Action>();

		public static VuforiaARController Instance
		{
			get { return instance ?? (instance = new VuforiaARController()); }
		}

		public bool HasStarted { get; private set; }

		public void RegisterVuforiaStartedCallback(Action callback)
		{
			Refresh();
			started.Add(callback);
			if (HasStarted)
			{
				callback();
			}
		}

		internal void Refresh()
		{
			bool now = VuforiaRuntime.Instance.HasInitialized && VuforiaBehaviour.on.Count > 0;
			if (now != HasStarted)
			{
				HasStarted = now;
				if (now)
				{
					foreach (var c in started.ToArray())
					{
						c();
					}
				}
			}
		}
	}

	public class VuforiaBehaviour : MonoBehaviour
	{
		internal static readonly HashSet<VuforiaBehaviour> on = new HashSet<VuforiaBehaviour>();

		void OnEnable()
		{
			on.Add(this);
			VuforiaARController.Instance.Refresh();
		}

		void OnDisable()
		{
			on.Remove(this);
			VuforiaARController.Instance.Refresh();
		}
	}
}
