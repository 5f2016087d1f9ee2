// Stand-in for Unity Analytics: nothing is sent; events and the user id are recorded for the host and tests.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		// Host/test-facing: every custom event sent, in order, and the last user id set.
		public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();
		public static string UserId { get; private set; }

		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Hook()
		{
			EngineHost.WorldReset += () =>
			{
				Events.Clear();
				UserId = null;
			};
		}

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
		}

		public static void SetUserId(string userId)
		{
			UserId = userId;
		}
	}
}
