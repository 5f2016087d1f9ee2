// Stand-in for UnityEngine.SceneManagement (scenes are builders registered by the host, loaded at the end of the frame).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	public static class SceneManager
	{
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();
		internal static string active = "";

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (scenes.FindIndex(s => s.Key == sceneName) < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
		}

		internal static void LoadScene(int index, LoadSceneMode mode)
		{
			if (index < 0 || index >= scenes.Count)
			{
				Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
				return;
			}
			LoadScene(scenes[index].Key, mode);
		}

		internal static void LoadPending()
		{
			while (pending.Count > 0)
			{
				KeyValuePair<string, LoadSceneMode> next = pending[0];
				pending.RemoveAt(0);
				LoadNow(next.Key, next.Value);
			}
		}

		internal static void LoadNow(string name, LoadSceneMode mode)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				Engine.DestroyScene();
				active = name;
			}
			try
			{
				scenes[index].Value();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static void Register(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		internal static void Clear()
		{
			scenes.Clear();
			pending.Clear();
			active = "";
		}
	}
}
