// The start's scene builders: engine scenes are not shipped, so each scene the game loads is built here from the game's own classes.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Video;

public static class Scenes
{
	public static float SplashDuration = 2f;

	// Registers every scene the game loads by name.
	public static void Register()
	{
		EngineHost.RegisterScene("Splash", Splash);
		EngineHost.RegisterScene("LogoVid", LogoVid);
		EngineHost.RegisterScene("Loading", MainScene);
		EngineHost.RegisterScene("Menu", MainScene);
		EngineHost.RegisterScene("SceneLoader", () => new GameObject("SceneLoader").AddComponent<SceneLoader>());
	}

	static void Splash()
	{
		new GameObject("Splash").AddComponent<global::Splash>().Duration = SplashDuration;
	}

	static void LogoVid()
	{
		GameObject go = new GameObject("PromoVid");
		go.SetActive(false);
		go.AddComponent<PromoVid>().movie = go.AddComponent<VideoPlayer>();
		go.SetActive(true);
	}

	// The game's main scene ("Loading", reloaded as "Menu"): its managers, cameras, board and GUI root.
	static void MainScene()
	{
		foreach (string name in new[] { "GameManager", "GUIManager", "ServerAPI", "PoolManager", "Player", "Board" })
		{
			Type type = GameType(name);
			if (type == null)
			{
				Console.WriteLine("[host] " + name + " is not in the build yet");
				continue;
			}
			new GameObject(name).AddComponent(type);
		}
	}

	public static Type GameType(string name)
	{
		return typeof(Splash).Assembly.GetType(name);
	}
}
