using System.Reflection;
using UnityEngine;
using Xunit;

public class SaveTests : EngineTest
{
	// The user is cached in a static of the game; a fresh start has none.
	internal static void ForgetUser()
	{
		typeof(User).GetField("current", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public SaveTests()
	{
		ForgetUser();
	}

	[Fact]
	public void J7_SavedProgressComesBackAfterARestart()
	{
		User user = User.Current;
		user.Nickname = "Dana";
		user.Gems = 1234;
		user.GotWelcomePrize = true;
		ChapterData chapter = user.GetChapterData(GameID.Robots, 2, 3);
		chapter.Wins = 2;
		chapter.Loses = 1;
		chapter.GamesTillWin = 3;
		chapter.difficulty = 1.5f;
		User.Save();

		string stored = PlayerPrefs.GetString("Torderio");
		Assert.True(PrefSec.IsStringEncrypted(stored));
		Assert.DoesNotContain("Dana", stored);

		EngineHost.Reset();
		EngineHost.DataPath = DataDir;
		Scenes.Register();
		ForgetUser();
		User loaded = User.Current;

		Assert.NotSame(user, loaded);
		Assert.Equal("Dana", loaded.Nickname);
		Assert.Equal(1234, loaded.Gems);
		Assert.True(loaded.GotWelcomePrize);
		ChapterData back = loaded.GetChapterData(GameID.Robots, 2, 3);
		Assert.Equal(2, back.Wins);
		Assert.Equal(1, back.Loses);
		Assert.Equal(3, back.GamesTillWin);
		Assert.Equal(1.5f, back.difficulty);
		Assert.Equal(0, loaded.GetChapterData(GameID.Robots, 2, 2).Wins);
		Assert.Equal("Dana", User.LastNickname);
	}

	[Fact]
	public void PrefSecRoundTripsWithoutPlainText()
	{
		PrefSec.SetString("Secret", "hello world");
		PrefSec.SetInt("Count", 42);

		Assert.NotEqual("hello world", PlayerPrefs.GetString("Secret"));
		Assert.DoesNotContain("hello", PlayerPrefs.GetString("Secret"));
		Assert.Equal("hello world", PrefSec.GetString("Secret", null));
		Assert.Equal(42, PrefSec.GetInt("Count", 0));
	}

	[Fact]
	public void APlainTextPrefIsRefusedAndTheDefaultGiven()
	{
		PlayerPrefs.SetString("Torderio", "{\"Gems\":999999}");
		Assert.Equal("none", PrefSec.GetString("Torderio", "none"));

		User user = User.Current;
		Assert.Equal("Player", user.Nickname);
		Assert.Equal(3500, user.Gems);
	}
}
