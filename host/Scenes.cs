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
		RegisterWindows();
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

		// The printed board: a Vuforia image target of the game's board ("dmx") under the Board, with its colliders.
		GameObject boardGo = Root("Board");
		Board board = boardGo.AddComponent<Board>();
		Add<ImageTargetBehaviour>("dmx", boardGo).TrackableName = "dmx";
		board.GroundCollider = Add<BoxCollider>("Ground", boardGo).gameObject;
		board.GroundCollider.layer = LayerMask.NameToLayer("Ground");
		board.BoardCollider = Add<BoxCollider>("BoardCollider", boardGo).gameObject;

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

	// The window prefabs the boot opens: the background with the top bar, the languages, the game modes and the menu.
	// Registered as their window component, the object that ResourceLink.Prefab<WindowGUI> casts what it loads to.
	static void RegisterWindows()
	{
		TopGUI top = Window<TopGUI>("BackgorundGUI", false);
		top.PictureTexture = Add<UITexture>("Picture", top.gameObject);
		top.NameLabel = Add<UILabel>("Name", top.gameObject);
		top.CoinLabel = Add<UILabel>("Gems", top.gameObject);
		top.LanguageLabel = Add<UILabel>("Language", top.gameObject);
		top.UserPanel = Panel("UserPanel", top.gameObject);
		top.GemBoxPanel = Panel("GemBox", top.gameObject);
		top.gameModePanel = Panel("GameMode", top.gameObject);
		top.SettingPanel = Panel("Settings", top.gameObject).GetComponent<UITweener>();
		top.SidePandel = Panel("Side", top.gameObject).GetComponent<UITweener>();
		top.Background = Add<UIWidget>("Background", top.gameObject);
		top.MusicToggle = Add<UIToggle>("Music", top.gameObject);
		top.modesSprites = new[] { "Glasses", "Gyro", "AR" }.Select(n => Add<UIWidget>(n, top.gameObject)).ToArray();

		LanguageGUI languages = Window<LanguageGUI>("LanguagesGUI", true);
		languages.BackButton = Child("Back", languages.gameObject);
		languages.LanguagesStrings = new[] { "English", "Hebrew", "Arabic" };
		languages.Languages = languages.LanguagesStrings.Select(l =>
		{
			UIToggle toggle = Add<UIToggle>(l, languages.gameObject);
			toggle.group = 1;
			toggle.onChange.Add(new EventDelegate(languages, "OnTogglePress"));
			Add<UILabel>("Label", toggle.gameObject).text = l;
			return toggle;
		}).ToArray();

		GameModeGUI modes = Window<GameModeGUI>("GameModeWindow", true);
		modes.AR = Add<UIButton>("AR", modes.gameObject);
		modes.VR = Add<UIButton>("VR", modes.gameObject);
		modes.Glasses = Add<UIButton>("Glasses", modes.gameObject);
		foreach (string n in new[] { "hand", "backButton", "ActiveBasic", "DisabledBasic", "ActiveGlasses", "DisabledGlasses" })
		{
			typeof(GameModeGUI).GetField(n).SetValue(modes, Child(n, modes.gameObject));
		}

		MenuGUI menu = Window<MenuGUI>("MenuGUI", true);
		menu.ArcadeButton = Add<UIButton>("Arcade", menu.gameObject);
		foreach (string n in new[] { "classicCrown", "classicCrownStamp", "classicCrownParticle", "survivalCrown", "survivalCrownStamp", "survivalCrownParticle" })
		{
			typeof(MenuGUI).GetField(n).SetValue(menu, Child(n, menu.gameObject));
		}
	}

	static T Window<T>(string name, bool main) where T : InOutWindowGUI
	{
		T window = EngineHost.MakePrefab(new GameObject(name)).AddComponent<T>();
		window.IsMain = main;
		EngineHost.RegisterResource("GUI/Tablet/" + name, window);
		return window;
	}

	// A widget that slides in and out with its own tween.
	static UIWidget Panel(string name, GameObject parent)
	{
		UIWidget widget = Add<UIWidget>(name, parent);
		TweenAlpha tween = widget.gameObject.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.duration = 0.3f;
		return widget;
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static T Add<T>(string name, GameObject parent) where T : Component
	{
		return Child(name, parent).AddComponent<T>();
	}

	public static Type GameType(string name)
	{
		return typeof(Splash).Assembly.GetType(name);
	}
}
