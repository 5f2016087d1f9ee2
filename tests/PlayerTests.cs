using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The player in battle (J21): the HUD's buttons, the weapons' holds, clips and cooldowns, the player hit and killed.
public class PlayerTests : EngineTest
{
	public PlayerTests()
	{
		SaveTests.ForgetUser();
	}

	// A new user in battle on the first chapter of the demo stage (on a plain campaign chapter: the full game bought and
	// the chapters before it won), from the start's menu: the wave of two stands at the board's centre, which the player
	// faces.
	internal static Enemy[] Battle(int stage = -4, int chapter = 1)
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		Active<LanguageGUI>().LangChoose();
		EngineHost.RunSeconds(1f);
		if (stage > 0)
		{
			UnityPurchasing.MarkBoughtForTest("full_game_device");
			User.ActiveUser();
			for (int c = 1; c < chapter; c++)
			{
				User.Current.UpdateEndLevel(GameID.Robots, stage, c, true, 30, 3);
			}
		}
		Active<MenuGUI>().PlayClick();
		EngineHost.RunSeconds(2f);
		Object.FindObjectsOfType<ChapterButtonGUI>().First(c => c.stage == stage && c.chapter == chapter).EnterPress();
		EngineHost.RunSeconds(1f);
		Active<DifficultyGUI>()?.Medium();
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
		GUIManager.ShowGUI();
		Assert.True(HUD.gameObject.activeInHierarchy);
		Assert.True(EngineHost.RunUntil(() => player.ScreenHitWidget.gameObject.activeSelf, 10f));
		Assert.True(player.HP < player.FullHP);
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

	[Fact]
	public void TheShotgunFiresItsClipInBlastsThenWaitsOutItsReloadBeforeTheNext()
	{
		foreach (Enemy e in Battle())
		{
			e.FullHP = e.HP = 1000f;
		}
		BrustAttackScript shotgun = Assert.IsType<BrustAttackScript>(Player.Instance.attack);
		int shots = 0;
		shotgun.OnShot += () => shots++;
		HUD.FirePress();
		EngineHost.RunSeconds(1.3f);
		Assert.Equal(shotgun.ClipSize, shots);
		Assert.Equal(shotgun.ClipSize, shotgun.Ammo);
		Assert.InRange(shotgun.CooldownPrecent(), 0f, 0.1f);
		EngineHost.RunSeconds(1f);
		Assert.Equal(shotgun.ClipSize, shots);
		Assert.InRange(shotgun.CooldownPrecent(), 0.6f, 0.8f);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(shotgun.ClipSize + 3, shots);
		HUD.FireRelease();
	}

	[Fact]
	public void AKilledPlayerShowsTheBigCrackAndIsOfferedARevival()
	{
		Battle();
		Player player = Player.Instance;
		player.TakeDamage(null, player.FullHP - 10f, null);
		EngineHost.RunFrames(2);
		Assert.True(PlayerTests.Active<HPPopupGUI>().popup.activeSelf);
		player.TakeDamage(null, 10f, null);
		Assert.True(player.dead);
		EngineHost.RunSeconds(1f);
		Assert.True(player.ScreenBigHitWidget.gameObject.activeSelf);
		Assert.True(GUIManager.Instance.GetWindow(GUIManager.Instance.RevivalGUI));
	}
}
