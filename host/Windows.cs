// The window prefabs the game opens from Resources ("GUI/Tablet/<GUIManager link name>"), each built from the window
// class that its link's callers cast it to; a window with no class of its own is a plain InOutWindowGUI (the settings
// window among them: Torderio.Settings lives in SettingsManager.cs, so Unity could not attach it), and the in-game
// messages are InGameMessageGUI, the one window class written for them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Windows
{
	static readonly Dictionary<string, Type> links = new Dictionary<string, Type>
	{
		{ "PauseWindow", typeof(PauseGUI) }, { "CodeWindow", typeof(UnlockGUI) }, { "StagesGUI", typeof(StagesGUI) },
		{ "SettingsGUI", typeof(InOutWindowGUI) }, { "RegisterGUI", typeof(RegisterGUI) }, { "LoginGUI", typeof(LoginGUI) },
		{ "WelcomeGUI", typeof(WelcomeGUI) }, { "GemGUI", typeof(GemGUI) }, { "WelcomeRegGUI", typeof(WelcomeGUI) },
		{ "ScannerGUI", typeof(InOutWindowGUI) }, { "ScannerVRGUI", typeof(InOutWindowGUI) }, { "LoadingGUI", typeof(LoadingGUI) },
		{ "PasswordResetGUI", typeof(EmailGUI) }, { "GetReadyGUI", typeof(InGameMessageGUI) }, { "CrazyTimeGUI", typeof(InGameMessageGUI) },
		{ "Arcade60SecsGUI", typeof(InGameMessageGUI) }, { "GetBackGUI", typeof(InGameMessageGUI) }, { "StageFailedGUI", typeof(InOutWindowGUI) },
		{ "ArcadeMenuGUI", typeof(ArcadeMenuGUI) }, { "MessageBox", typeof(MessageBox) }, { "TutorialVideo", typeof(InOutWindowGUI) },
		{ "MainMenuGUI", typeof(MainMenuGUI) }, { "MenuGUI", typeof(MenuGUI) }, { "MenuVRGUI", typeof(MenuGUI) },
		{ "StoreGUI", typeof(IAPStoreGUI) }, { "UnlockIAPGUI", typeof(IAPStoreGUI) }, { "GameSelectGUI", typeof(GameSelectGUI) },
		{ "EndStageWindow", typeof(EndLevelGUI) }, { "VersusEndWindow", typeof(VersusEndLevelGUI) },
		{ "TutorialClearedGUI", typeof(TutorialClearedGUI) }, { "ClassicEnd", typeof(ClassicEndGUI) },
		{ "ArcadeUnlock", typeof(ArcadeUnlcokedGUI) }, { "ArcadeEnd", typeof(ArcadeEndGUI) }, { "RewardGUI", typeof(RewardGUI) },
		{ "LanguagesGUI", typeof(LanguageGUI) }, { "RevivalGUI", typeof(RevivalGUI) }, { "GameModeWindow", typeof(GameModeGUI) },
		{ "LobbyGUI", typeof(LobbyGUI) }, { "MPSettingsGUI", typeof(MultiplayerSettingsGUI) }, { "DifficultyWindow", typeof(DifficultyGUI) },
		{ "ExapnsionGUI", typeof(ExpansionBuyGUI) }, { "NewVersionGUI", typeof(NewVersionGUI) },
		{ "SurvivalFailedGUI", typeof(SurvivalFailedGUI) }, { "SurvivalWinGUI", typeof(SurvivalClearedGUI) },
		{ "SurvivalDemoWinGUI", typeof(SurvivalClearedGUI) }, { "BackgorundGUI", typeof(TopGUI) },
		{ "GuideGUI", typeof(GuideGUI) } // not a link: the menu opens it by name (MenuGUI.GuideWindow)
	};

	// The menus: a window opened from one of these goes back to it.
	static readonly HashSet<string> menus = new HashSet<string>
	{
		"LanguagesGUI", "GameModeWindow", "GameSelectGUI", "GuideGUI", "MainMenuGUI", "MenuGUI", "MenuVRGUI", "StagesGUI", "SettingsGUI", "ArcadeMenuGUI",
		"LobbyGUI", "MPSettingsGUI", "DifficultyWindow", "StoreGUI", "CodeWindow", "WelcomeGUI", "WelcomeRegGUI", "LoginGUI", "RegisterGUI", "PasswordResetGUI"
	};

	// Registers every window link's prefab (the in-out windows with the GameViewChanger that moves them under VRParent for
	// the glasses), then gives the windows whose code needs more their own lines.
	public static void Register()
	{
		foreach (KeyValuePair<string, Type> link in links)
		{
			var window = (WindowGUI)Prefabs.Build(link.Value, link.Key);
			window.IsMain = menus.Contains(link.Key);
			if (window is InGameMessageGUI)
			{
				window.gameObject.AddComponent<Animator>();
			}
			var inOut = window as InOutWindowGUI;
			if (inOut != null)
			{
				window.gameObject.AddComponent<GameViewChanger>();
				// The window tweens in and out over time, as the game's windows do: what its coroutines run on a press ends
				// before the window is put away.
				inOut.TweensIn.Add(Fade(window.gameObject, 0f));
				inOut.TweensOut.Add(Fade(window.gameObject, 1f));
			}
			EngineHost.RegisterResource("GUI/Tablet/" + link.Key, window);
		}
		Get<MenuGUI>("MenuGUI").GuideWindow = Get<MenuGUI>("MenuVRGUI").GuideWindow = "GuideGUI";
		Get<MenuGUI>("MenuVRGUI").isVR = true;

		MessageBox box = Get<MessageBox>("MessageBox");
		foreach (GameObject button in new[] { box.ButtonLeft, box.ButtonMiddle, box.ButtonRight })
		{
			button.AddComponent<UISprite>();
		}

		TopGUI top = Get<TopGUI>("BackgorundGUI");
		foreach (UIWidget panel in new[] { top.UserPanel, top.GemBoxPanel, top.gameModePanel })
		{
			Slide(panel.gameObject);
		}
		Slide(top.SettingPanel.gameObject);
		Slide(top.SidePandel.gameObject);
		top.modesSprites = new[] { "Glasses", "Gyro", "AR" }.Select(n => Prefabs.Add<UIWidget>(n, top.gameObject)).ToArray();
		top.MusicToggle.onChange.Add(new EventDelegate(top, "ToggleMusic"));

		LanguageGUI languages = Get<LanguageGUI>("LanguagesGUI");
		languages.LanguagesStrings = new[] { "English", "Hebrew", "Arabic" };
		languages.Languages = languages.LanguagesStrings.Select(l =>
		{
			UIToggle toggle = Prefabs.Add<UIToggle>(l, languages.gameObject);
			toggle.group = 1;
			toggle.onChange.Add(new EventDelegate(languages, "OnTogglePress"));
			Prefabs.Add<UILabel>("Label", toggle.gameObject).text = l;
			return toggle;
		}).ToArray();
		AccountWindows();
	}

	public static T Get<T>(string link) where T : Component
	{
		return Resources.Load<T>("GUI/Tablet/" + link);
	}

	// A tween of the object's alpha from the given value to the other end, at rest until the window plays it.
	static TweenAlpha Fade(GameObject go, float from)
	{
		TweenAlpha tween = go.AddComponent<TweenAlpha>();
		tween.from = from;
		tween.to = 1f - from;
		tween.duration = 0.3f;
		tween.enabled = false;
		return tween;
	}

	// A panel that slides in and out with its own tween.
	static void Slide(GameObject panel)
	{
		TweenAlpha tween = panel.GetComponent<TweenAlpha>() ?? panel.AddComponent<TweenAlpha>();
		tween.from = 0f;
		tween.duration = 0.3f;
	}
}
