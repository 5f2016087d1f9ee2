using System.Linq;
using UnityEngine;
using Vuforia;
using Xunit;
using Settings = Torderio.Settings;

// The menus from the start: the play mode (J4), the menu, its top bar and the settings (J5).
public class MenuTests : EngineTest
{
	public MenuTests()
	{
		SaveTests.ForgetUser();
		Settings.Sound = Settings.Music = true;
		Settings.Flash = Settings.ExtendedTracking = false;
		ControllerListener.FoundController = false;
	}

	// Starts past the promo video and the first-open languages window: the menu.
	internal static MenuGUI Menu()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		User.SetFirstOpen();
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		return Active<MenuGUI>();
	}

	internal static T Active<T>() where T : Component
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
	}

	static GameModeGUI GameModes()
	{
		GUIManager.Instance.BackgroundWindow.ClickGameMode();
		EngineHost.RunSeconds(1.5f);
		return Active<GameModeGUI>();
	}

	[Fact]
	public void J4_GyroAndGlassesAreRefusedWithTheirMessagesThenARIsSavedAndApplied()
	{
		PlayerPrefs.SetInt("GameMode", (int)GameModeManager.GameMode.Basic);
		Menu();
		GameManager game = GameManager.Instance;
		Assert.Same(game.vrCamera, game.mainCamera);
		GameModeGUI modes = GameModes();

		modes.GyroMode();
		EngineHost.RunSeconds(1f);
		Assert.Equal(Localization.Get("GameMode_NotSupported"), Active<MessageBox>().Message.text);
		Active<MessageBox>().MiddlePress();
		EngineHost.RunSeconds(1f);
		modes.VRMode();
		EngineHost.RunSeconds(1f);
		Assert.Equal(Localization.Get("GameMode_Controller"), Active<MessageBox>().Message.text);
		Active<MessageBox>().MiddlePress();
		Assert.Equal(GameModeManager.GameMode.Basic, GameModeManager.Mode);

		modes.ARMode();
		EngineHost.RunSeconds(1f);
		Assert.Equal((int)GameModeManager.GameMode.AR, PlayerPrefs.GetInt("GameMode", -1));
		Assert.Same(game.arCamera, game.mainCamera);
		Assert.True(game.arCamera.enabled);
		Assert.False(game.vrCamera.enabled);
		Assert.IsType<MenuGUI>(GUIManager.Instance.MainWindow);
		Assert.False(modes.gameObject.activeSelf);
	}

	[Theory]
	[InlineData("GyroMode", GameModeManager.GameMode.Basic)]
	[InlineData("VRMode", GameModeManager.GameMode.VR)]
	public void WithAGyroscopeAndAControllerTheModeIsTaken(string button, GameModeManager.GameMode mode)
	{
		EngineHost.SupportsGyroscope = true;
		EngineHost.SetJoysticks("Controller");
		Menu();
		typeof(GameModeGUI).GetMethod(button).Invoke(GameModes(), null);
		EngineHost.RunSeconds(1f);

		Assert.Equal(mode, GameModeManager.Mode);
		Assert.Null(Active<MessageBox>());
		Assert.Equal(mode == GameModeManager.GameMode.VR, GUIManager.Instance.GUICameraCenter.gameObject.activeSelf);
		Assert.Equal(mode == GameModeManager.GameMode.VR, Active<MenuGUI>().isVR);
		Assert.Equal(mode == GameModeManager.GameMode.VR, Active<MenuGUI>().transform.parent == GUIManager.Instance.VRParent.GetChild(0));
	}

	[Theory]
	[InlineData(GameModeManager.GameMode.AR, GameModeManager.GameMode.AR)]
	[InlineData(GameModeManager.GameMode.Basic, GameModeManager.GameMode.Basic)]
	[InlineData(GameModeManager.GameMode.VR, GameModeManager.GameMode.Basic)]
	public void TheSavedModeComesBackAndGlassesComeBackAsGyro(GameModeManager.GameMode saved, GameModeManager.GameMode started)
	{
		PlayerPrefs.SetInt("GameMode", (int)saved);
		Menu();
		Assert.Equal(started, GameModeManager.Mode);
		Assert.Equal(started != GameModeManager.GameMode.AR, GameManager.isVR);
	}

	[Fact]
	public void J5_TopBarShowsTheProfileSettingsGoBackAndTheCrownFollowsTheLastChapter()
	{
		MenuGUI menu = Menu();
		TopGUI top = GUIManager.Instance.BackgroundWindow;
		Assert.Equal(User.Current.Nickname, top.NameLabel.text);
		User.Current.Gems += 5;
		EngineHost.RunFrames(1);
		Assert.Equal(User.Current.Gems.ToString(), top.CoinLabel.text);
		Assert.False(menu.classicCrown.activeSelf);

		WinEveryChapter();
		menu.Settings();
		EngineHost.RunSeconds(1f);
		Assert.Equal("SettingsGUI", GUIManager.Instance.MainWindow.name);
		Assert.False(menu.gameObject.activeSelf);
		top.Goback(0);
		EngineHost.RunSeconds(1f);
		Assert.Same(menu, GUIManager.Instance.MainWindow);
		Assert.True(menu.classicCrown.activeSelf);

		top.MusicToggle.value = false;
		Assert.True(MusicManager.Instace.GetComponent<AudioSource>().mute);
		Assert.True(AudioListener.pause);
	}

	static void WinEveryChapter()
	{
		foreach (ChapterData chapter in User.Current.GetGameData(GameID.Robots).stages.SelectMany(s => s.chapters))
		{
			chapter.Wins = 1;
		}
	}

	[Fact]
	public void ClosingTheCampaignsEndStampsTheCrownOnTheMenu()
	{
		Menu();
		WinEveryChapter();
		GUIManager.Instance.CloseAll();
		GUIManager.Instance.ShowClassicEnd();
		EngineHost.RunSeconds(1f);
		Active<ClassicEndGUI>().Close();
		EngineHost.RunSeconds(2f);

		MenuGUI menu = Active<MenuGUI>();
		Assert.False(menu.classicCrown.activeSelf);
		Assert.True(menu.classicCrownStamp.activeSelf);
		Assert.True(menu.classicCrownParticle.activeSelf);
	}

	[Fact]
	public void SettingsTurnTheTorchAndTheBoardsExtendedTracking()
	{
		Menu();
		ImageTargetBehaviour board = Object.FindObjectsOfType<ImageTargetBehaviour>()[0];
		Settings.SetFlash(true);
		Settings.SetExtendedTracking(true);
		Assert.True(CameraDevice.Instance.TorchOn);
		Assert.True(board.ImageTarget.ExtendedTracking);

		Settings.SetExtendedTracking(false);
		Assert.False(board.ImageTarget.ExtendedTracking);
	}
}
