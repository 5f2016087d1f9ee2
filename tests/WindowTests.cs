using UnityEngine;
using Xunit;

// The window framework (J2): GUIManager opening, caching, closing and going back; MessageBox, InfoBox, popups and
// in-game messages.
public class WindowTests : EngineTest
{
	public WindowTests()
	{
		SaveTests.ForgetUser();
	}

	[Fact]
	public void J2_AWindowOpensFromResourcesGoesBackAndAMessageBoxAnswers()
	{
		MenuGUI menu = MenuTests.Menu();
		GUIManager gui = GUIManager.Instance;
		WindowGUI guide = gui.OpenWindow(menu.GuideWindow, menu);
		EngineHost.RunSeconds(1f);
		Assert.IsType<GuideGUI>(guide);
		Assert.Same(guide, gui.MainWindow);
		Assert.False(menu.gameObject.activeSelf);

		guide.Close();
		EngineHost.RunSeconds(1f);
		Assert.True(menu.gameObject.activeSelf);
		Assert.Same(menu, gui.MainWindow);
		Assert.Null(gui.GetWindow(menu.GuideWindow));
		Assert.False(guide);

		MessageBox.Button? answer = null;
		MessageBox.OpenYesNo("Quit", "Sure?", b => answer = b);
		EngineHost.RunSeconds(1f);
		MessageBox box = MenuTests.Active<MessageBox>();
		Assert.Equal("Sure?", box.Message.text);
		box.RightPress();
		Assert.Equal(MessageBox.Button.Yes, answer);
		EngineHost.RunSeconds(1f);
		Assert.False(box);
	}

	[Theory]
	[InlineData("LeftPress", true, MessageBox.Button.No)]
	[InlineData("MiddlePress", true, MessageBox.Button.No)]
	[InlineData("RightPress", false, MessageBox.Button.Yes)]
	public void EachMessageBoxButtonAnswersOnceAndClosesUnlessKeptOpen(string button, bool keepOpen, MessageBox.Button expected)
	{
		MenuTests.Menu();
		int answers = 0;
		MessageBox box = MessageBox.Open("Title", "Text", b => { Assert.Equal(expected, b); answers++; });
		MessageBox.CloseAfterPress(!keepOpen);
		EngineHost.RunSeconds(1f);
		typeof(MessageBox).GetMethod(button).Invoke(box, null);
		typeof(MessageBox).GetMethod(button).Invoke(box, null);
		EngineHost.RunSeconds(1f);
		Assert.Equal(1, answers);
		Assert.Equal(keepOpen, (bool)box);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void OnlyACachedWindowIsKeptWhenClosedAndReopenedAsItself(bool cached)
	{
		Windows.Get<InOutWindowGUI>("SettingsGUI").cached = cached;
		MenuGUI menu = MenuTests.Menu();
		menu.Settings();
		EngineHost.RunSeconds(1f);
		WindowGUI settings = GUIManager.Instance.MainWindow;
		settings.Close();
		EngineHost.RunSeconds(1f);
		Assert.Equal(cached, (bool)settings);
		Assert.Equal(cached, ReferenceEquals(GUIManager.Instance.GetWindow(GUIManager.Instance.SettingsGUI), settings));

		menu.Settings();
		EngineHost.RunSeconds(1f);
		Assert.Equal(cached, ReferenceEquals(GUIManager.Instance.MainWindow, settings));
		Assert.Equal("SettingsGUI", GUIManager.Instance.MainWindow.name);
		Assert.False(menu.gameObject.activeSelf);
	}

	[Fact]
	public void GoingBackNeedsAWindowToGoBackTo()
	{
		MenuGUI menu = MenuTests.Menu();
		TopGUI top = GUIManager.Instance.BackgroundWindow;
		Assert.False(top.IsBackAvailable());
		top.Goback(0);
		EngineHost.RunSeconds(1f);
		Assert.Same(menu, GUIManager.Instance.MainWindow);
		Assert.True(menu.gameObject.activeSelf);

		menu.Guide();
		EngineHost.RunSeconds(1f);
		Assert.True(top.IsBackAvailable());
		top.Goback(0);
		EngineHost.RunSeconds(1f);
		Assert.Same(menu, GUIManager.Instance.MainWindow);
	}

	[Fact]
	public void AnInfoBoxFadesByItselfAndABlockWaitsForUnblock()
	{
		MenuTests.Menu();
		InfoBox info = InfoBox.Instance;
		InfoBox.Show("Saved", 1f);
		Assert.Equal("Saved", info.MessageLabel.text);
		Assert.True(info.PopupParent.activeSelf);
		EngineHost.RunSeconds(2f);
		Assert.False(info.PopupParent.activeSelf);

		bool hidden = false;
		InfoBox.ShowBlock("Wait", () => hidden = true, 30f);
		EngineHost.RunSeconds(2f);
		Assert.True(info.BlockCollider.activeSelf);
		Assert.True(info.PopupParent.activeSelf);
		InfoBox.Unblock();
		EngineHost.RunSeconds(1f);
		Assert.False(info.BlockCollider.activeSelf);
		Assert.False(info.PopupParent.activeSelf);
		Assert.True(hidden);
	}

	[Fact]
	public void APopupShowsWhileItsCheckHoldsAndAnInGameMessagePlaysItsCloseAnimation()
	{
		MenuTests.Menu();
		HPPopupGUI popup = Object.Instantiate(Prefabs.Build<HPPopupGUI>());
		GameManager.Instance.Player.HP = 10f;
		EngineHost.RunSeconds(1.5f);
		Assert.True(popup.tooltip.activeSelf);
		GameManager.Instance.Player.HP = 100f;
		EngineHost.RunFrames(1);
		Assert.False(popup.tooltip.activeSelf);

		WindowGUI message = GUIManager.Instance.OpenWindow(GUIManager.Instance.GetBackGUI, null);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(1f, message.GetComponent<Animator>().GetFloat("Close")); // the stand-in keeps a bool parameter as 0 or 1
	}

	[Fact]
	public void ASpriteWithItsOwnShaderAndNoAtlasYetHasNoMaterial()
	{
		GameObject panel = new GameObject("Panel", typeof(UIPanel));
		UIShaderSprite sprite = new GameObject("Sprite", typeof(UIShaderSprite)).GetComponent<UIShaderSprite>();
		UIShaderLabel label = new GameObject("Label", typeof(UIShaderLabel)).GetComponent<UIShaderLabel>();
		sprite.transform.parent = panel.transform;
		label.transform.parent = panel.transform;
		sprite.SetShader(Shader.Find("Unlit/Transparent Colored"));
		label.SetShader(Shader.Find("Unlit/Transparent Colored"));
		Assert.Null(sprite.material);
		Assert.Null(label.material);
	}
}
