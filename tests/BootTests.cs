using UnityEngine;
using Xunit;

public class BootTests : EngineTest
{
	[Fact]
	public void J1_SplashThenPromoVideoOnceThenLoading()
	{
		EngineHost.LoadScene("Splash");
		EngineHost.RunSeconds(Scenes.SplashDuration - 0.1f);
		Assert.Equal("Splash", EngineHost.SceneName);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal("LogoVid", EngineHost.SceneName);
		Assert.Equal(0, PlayerPrefs.GetInt("PromoVid", 0));

		Assert.True(EngineHost.RunUntil(() => EngineHost.SceneName == "Loading", 30f));
		Assert.Equal(1, PlayerPrefs.GetInt("PromoVid", 0));

		EngineHost.LoadScene("Splash");
		EngineHost.RunSeconds(Scenes.SplashDuration + 0.1f);
		Assert.Equal("Loading", EngineHost.SceneName);
	}

	[Fact]
	public void PromoVideoStaysUntilItEnds()
	{
		EngineHost.LoadScene("LogoVid");
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("LogoVid", EngineHost.SceneName);
		Assert.Equal(0, PlayerPrefs.GetInt("PromoVid", 0));
	}
}
