// Stand-in for UnityEngine's Time (time advanced by the engine's fixed frame step, scaled by timeScale).
namespace UnityEngine
{
	public static class Time
	{
		static float frameDelta, frameTime, unscaledDelta, unscaledNow;
		internal static float fixedTime;
		internal static bool inFixed;

		public static float deltaTime
		{
			get { return inFixed ? fixedDeltaTime : frameDelta; }
		}

		public static float time
		{
			get { return inFixed ? fixedTime : frameTime; }
		}

		public static float timeScale { get; set; } = 1f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float unscaledDeltaTime
		{
			get { return unscaledDelta; }
		}

		public static float unscaledTime
		{
			get { return unscaledNow; }
		}

		public static float realtimeSinceStartup
		{
			get { return unscaledNow; }
		}

		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDelta = step;
			unscaledNow += step;
			frameDelta = step * timeScale;
			frameTime += frameDelta;
		}

		internal static void Reset()
		{
			frameDelta = frameTime = unscaledDelta = unscaledNow = fixedTime = 0f;
			frameCount = 0;
			inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
