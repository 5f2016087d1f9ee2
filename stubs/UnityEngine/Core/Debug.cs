// Stand-in for UnityEngine's Debug (messages printed to the console; lines are not drawn).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message, Object context = null)
		{
			EngineHost.Write("Log", message?.ToString() ?? "Null");
		}

		public static void LogWarning(object message, Object context = null)
		{
			EngineHost.Write("Warning", message?.ToString() ?? "Null");
		}

		public static void LogError(object message, Object context = null)
		{
			EngineHost.Write("Error", message?.ToString() ?? "Null");
		}

		public static void LogException(Exception exception, Object context = null)
		{
			EngineHost.Write("Exception", exception.ToString());
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true)
		{
		}
	}
}
