using System.Linq;
using UnityEngine;
using Xunit;

// The player in battle (J21): the HUD's buttons, the weapons' holds, clips and cooldowns, the player hit and killed.
public class PlayerTests : EngineTest
{
	public PlayerTests()
	{
		SaveTests.ForgetUser();
	}

	// A new user in battle on the demo's first chapter, from the start's menu: the wave of two stands at the board's
	// centre, which the player faces.
	internal static Enemy[] Battle()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		Active<LanguageGUI>().LangChoose();
		EngineHost.RunSeconds(1f);
		Active<MenuGUI>().PlayClick();
		EngineHost.RunSeconds(2f);
		Object.FindObjectsOfType<ChapterButtonGUI>()[0].EnterPress();
		Assert.True(EngineHost.RunUntil(() => Active<InOutWindowGUI>("ScannerGUI"), 20f));
		Stages.See(true);
		Assert.True(EngineHost.RunUntil(() => GameManager.InBattle && Object.FindObjectsOfType<Enemy>().Count(e => e.creature.WokeUp) == 2, 10f));
		return Object.FindObjectsOfType<Enemy>();
	}

	internal static T Active<T>(string name = null) where T : Component
	{
		return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy && (name == null || c.name == name));
	}

	static GameGUI HUD
	{
		get { return GUIManager.Instance.GameGUI; }
	}

	[Fact]
	public void J21_TheFireButtonShootsTheWaveAndAnEnemyShotShowsOnTheHUD()
	{
		Enemy[] wave = Battle();
		Player player = Player.Instance;
		Assert.True(EngineHost.RunUntil(() => player.HP < player.FullHP, 10f));
		Assert.True(player.ScreenHitWidget.gameObject.activeSelf);
		Assert.True(EngineHost.VibrateCount > 0);
		EngineHost.RunSeconds(1f);
		Assert.True(HUD.HealthBar.HPBars.Last().alpha < 1f);

		HUD.FirePress();
		EngineHost.RunSeconds(0.3f);
		Assert.True(player.isFiring);
		Assert.Contains(wave, e => e.HP < e.FullHP);
		HUD.FireRelease();
		EngineHost.RunFrames(2);
		Assert.False(player.isFiring);
	}
}
