using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// The account, progress sync and inbox against the game server stand-in, through the game's windows.
public class AccountTests : EngineTest
{
	static readonly Version ShippedLanguage = User.langVersion;

	public AccountTests()
	{
		SaveTests.ForgetUser();
		User.langVersion = ShippedLanguage;
		MenuMessages.CanShow = false;
		ServerAPI.TimeOutSeconds = 15;
	}

	// The start up to the menu, as a guest who has chosen a language, with the welcome gift collected.
	internal static void Menu()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		User.SetFirstOpen();
		EngineHost.LoadScene("Loading");
		Assert.True(EngineHost.RunUntil(() => Window<GemGUI>() != null, 3f));
		Window<GemGUI>().Collect();
		EngineHost.RunSeconds(1f);
		Assert.NotNull(Window<MenuGUI>());
	}

	internal static T Window<T>() where T : MonoBehaviour
	{
		return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(w => w.gameObject.activeInHierarchy);
	}

	internal static string Info()
	{
		return InfoBox.Instance.PopupParent.activeSelf ? InfoBox.Instance.MessageLabel.text : null;
	}

	// From the menu: switch user, then register through the welcome and registration windows.
	static void SignUp(string nickname)
	{
		Window<MenuGUI>().SwitchUser();
		Assert.True(EngineHost.RunUntil(() => Window<WelcomeGUI>() != null, 3f));
		Window<WelcomeGUI>().ShowRegister();
		EngineHost.RunSeconds(1f);
		Register(nickname, nickname + "@example.com", "secret");
		Window<RegisterGUI>().Submit();
		Assert.True(EngineHost.RunUntil(() => Window<MenuGUI>() != null, 3f));
	}

	static void Register(string nickname, string email, string password)
	{
		RegisterGUI register = Window<RegisterGUI>();
		register.NicknameInput.value = nickname;
		register.EmailInput.value = email;
		register.PasswordInput.value = password;
		register.CheckNicknameNow();
		register.CheckEmailNow();
		EngineHost.RunSeconds(0.5f);
	}

	[Fact]
	public void J6_RegisterLogOutThenRefusedNicknameAndPasswordThenLogIn()
	{
		Menu();
		SignUp("Dana");
		Assert.Equal("Dana", User.Current.Nickname);
		Assert.Equal("Dana", Window<TopGUI>().NameLabel.text);
		Assert.True(User.Current.IsDemo);

		Window<MenuGUI>().SwitchUser();
		Assert.True(EngineHost.RunUntil(() => Window<WelcomeGUI>() != null, 3f));
		Assert.Equal("Player", User.Current.Nickname);
		Window<WelcomeGUI>().ShowLogin();
		EngineHost.RunSeconds(1f);
		Window<LoginGUI>().PasswordInput.value = "secret";
		Window<LoginGUI>().Login();
		Assert.True(EngineHost.RunUntil(() => Window<MenuGUI>() != null, 3f));
		// A second on, the login's blocking box is gone.
		EngineHost.RunSeconds(1f);
		Assert.Null(Info());

		Window<MenuGUI>().SwitchUser();
		Assert.True(EngineHost.RunUntil(() => Window<WelcomeGUI>() != null, 3f));
		Window<WelcomeGUI>().ShowLogin();
		EngineHost.RunSeconds(1f);
		LoginGUI login = Window<LoginGUI>();
		Assert.Equal("Dana", login.UsernameInput.value);
		login.PasswordInput.value = "wrong";
		login.Login();
		EngineHost.RunSeconds(1f);
		Assert.Equal(Localization.Get("Login_Invalid"), Info());
		login.ForgotPassword();
		EngineHost.RunSeconds(1f);
		Window<EmailGUI>().EmailInput.value = "dana@example.com";
		Window<EmailGUI>().Send();
		EngineHost.RunSeconds(1f);
		Assert.Equal(Localization.Get("ForgotEmail_Complete"), Info());
		Window<EmailGUI>().Close();
		EngineHost.RunSeconds(1f);

		login.Regsiter();
		EngineHost.RunSeconds(1f);
		Register("dana", "other@example.com", "secret");
		Assert.Equal(Color.red, Window<RegisterGUI>().NicknameInput.label.color);
		Assert.Equal(Color.green, Window<RegisterGUI>().EmailInput.label.color);
		Window<RegisterGUI>().Submit();
		EngineHost.RunSeconds(0.5f);
		Assert.Equal("Nickname is already taken", Info());
		Window<RegisterGUI>().Close();
		EngineHost.RunSeconds(1f);

		login.PasswordInput.value = "secret";
		login.Login();
		Assert.True(EngineHost.RunUntil(() => Window<MenuGUI>() != null, 3f));
		Assert.Equal("Dana", User.Current.Nickname);
		Assert.Equal("1", User.Current.UserID);
	}

	[Fact]
	public void J8_WelcomeGiftThenANewerLanguageFileThenAGiftMessageCredited()
	{
		Server.AddMessage("Gift\nHere are 500 gems", 500);
		Server.LanguageVersion = "1.999";
		Server.Files["Localization.csv"] = Encoding.UTF8.GetBytes(Resources.Load<TextAsset>("Localization").text.Replace("Messages_CollectBtn,Collect", "Messages_CollectBtn,Take them"));
		Menu();
		SignUp("Ezra");
		Assert.True(EngineHost.RunUntil(() => Window<GemGUI>() != null, 2f));
		Assert.Equal(Localization.Get("Gems_Message", "3500"), Window<GemGUI>().MessageLabel.text);
		Window<GemGUI>().Collect();

		Assert.True(EngineHost.RunUntil(() => Window<MessageBox>() != null, 3f));
		Assert.Equal(new Version(1, 999), User.langVersion);
		Assert.True(File.Exists(Localization.LocalizationPath));
		MessageBox box = Window<MessageBox>();
		Assert.Equal("Gift", box.Title.text);
		Assert.Equal("Here are 500 gems", box.Message.text);
		Assert.Equal("Take them", box.ButtonMiddleLabel.text);
		box.MiddlePress();
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(4000, User.Current.Gems);
		Assert.Null(Window<MessageBox>());
	}

	[Fact]
	public void ANewerAppVersionOpensTheUpdateWindowInsteadOfTheInbox()
	{
		Server.AppVersion = "1.5.0";
		Server.AddMessage("Hello", 0);
		Menu();
		Assert.True(EngineHost.RunUntil(() => Window<NewVersionGUI>() != null, 2f));
		Window<NewVersionGUI>().UpdatePress();
		Assert.StartsWith("market://", EngineHost.LastOpenedURL);
		EngineHost.RunSeconds(2f);
		Assert.Null(Window<MessageBox>());
	}

	// Runs one of the game's server calls on ServerAPI until it ends.
	static Request Call(Func<Request, IEnumerator> call, float seconds = 3f)
	{
		Request req = new Request();
		bool done = false;
		ServerAPI.Instance.StartCoroutine(Then(call(req), () => done = true));
		Assert.True(EngineHost.RunUntil(() => done, seconds));
		return req;
	}

	static IEnumerator Then(IEnumerator call, Action done)
	{
		yield return call;
		done();
	}

	static void SignedUp(string nickname)
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		Assert.Null(Call(r => TorderioServerAPI.Register("", "secret", nickname, 'M', "android", r)).output);
	}

	static string Closed()
	{
		GameServer gone = new GameServer();
		gone.Dispose();
		return gone.Url;
	}

	[Fact]
	public void WithoutInternetWithoutServerOrFromASilentServerTheRequestFails()
	{
		EngineHost.InternetReachability = NetworkReachability.NotReachable;
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		Request req = Call(r => TorderioServerAPI.CheckNickname("Dana", r));
		Assert.Equal(RequestError.Internet, req.error);
		Assert.Equal(ServerAPI.NoInternetMessage, req.output);

		EngineHost.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		EngineHost.RunSeconds(2.1f);
		ServerAPI.ServerURL = Closed();
		Assert.Equal(RequestError.Error, Call(r => TorderioServerAPI.CheckNickname("Dana", r)).error);

		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		ServerAPI.ServerURL = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/api/v1/";
		ServerAPI.TimeOutSeconds = 1;
		req = Call(r => TorderioServerAPI.CheckNickname("Dana", r));
		silent.Stop();
		Assert.Equal(RequestError.Timeout, req.error);
		Assert.Equal("Time out.", req.output);
	}

	[Fact]
	public void AStaleTokenIsUnauthorizedAndLogsTheUserOut()
	{
		SignedUp("Dana");
		User.Current.Token = "stale";
		Assert.Equal(RequestError.Unauthorized, Call(TorderioServerAPI.CheckToken).error);
		Assert.Equal("Player", User.Current.Nickname);
		Assert.Equal(Localization.Get("Logout_Title"), Window<MessageBox>().Title.text);
	}

	[Fact]
	public void StatsAreResentUntilTakenChapterDataOnlyWhileDirtyAndBothComeBackAtLogin()
	{
		SignedUp("Dana");
		ChapterData chapter = User.Current.GetChapterData(GameID.Robots, 1, 2);
		ServerAPI.ServerURL = Closed();
		User.Current.Gems = 1234;
		User.Current.UpdateEndLevel(GameID.Robots, 1, 2, true, 30, 3);
		EngineHost.RunSeconds(1f);
		Assert.True(chapter.isDirty);

		ServerAPI.ServerURL = Server.Url;
		EngineHost.RunSeconds(5f);
		Assert.Null(Call(r => TorderioServerAPI.LoginNormal("Dana", "secret", r)).output);
		Assert.Equal(1234, User.Current.Gems);
		chapter = User.Current.GetChapterData(GameID.Robots, 1, 2);
		Assert.Equal(0, chapter.Wins);

		User.Current.UpdateEndLevel(GameID.Robots, 1, 2, true, 30, 3);
		EngineHost.RunSeconds(1f);
		Assert.False(chapter.isDirty);
		Assert.Null(Call(r => TorderioServerAPI.LoginNormal("Dana", "secret", r)).output);
		Assert.Equal(1, User.Current.GetChapterData(GameID.Robots, 1, 2).Wins);
	}
}
