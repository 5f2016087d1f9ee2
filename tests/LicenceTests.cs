using UnityEngine;
using Xunit;

// The activation code and the demo limits: no code passes, the demo gates stay.
public class LicenceTests : EngineTest
{
	public LicenceTests()
	{
		SaveTests.ForgetUser();
		MenuMessages.CanShow = false;
		User.BoardShown = false;
	}

	[Fact]
	public void J9_ACodeIsRefusedOnTheCodeScreenAndByTheServerAndTheUserStaysInTheDemo()
	{
		AccountTests.Menu();
		Assert.True(GameManager.Instance.Demo);
		AccountTests.Window<TopGUI>().DemoPress();
		EngineHost.RunSeconds(1f);
		UnlockGUI unlock = AccountTests.Window<UnlockGUI>();
		unlock.input.value = "ABCD-1234";
		unlock.Submit();
		Assert.Equal(Localization.Get("Message_BadBoardID"), AccountTests.Info());

		// The server's code window: its code label is an input with a collider.
		CodeRegisterGUI codes = Object.Instantiate(Prefabs.Build<CodeRegisterGUI>());
		codes.CodeUI.gameObject.AddComponent<UIInput>();
		codes.CodeUI.gameObject.AddComponent<BoxCollider>();
		codes.inputLabel.text = "ABCD-1234";
		codes.Submit();
		Assert.False(codes.SubmitButton.enabled);
		EngineHost.RunSeconds(1f);
		Assert.Equal(Localization.Get("Message_InvalidCode"), AccountTests.Info());
		EngineHost.RunSeconds(2f);
		Assert.True(codes.SubmitButton.enabled);

		Assert.True(User.Current.IsDemo);
		Assert.False(User.Current.HaveFullGame());
		Assert.True(GameManager.Instance.Demo);
	}

	[Theory]
	[InlineData(-4, 1, true)]
	[InlineData(-4, 2, false)]
	[InlineData(1, 1, true)]
	[InlineData(2, 1, false)]
	public void ADemoUserPlaysOnlyTheDemoChaptersInOrderAndTheTutorial(int stage, int chapter, bool playable)
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		ChapterButtonGUI button = new GameObject("Chapter").AddComponent<ChapterButtonGUI>();
		button.Load(stage, chapter);
		Assert.Equal(playable, button.CanPlay());
	}

	[Fact]
	public void ADemoUserEquipsOnlyDemoWeaponsExceptInVersus()
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		WeaponConfig weapons = new GameObject("Weapons").AddComponent<WeaponConfig>();
		Assert.False(weapons.CanEquip(new WeaponConfig.WConfig { inDemo = false }));
		Assert.True(weapons.CanEquip(new WeaponConfig.WConfig { inDemo = true }));
		GameManager.Instance.StageNumber = -5;
		Assert.True(weapons.CanEquip(new WeaponConfig.WConfig { inDemo = false }));
	}
}
