// Stand-in for the Vuforia AR SDK: trackables (image targets) whose status the host sets, with their event handlers.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public interface ITrackableEventHandler
	{
		void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
	}

	// The host (or a test) says what the camera sees with SetStatus: the board found (TRACKED) or lost (NOT_FOUND).
	// CurrentStatus follows it while the trackable is enabled on an active object; disabling it drops the status
	// to NO_POSE at once, and once enabled again it takes up what is seen at the end of the next frame, as the
	// real tracker finds a target again. Every change is passed to the registered handlers.
	public class TrackableBehaviour : MonoBehaviour
	{
		public enum Status
		{
			NOT_FOUND,
			UNKNOWN,
			UNDEFINED,
			DETECTED,
			TRACKED,
			EXTENDED_TRACKED,
			NO_POSE
		}

		internal static readonly List<TrackableBehaviour> all = new List<TrackableBehaviour>();
		readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
		Status seen = Status.NO_POSE;
		[SerializeField] string mTrackableName = "";

		// The target's name in its data set; settable by the host or a test (it comes with the target in Vuforia).
		public string TrackableName
		{
			get { return mTrackableName; }
			set { mTrackableName = value; }
		}
		public Status CurrentStatus { get; private set; } = Status.NO_POSE;

		public TrackableBehaviour()
		{
			all.Add(this);
		}

		public void RegisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
		{
			handlers.Add(trackableEventHandler);
		}

		public bool UnregisterTrackableEventHandler(ITrackableEventHandler trackableEventHandler)
		{
			return handlers.Remove(trackableEventHandler);
		}

		public void SetStatus(Status status)
		{
			seen = status;
			Change(isActiveAndEnabled ? seen : Status.NO_POSE);
		}

		void OnDisable()
		{
			Change(Status.NO_POSE);
		}

		internal static void Poll()
		{
			all.RemoveAll(t => t == null);
			foreach (var t in all.ToArray())
			{
				t.Change(t.isActiveAndEnabled ? t.seen : Status.NO_POSE);
			}
		}

		void Change(Status status)
		{
			if (status != CurrentStatus)
			{
				Status previous = CurrentStatus;
				CurrentStatus = status;
				foreach (var h in handlers.ToArray())
				{
					h.OnTrackableStateChanged(previous, status);
				}
			}
		}
	}

	public class DataSetTrackableBehaviour : TrackableBehaviour
	{
	}

	public class ImageTargetBehaviour : DataSetTrackableBehaviour
	{
		ImageTarget target;

		public ImageTarget ImageTarget
		{
			get { return target ?? (target = new ImageTarget()); }
		}
	}

	// Extended tracking is only recorded; the status stays what the host sets.
	public class ImageTarget
	{
		public bool ExtendedTracking { get; private set; }

		public bool StartExtendedTracking()
		{
			ExtendedTracking = true;
			return true;
		}

		public bool StopExtendedTracking()
		{
			ExtendedTracking = false;
			return true;
		}
	}
}
