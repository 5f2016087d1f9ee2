// Stand-in for UnityEngine's Application, Screen, SystemInfo, QualitySettings and Handheld (device state set by the host).
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer,
		OSXPlayer,
		LinuxPlayer,
		Android,
		IPhonePlayer
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get { return EngineHost.Platform; }
		}

		public static NetworkReachability internetReachability
		{
			get { return EngineHost.InternetReachability; }
		}

		public static string persistentDataPath
		{
			get { return System.IO.Directory.CreateDirectory(EngineHost.DataPath).FullName; }
		}

		public static string streamingAssetsPath
		{
			get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
		}

		public static void OpenURL(string url)
		{
			EngineHost.LastOpenedURL = url;
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}

		public static void LoadLevel(int index)
		{
			SceneManager.LoadScene(index, LoadSceneMode.Single);
		}

		public static void LoadLevelAdditive(string name)
		{
			SceneManager.LoadScene(name, LoadSceneMode.Additive);
		}
	}

	public static class Screen
	{
		public static int width
		{
			get { return EngineHost.ScreenWidth; }
		}

		public static int height
		{
			get { return EngineHost.ScreenHeight; }
		}

		public static float dpi
		{
			get { return 160f; }
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static bool supportsGyroscope
		{
			get { return EngineHost.SupportsGyroscope; }
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	public static class Handheld
	{
		public static void Vibrate()
		{
			EngineHost.VibrateCount++;
		}
	}
}
