// The start's scene builders: engine scenes and prefabs are not shipped, so each scene the game loads and each prefab the boot loads from Resources is built here from the game's own classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Video;
using Vuforia;
using static Prefabs;

public static class Scenes
{
	public static float SplashDuration = 2f;

	// Registers every scene the game loads by name, and the prefabs of the Resources folder the boot reads.
	public static void Register()
	{
		EngineHost.RegisterScene("Splash", Splash);
		EngineHost.RegisterScene("LogoVid", LogoVid);
		EngineHost.RegisterScene("Loading", MainScene);
		EngineHost.RegisterScene("Menu", MainScene);
		EngineHost.RegisterScene("SceneLoader", () => new GameObject("SceneLoader").AddComponent<SceneLoader>());
		Stages.Register();
		Weapons.Register();
		Supports.Register();
		Windows.Register();
		StageWindows.Register();
		ArcadeMode.Register();
		Effects.Register();
		Unfinished.Register();
		Multiplayer.Register();
		Creatures.Register();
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

	// The game's main scene ("Loading", reloaded as "Menu"). Every object is wired while inactive and then switched
	// on, as a loaded scene is: the serialized fields are set before the first Awake.
	static void MainScene()
	{
		var roots = new List<GameObject>();
		GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			return go;
		}

		GameObject ar = Root("ARCamera");
		ar.tag = "MainCamera";
		Camera arCamera = ar.AddComponent<Camera>();
		GameObject vr = Root("VRCamera");
		Camera vrCamera = vr.AddComponent<Camera>();
		GameObject light = Root("Directional Light");

		GameObject uiRoot = Root("UI Root");
		uiRoot.AddComponent<UIRoot>();
		Camera guiCamera = Add<Camera>("GUICamera", uiRoot);
		guiCamera.orthographic = true;
		guiCamera.orthographicSize = 1f;
		guiCamera.gameObject.AddComponent<UICamera>();
		GameObject center = Child("GUICameraCenter", uiRoot);
		center.AddComponent<Camera>();
		center.AddComponent<UICamera>();
		center.SetActive(false);
		GameObject gui = Child("GUI", uiRoot);
		gui.AddComponent<UIPanel>();
		GameObject blur = Child("Blur", uiRoot);
		blur.AddComponent<UIPanel>().alpha = 0f;
		InfoBox info = Add<InfoBox>("InfoBox", uiRoot);
		Prefabs.Fill(info, 0);
		info.Loading.AddComponent<UIWidget>();
		info.MessageSprite.gameObject.AddComponent<BoxCollider>();
		info.PopupParent.SetActive(false);

		GameObject managers = Root("GameManager");
		GameManager game = managers.AddComponent<GameManager>();
		GUIManager guiManager = managers.AddComponent<GUIManager>();
		managers.AddComponent<ServerAPI>();
		managers.AddComponent<PoolManager>();
		managers.AddComponent<PowerManager>();
		managers.AddComponent<ControllerListener>().ui_cameras = new[] { guiCamera.GetComponent<UICamera>(), center.GetComponent<UICamera>() };
		managers.AddComponent<MenuMessages>();
		managers.AddComponent<OfflineListener>();
		managers.AddComponent<CodeManager>();
		GameObject music = Root("Music");
		music.AddComponent<AudioSource>();
		music.AddComponent<MusicManager>();

		game.difficulty = GameManager.Difficulty.Easy;
		game.ARBehaviour = ar.AddComponent<VuforiaBehaviour>();
		game.mainCamera = game.arCamera = arCamera;
		game.vrCamera = vrCamera;
		game.leftCamera = Add<Camera>("LeftEye", vr);
		game.rightCamera = Add<Camera>("RightEye", vr);
		game.guiCamera = guiCamera;
		game.Audio = ar.AddComponent<AudioListener>();
		game.EffectsSource = managers.AddComponent<AudioSource>();
		game.defaultLight = light.AddComponent<Light>();
		GameObject player = Child("LocalPlayer", ar);
		player.SetActive(false);
		game.Player = game.LocalPlayer = player.AddComponent<Player>();

		guiManager.GuiParent = gui;
		guiManager.GUICamera = guiCamera;
		guiManager.GUICameraCenter = center.GetComponent<Camera>();
		guiManager.GUICameraLeft = Add<Camera>("GUICameraLeft", center);
		guiManager.GUICameraRight = Add<Camera>("GUICameraRight", center);
		guiManager.VRParent = Child("VRParent", uiRoot).transform;
		Child("VRWindows", guiManager.VRParent.gameObject);
		guiManager.guiScaler = gui.transform;
		guiManager.BlurTexture = Add<UITexture>("BlurTexture", blur);
		guiManager.BlackTexture = Add<UITexture>("BlackTexture", blur);
		guiManager.ScreenShotWidget = Add<UIWidget>("ScreenShotWidget", gui);
		guiManager.shatterPrefab = Prefabs.Build<ShattersGUI>();
		Multiplayer.Scene(game, guiManager);
		foreach (FieldInfo f in typeof(GUIManager).GetFields().Where(f => f.FieldType == typeof(SmartResourceLink)))
		{
			f.SetValue(guiManager, Link(f.Name));
		}

		// The printed board: a Vuforia image target of the game's board ("dmx") under the Board, with its colliders (both
		// ground: the solid sphere bot stands up on either).
		GameObject boardGo = Root("Board");
		Board board = boardGo.AddComponent<Board>();
		Add<ImageTargetBehaviour>("dmx", boardGo).TrackableName = "dmx";
		board.GroundCollider = Add<BoxCollider>("Ground", boardGo).gameObject;
		board.GroundCollider.layer = LayerMask.NameToLayer("Ground");
		board.BoardCollider = Add<BoxCollider>("BoardCollider", boardGo).gameObject;
		board.BoardCollider.layer = board.GroundCollider.layer;
		Battle.AddTo(game, guiManager, board);
		ArcadeMode.AddTo(guiManager);

		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
	}

	// A GUIManager window link as the inspector sets it: the prefab GUI/Tablet/<field name>, keyed by that name, and held
	// preloaded, since ResourceLink.Prefab<WindowGUI> casts Resources.Load(path), the prefab's GameObject, to the window.
	static SmartResourceLink Link(string name)
	{
		var link = new SmartResourceLink();
		WindowGUI prefab = Windows.Get<WindowGUI>(name);
		var values = new Dictionary<string, object>
		{
			{ "path", "Assets/Resources/GUI/Tablet/" + name + ".prefab" }, { "guid", name }, { "preload", true }, { "preloaded", prefab }, { "preloadedMobile", prefab }
		};
		foreach (KeyValuePair<string, object> value in values)
		{
			typeof(SmartResourceLink).GetField(value.Key, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, value.Value);
		}
		return link;
	}

	public static Type GameType(string name)
	{
		return typeof(Splash).Assembly.GetType(name);
	}
}
