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
		EngineHost.RunSeconds(2f);
		Assert.True(Open<LanguageGUI>());
		Assert.Equal(1f, GUIManager.Instance.GuiParent.GetComponent<UIPanel>().alpha, 2);

		EngineHost.LoadScene("Splash");
		EngineHost.RunSeconds(Scenes.SplashDuration + 0.1f);
		Assert.Equal("Loading", EngineHost.SceneName);
	}

	[Fact]
	public void AfterTheLanguageIsChosenTheStartOpensTheMenu()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		Object.FindObjectsOfType<LanguageGUI>()[0].LangChoose();
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		Assert.False(Open<LanguageGUI>());
		Assert.True(Open<MenuGUI>());
	}

	static bool Open<T>() where T : MonoBehaviour
	{
		foreach (T window in Object.FindObjectsOfType<T>())
		{
			if (window.gameObject.activeInHierarchy)
			{
				return true;
			}
		}
		return false;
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
