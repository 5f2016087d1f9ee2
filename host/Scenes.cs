// The start's scene builders: engine scenes and prefabs are not shipped, so each scene the game loads and each prefab the boot loads from Resources is built here from the game's own classes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Video;
using Vuforia;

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
		RegisterStages();
		Windows.Register();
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

		GameObject managers = Root("GameManager");
		GameManager game = managers.AddComponent<GameManager>();
		GUIManager guiManager = managers.AddComponent<GUIManager>();
		managers.AddComponent<ServerAPI>();
		managers.AddComponent<PoolManager>();
		managers.AddComponent<PowerManager>();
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
		guiManager.guiScaler = gui.transform;
		guiManager.BlurTexture = Add<UITexture>("BlurTexture", blur);
		guiManager.BlackTexture = Add<UITexture>("BlackTexture", blur);
		guiManager.ScreenShotWidget = Add<UIWidget>("ScreenShotWidget", gui);
		foreach (FieldInfo f in typeof(GUIManager).GetFields().Where(f => f.FieldType == typeof(SmartResourceLink)))
		{
			f.SetValue(guiManager, Link(f.Name));
		}

		// The printed board: a Vuforia image target of the game's board ("dmx") under the Board, with its colliders (the
		// ground and the board's slab: flat boxes whose tops are the board's plane).
		GameObject boardGo = Root("Board");
		Board board = boardGo.AddComponent<Board>();
		Add<ImageTargetBehaviour>("dmx", boardGo).TrackableName = "dmx";
		BoxCollider ground = Add<BoxCollider>("Ground", boardGo);
		ground.size = new Vector3(20f, 1f, 20f);
		ground.center = new Vector3(0f, -0.5f, 0f);
		board.GroundCollider = ground.gameObject;
		board.GroundCollider.layer = LayerMask.NameToLayer("Ground");
		BoxCollider slab = Add<BoxCollider>("BoardCollider", boardGo);
		slab.size = new Vector3(5f, 0.1f, 5f);
		slab.center = new Vector3(0f, -0.05f, 0f);
		board.BoardCollider = slab.gameObject;

		foreach (GameObject go in roots)
		{
			go.SetActive(true);
		}
	}

	// Resources "Stages": the stage catalogue of each game (StagesDataManager), as its prefab holds it. Five stages of
	// five chapters (the classic crown is won on stage 5 chapter 5), stage 1 open in the demo, and the demo stage.
	static void RegisterStages()
	{
		GameObject go = EngineHost.MakePrefab(new GameObject("Stages"));
		StagesDataManager manager = go.AddComponent<StagesDataManager>();
		manager.Robots = Catalogue(Child("Robots", go));
		manager.Fantasy = Catalogue(Child("Fantasy", go));
		EngineHost.RegisterResource("Stages", go);
	}

	static StagesData Catalogue(GameObject go)
	{
		StagesData data = go.AddComponent<StagesData>();
		data.Stages = Enumerable.Range(1, 5).Select(s => Stage("Stage" + s, s == 1, 5)).ToArray();
		data.DemoStage = Stage("Demo", true, 3);
		return data;
	}

	static StageData Stage(string name, bool demo, int chapters)
	{
		return new StageData(GameID.Robots, 0)
		{
			Name = name,
			AvailableInDemo = demo,
			ThumbnailResource = name,
			ChaptersNames = Enumerable.Range(1, chapters).Select(c => name + "-" + c).ToArray(),
			ChaptersVRNames = new string[0],
			ChaptersBasicNames = new string[0]
		};
	}

	// A GUIManager window link as the inspector sets it: the prefab GUI/Tablet/<field name>, keyed by that name.
	static SmartResourceLink Link(string name)
	{
		var link = new SmartResourceLink();
		typeof(ResourceLink).GetField("path", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, "Assets/Resources/GUI/Tablet/" + name + ".prefab");
		typeof(ResourceLink).GetField("guid", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, name);
		return link;
	}

	static GameObject Child(string name, GameObject parent)
	{
		return Prefabs.Child(name, parent);
	}

	static T Add<T>(string name, GameObject parent) where T : Component
	{
		return Prefabs.Add<T>(name, parent);
	}

	public static Type GameType(string name)
	{
		return typeof(Splash).Assembly.GetType(name);
	}
}
