using UnityEngine;
using Xunit;

public class LanguageTests : EngineTest
{
	// A scene label localised by key, drawn in the Arkham title font, and the scene's font cache.
	static UILabel Label(string key, out FontCache fonts)
	{
		GameObject cache = new GameObject("FontCache");
		fonts = cache.AddComponent<FontCache>();
		fonts.Arkham = new Font();
		fonts.Ariel = new Font();
		fonts.ArielBold = new Font();

		GameObject go = new GameObject("OKLabel");
		go.SetActive(false);
		UILabel label = go.AddComponent<UILabel>();
		label.trueTypeFont = fonts.Arkham;
		label.width = 100;
		label.height = 40;
		go.AddComponent<UILocalize>().key = key;
		go.SetActive(true);
		return label;
	}

	[Fact]
	public void J3_ChoosingHebrewRelabelsTheSceneAndIsKept()
	{
		EngineHost.LoadScene("Loading");
		UILabel label = Label("Messages_OKBtn", out FontCache fonts);
		EngineHost.RunSeconds(2f);
		Assert.Equal("OK", label.text);
		Assert.Equal("English", Localization.language);

		LanguageGUI languages = Object.FindObjectsOfType<LanguageGUI>()[0];
		Assert.True(languages.gameObject.activeInHierarchy);
		languages.Languages[1].value = true;

		Assert.Equal("Hebrew", Localization.language);
		Assert.Equal("אישור", label.text);
		Assert.Same(fonts.ArielBold, label.trueTypeFont);
		Assert.Equal(0.81f, label.transform.localScale.x, 3);
		Assert.Equal(0.9f, label.transform.localScale.y, 3);
		Assert.True(Localization.isRTL);

		languages.LangChoose();
		EngineHost.Reset();
		EngineHost.DataPath = DataDir;
		Assert.Equal("Hebrew", Localization.language);
		Assert.False(User.FirstOpen());
	}

	[Fact]
	public void FromTheMenuTheChoiceSavesTheUserAndCloses()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		User.SetFirstOpen();
		SaveTests.ForgetUser();
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(2f);
		PlayerPrefs.DeleteKey("Torderio");

		GUIManager.Instance.ShowLanguages(GUIManager.Instance.MainWindow);
		EngineHost.RunSeconds(1f);
		LanguageGUI languages = Object.FindObjectsOfType<LanguageGUI>()[0];
		Assert.True(languages.gameObject.activeInHierarchy);
		languages.Languages[2].value = true;
		languages.Next();
		EngineHost.RunSeconds(1f);

		Assert.Equal("Arabic", Localization.language);
		Assert.True(PlayerPrefs.HasKey("Torderio"));
		Assert.False(languages.gameObject.activeInHierarchy);
	}

	[Fact]
	public void BackToEnglishRestoresTheLabelsFontAndSize()
	{
		UILabel label = Label("Messages_YesBtn", out FontCache fonts);
		EngineHost.RunFrames(1);
		Localization.language = "Arabic";
		Assert.Equal("نعم", label.text);
		Assert.Same(fonts.ArielBold, label.trueTypeFont);
		Assert.Equal(76, label.width);

		Localization.language = "English";
		Assert.Equal("Yes", label.text);
		Assert.Same(fonts.Arkham, label.trueTypeFont);
		Assert.Equal(Vector3.one, label.transform.localScale);
		Assert.Equal(100, label.width);
		Assert.Equal(40, label.height);
	}

	[Fact]
	public void RightToLeftReversesOnlyHebrewOrArabicText()
	{
		Localization.language = "English";
		Assert.Equal("שלום", "שלום".RTLFix());

		Localization.language = "Hebrew";
		Assert.Equal("םולש", "שלום".RTLFix());
		Assert.Equal("Dana", "Dana".RTLFix());
	}
}
