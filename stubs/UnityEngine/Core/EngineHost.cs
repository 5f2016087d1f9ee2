// Stand-in for the Unity player itself: the host-facing API that runs frames, resets the world and sets device state.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameStep = 1f / 60f;

		static string dataPath;

		public static string DataPath
		{
			get { return dataPath ?? (dataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-standin-data")); }
			set { dataPath = value; PlayerPrefs.Reload(); }
		}

		public static RuntimePlatform Platform { get; set; }
		public static NetworkReachability InternetReachability { get; set; }
		public static bool SupportsGyroscope { get; set; }
		public static int ScreenWidth { get; private set; }
		public static int ScreenHeight { get; private set; }
		public static string LastOpenedURL { get; internal set; }
		public static int VibrateCount { get; internal set; }
		public static bool QuitRequested { get; internal set; }
		public static bool LogToConsole { get; set; } = true;
		public static int ErrorCount { get; private set; }
		public static event Action<string, string> Logged;
		// Raised after each frame: the host runs another engine of the process (a second player's device) in step with it.
		public static event Action FrameDone;

		internal static event Action<float> FixedStep;
		internal static event Action Frame;
		internal static event Action WorldReset;

		static EngineHost()
		{
			Defaults();
		}

		static void Defaults()
		{
			Platform = RuntimePlatform.Android;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			SupportsGyroscope = false;
			ScreenWidth = 1280;
			ScreenHeight = 720;
			LastOpenedURL = null;
			VibrateCount = 0;
			QuitRequested = false;
			ErrorCount = 0;
		}

		public static int FrameCount
		{
			get { return Time.frameCount; }
		}

		public static string SceneName
		{
			get { return SceneManager.active; }
		}

		public static void Reset()
		{
			Engine.Reset();
			SceneManager.Clear();
			Resources.assets.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			Defaults();
			WorldReset?.Invoke();
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
			{
				Engine.RunFrame(FrameStep);
			}
		}

		public static void RunSeconds(float seconds)
		{
			RunFrames(Mathf.CeilToInt(seconds / FrameStep - 0.001f));
		}

		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			for (float t = 0f; !condition(); t += FrameStep)
			{
				if (t >= maxSeconds)
				{
					return false;
				}
				Engine.RunFrame(FrameStep);
			}
			return true;
		}

		public static void RegisterScene(string name, Action build)
		{
			SceneManager.Register(name, build);
		}

		public static void LoadScene(string name)
		{
			SceneManager.LoadNow(name, LoadSceneMode.Single);
		}

		// A prefab is kept as its GameObject, as Unity keeps it: Load(path) gives the object, Load(path, type) its component.
		public static void RegisterResource(string path, Object asset)
		{
			GameObject go = asset as GameObject ?? (asset as Component)?.gameObject;
			if (go != null)
			{
				MakePrefab(go);
			}
			Resources.assets[path.Replace('\\', '/').Trim('/')] = go != null ? go : asset;
		}

		public static GameObject MakePrefab(GameObject go)
		{
			go.transform.SetParent(null, true);
			go.offScene = true;
			Engine.RefreshTree(go);
			return go;
		}

		public static void Pause(bool paused)
		{
			Engine.SendToAll("OnApplicationPause", paused);
		}

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
			QuitRequested = true;
		}

		public static void SetKey(KeyCode key, bool pressed)
		{
			Input.Set("key:" + key, pressed);
		}

		public static void SetButton(string button, bool pressed)
		{
			Input.Set("button:" + button, pressed);
		}

		public static void SetAxis(string axis, float value)
		{
			Input.axes[axis] = value;
		}

		public static void SetJoysticks(params string[] names)
		{
			Input.joysticks = names;
		}

		public static void SetGyro(Quaternion attitude, Vector3 rotationRate, Vector3 gravity)
		{
			Input.gyro.attitude = attitude;
			Input.gyro.rotationRateUnbiased = rotationRate;
			Input.gyro.gravity = gravity;
		}

		public static void SetScreenSize(int width, int height)
		{
			ScreenWidth = width;
			ScreenHeight = height;
		}

		internal static void Write(string kind, string text)
		{
			bool error = kind == "Error" || kind == "Exception";
			if (error)
			{
				ErrorCount++;
				Console.Error.WriteLine(kind + ": " + text);
			}
			else if (LogToConsole)
			{
				Console.WriteLine(kind == "Log" ? text : kind + ": " + text);
			}
			Logged?.Invoke(kind, text);
		}

		internal static void SendToObject(GameObject go, string method, object arg)
		{
			Engine.SendToObject(go, method, arg);
		}

		internal static void RaiseFixedStep(float dt)
		{
			Guard(() => FixedStep?.Invoke(dt));
		}

		internal static void RaiseFrame()
		{
			Guard(() => Frame?.Invoke());
		}

		internal static void RaiseFrameDone()
		{
			FrameDone?.Invoke();
		}

		static void Guard(Action a)
		{
			try
			{
				a();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
