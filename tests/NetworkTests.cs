using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkTests : EngineTest, System.IDisposable
{
	// The game keeps a match's state in statics, which a fresh start does not have.
	void System.IDisposable.Dispose()
	{
		NetworkGame.IsHost = NetworkGame.GameStarted = false;
		NetworkGame.playersCount = NetworkGame.TargetKills = 0;
		SaveTests.ForgetUser();
		Dispose();
	}

	[Fact]
	public void J34_TheGuestsKillsOnTheServersEnemiesWinTheVersusMatchOnBothPhones()
	{
		using (Device guest = Meet(2))
		{
			NetworkPlayer guestPlayer = NetworkPlayer.players[1];

			Phone.Spawn();
			EngineHost.RunFrames(3);
			Phone.Shoot(guestPlayer, 30f);
			EngineHost.RunSeconds(0.2f);
			Assert.Equal("70", guest.Call("Tests", "Phone", "EnemyHP"));

			Phone.Shoot(guestPlayer, 100f);
			Phone.Spawn();
			EngineHost.RunFrames(3);
			Assert.Equal("Guest 1, Host 0", guest.Call("Tests", "Phone", "Kills"));
			Assert.Equal("Host 0, Guest 1", Phone.Kills());
			Assert.Equal(0.1f, guestPlayer.magicFiller, 3);
			Phone.Shoot(guestPlayer, 100f);
			EngineHost.RunSeconds(5f);

			Assert.Equal("Guest 2 won: Win", Phone.End());
			Assert.Equal("Guest 2 won: Win", guest.Call("Tests", "Phone", "End"));
		}
	}

	[Fact]
	public void ThePlayerReachingTheTargetWinsOnceAndKillsNeverDropBelowZeroOrCountAfterTheWin()
	{
		Host();
		Phone.Versus(3);
		NetworkPlayer me = NetworkPlayer.Instance;
		me.AddKills(-2);
		me.AddKills(2);
		Assert.Equal(2, me.kills);
		Assert.False(((StageMultiplayer)Stage.Current).foundWinner);

		me.AddKills(1);
		me.AddKills(4);
		EngineHost.RunFrames(2);
		Assert.True(((StageMultiplayer)Stage.Current).foundWinner);
		Assert.Equal(3, me.kills);
		Assert.Equal(0.4f, Time.timeScale);
	}

	// No player in the match has the full game: its HUD counts 90 s down (as the stage's start has it check), then the host
	// ends the match.
	[Fact]
	public void ADemoVersusMatchEndsAfter90Seconds()
	{
		Host();
		Phone.Versus(25);
		Phone.Hud();
		MultiplayerGUI.instance.CheckDemo();
		EngineHost.RunSeconds(89f);
		Assert.Equal("00:01", MultiplayerGUI.instance.timer.text);
		Assert.False(((StageMultiplayer)Stage.Current).foundWinner);

		EngineHost.RunSeconds(1.5f);
		Assert.True(((StageMultiplayer)Stage.Current).foundWinner);
	}

	// The magic drawn when the meter passes half: a player more than 5 kills behind the leader draws by the losing chances.
	[Theory]
	[InlineData(5, "Even")]
	[InlineData(6, "Behind")]
	public void APlayerFarBehindDrawsMagicByTheLosingChances(int guestKills, string drawn)
	{
		using (Meet(25))
		{
			StageMultiplayer stage = (StageMultiplayer)Stage.Current;
			stage.effects = new[] { "Even", "Behind" }.Select(icon =>
			{
				MagicEffectSettings settings = new GameObject(icon).AddComponent<MagicEffectSettings>();
				settings.icon = icon;
				settings.chance = icon == "Even" ? 100f : 0f;
				settings.losingChance = 100f - settings.chance;
				return settings.gameObject.AddComponent<MagicEffect>();
			}).ToList();
			NetworkPlayer.players[1].AddKills(guestKills);
			NetworkPlayer.Instance.IncreaseMagicFiller(0.6f);
			EngineHost.RunFrames(2);
			Assert.Equal(drawn, MultiplayerGUI.instance.center.spriteName);
		}
	}

	// The server fills a meter (kills and time do); the owner's HUD draws a magic, its button asks the server, and the magic
	// (+1 kill for its user, -2 for the others) runs on the server and shows on both phones.
	[Fact]
	public void AFullMagicMeterGivesAMagicWhoseEffectRunsOnBothPhones()
	{
		using (Device guest = Meet(25))
		{
			NetworkPlayer.players[1].IncreaseMagicFiller(1f);
			EngineHost.RunSeconds(0.3f);
			guest.Call("Tests", "Phone", "UseMagic");
			EngineHost.RunSeconds(0.3f);
			Assert.Equal("Guest 1, Host 0", guest.Call("Tests", "Phone", "Kills"));
			Assert.Equal("Host 0, Guest 1", Phone.Kills());
			Assert.Equal(0f, NetworkPlayer.players[1].magicFiller);
		}
	}

	[Fact]
	public void AMagicBoxGoesToTheFirstPlayerWhoPicksIt()
	{
		using (Device guest = Meet(25))
		{
			Phone.SpawnBox();
			EngineHost.RunFrames(3);
			guest.Call("Tests", "Phone", "Pick");
			EngineHost.RunFrames(2);
			Phone.Pick();
			EngineHost.RunSeconds(1f);
			Assert.Equal("90", guest.Call("Tests", "Phone", "Health"));
			Assert.Equal("50", Phone.Health());
		}
	}

	[Fact]
	public void NeitherPhonePassesAStageStateUntilBothReachIt()
	{
		using (Device guest = Meet())
		{
			Program.Command("press LobbyGUI.StartGame");
			Phone.Sync();
			EngineHost.RunSeconds(1f);
			Assert.Equal("waiting in StageStart", Phone.Synced());

			guest.Call("Tests", "Phone", "Sync");
			Assert.True(EngineHost.RunUntil(() => (string)guest.Call("Tests", "Phone", "Synced") == "passed in None", 2f));
			Assert.Equal("passed in None", Phone.Synced());
		}
	}

	[Fact]
	public void APlayerJoiningLateGetsTheEnemysCurrentHitPoints()
	{
		using (Device guest = Meet(25, () =>
		{
			Phone.Spawn();
			EngineHost.RunFrames(2);
			Phone.Shoot(NetworkPlayer.Instance, 45f);
		}))
		{
			Assert.Equal("55", guest.Call("Tests", "Phone", "EnemyHP"));
		}
	}

	// The host picks versus (then a kill target) or co-op (whose difficulty follows the number of players).
	[Theory]
	[InlineData(false, "2 players, first to 25, stage -5, Hard")]
	[InlineData(true, "2 players, first to 0, stage -6, Medium")]
	public void J33_TwoPlayersMeetInTheLobbyAndTheHostsChoiceStartsTheMatchOnBoth(bool coop, string match)
	{
		using (Device guest = Meet())
		{
			Assert.Equal("Host,Guest", Phone.Lobby());
			Guest(guest, "press LobbyGUI.Ready");
			EngineHost.RunFrames(3);
			Assert.Equal("False,True", string.Join(",", NetworkPlayer.players.Select(p => p.playerReady)));

			Program.Command("type LobbyGUI.coopToggle " + coop);
			Program.Command("press LobbyGUI.StartGame");
			EngineHost.RunFrames(2);
			if (!coop)
			{
				Program.Command("press MultiplayerSettingsGUI.Low");
			}
			EngineHost.RunFrames(3);
			Assert.Equal(match, Phone.Match());
			Assert.Equal(match, guest.Call("Tests", "Phone", "Match"));
		}
	}

	[Fact]
	public void SearchingPlayerWhoHearsNoGameHostsOne()
	{
		Host();
		NetworkGame game = NetworkGame.instance;
		TorderioDiscovery broadcast = game.GetComponent<TorderioDiscovery>();
		Assert.True(NetworkGame.IsHost && NetworkServer.active && game.client.isConnected);
		Assert.True(broadcast.isServer);
		Assert.StartsWith("S", broadcast.broadcastData);
		Assert.Equal(game.networkPort + 100, broadcast.broadcastPort);
	}

	// LanNetwork's own address is this machine's loopback one, so its discovery broadcast (127.0.0.255) stays on the machine;
	// only its first step runs, which records that address.
	[Theory]
	[InlineData("127.0.0.0", true)]
	[InlineData("127.0.0.2", false)]
	[InlineData("127.0.1.0", false)]
	[InlineData("::1", false)]
	public void J35_OnTheSameSubnetThePeerWithTheHigherLastByteHosts(string other, bool meHost)
	{
		GameObject go = new GameObject("LanNetwork");
		go.SetActive(false);
		LanNetwork lan = go.AddComponent<LanNetwork>();
		lan.Discover().MoveNext();
		Assert.Equal(meHost, lan.IsMeHost(System.Net.IPAddress.Parse(other)));
	}

	// Two phones in the lobby: this one (the host: it hears no game and hosts one) and a second player's, searching after it;
	// with a target, both hold the versus stage before the guest finds the game.
	Device Meet(int targetKills = 0, System.Action hosted = null)
	{
		Device guest = new Device("guest", DataDir + "/guest");
		guest.Call("Tests", "Phone", "Boot", "Guest");
		Host();
		Guest(guest, "press LanguageGUI.LangChoose");
		EngineHost.RunSeconds(1f);
		Guest(guest, "press MenuGUI.PlayMultiplayer");
		if (targetKills > 0)
		{
			Phone.Versus(targetKills);
			guest.Call("Tests", "Phone", "Versus", targetKills);
			hosted?.Invoke();
		}
		Assert.True(EngineHost.RunUntil(() => (string)guest.Call("Tests", "Phone", "Lobby") == "Host,Guest", 5f));
		if (targetKills > 0)
		{
			Phone.Hud();
			guest.Call("Tests", "Phone", "Hud");
		}
		return guest;
	}

	// This phone, from the menu's multiplayer button: it hears no game and hosts one.
	static void Host()
	{
		SaveTests.ForgetUser();
		Phone.Boot("Host");
		EngineHost.RunSeconds(2f);
		Program.Command("press LanguageGUI.LangChoose");
		EngineHost.RunSeconds(1f);
		Program.Command("press MenuGUI.PlayMultiplayer");
		Assert.True(EngineHost.RunUntil(() => NetworkPlayer.Instance, 5f));
	}

	static void Guest(Device guest, string command)
	{
		guest.Call("host", "Program", "Command", command);
	}

}

// One player's phone in a LAN match: the same calls run on the test's own engine and, through Device.Call, on the second
// player's (an engine and game of its own in this process).
public static class Phone
{
	static GameObject robot;

	public static void Boot(string nickname)
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		User.Current.Nickname = nickname;
	}

	// The names the lobby lists.
	public static string Lobby()
	{
		LobbyGUI lobby = Object.FindObjectsOfType<LobbyGUI>().FirstOrDefault();
		return lobby ? string.Join(",", lobby.players.Where(s => s.active.activeSelf).Select(s => s.name.text)) : "";
	}

	// The versus stage with its chapter, as the level scene holds them, and its enemy kind registered with the network.
	public static void Versus(int targetKills)
	{
		GameManager.Instance.StageNumber = -5;
		NetworkGame.TargetKills = targetKills;
		GameObject stageGo = new GameObject("Stage");
		stageGo.SetActive(false);
		stageGo.AddComponent<GameTime>();
		StageMultiplayer stage = stageGo.AddComponent<StageMultiplayer>();
		stage.StageNumber = -5;
		stage.ChapterNumber = 1;
		GameObject box = EngineHost.MakePrefab(new GameObject("HealthBox"));
		box.AddComponent<NetworkIdentity>();
		MagicBoxHealth health = box.AddComponent<MagicBoxHealth>();
		health.center = new GameObject("Center").transform;
		health.itemCenter = new GameObject("Item").transform;
		health.center.SetParent(box.transform);
		health.itemCenter.SetParent(box.transform);
		stage.boxes = new List<MagicBox> { health };
		stage.trapPrefabs = new List<MagicBox>();
		MagicEffectSettings magic = new GameObject("OneScore").AddComponent<MagicEffectSettings>();
		magic.chance = magic.losingChance = 100f;
		stage.effects = new List<MagicEffect> { magic.gameObject.AddComponent<MagicEffectOneScore>() };
		Chapter chapter = new GameObject("Chapter").AddComponent<Chapter>();
		chapter.gameObject.SetActive(false);
		chapter.transform.SetParent(stageGo.transform, false);
		chapter.Waves = new List<Wave>();
		chapter.Enemies = new List<Enemy>();
		stageGo.SetActive(true);
		chapter.gameObject.SetActive(true);
		Stage.Current = stage;
		stage.CurrentLevel = chapter;
		robot = EngineHost.MakePrefab(new GameObject("Robot"));
		robot.AddComponent<NetworkIdentity>();
		robot.AddComponent<Destroyable>().FullHP = 100f;
		robot.AddComponent<NetworkEnemy>();
		ClientScene.RegisterPrefab(robot);
	}

	// The battle HUD's multiplayer part, set up as GameGUI.Show does once the players are in.
	public static void Hud()
	{
		MultiplayerGUI.instance.Setup();
	}

	public static void Spawn()
	{
		NetworkServer.Spawn(Object.Instantiate(robot));
	}

	public static void SpawnBox()
	{
		NetworkServer.Spawn(Object.Instantiate(((StageMultiplayer)Stage.Current).boxes[0].gameObject));
	}

	// This phone's player, hurt to half of 100 HP, reaches for the magic box (as a fire press on it does).
	public static void Pick()
	{
		Player.Instance.FullHP = 100f;
		Player.Instance.HP = 50f;
		Player.Instance.Pick(Object.FindObjectsOfType<MagicBox>().First().gameObject);
	}

	public static string Health()
	{
		return Player.Instance.HP.ToString();
	}

	// The magic button of the battle HUD.
	public static void UseMagic()
	{
		NetworkPlayer.Instance.UseEffect();
	}

	// A shot of the player's (a bullet it owns) hits the first live enemy on the server.
	public static void Shoot(NetworkPlayer shooter, float damage)
	{
		Weapon shot = new GameObject("Bullet").AddComponent<Weapon>();
		shot.gameObject.AddComponent<Owner>().owner = shooter.GetComponent<Owner>();
		Object.FindObjectsOfType<NetworkEnemy>().First(e => !e.GetComponent<Destroyable>().dead).GetComponent<Destroyable>().TakeDamage(shot, damage, null);
	}

	// The hit points the server gives this phone's copy of the enemy.
	public static string EnemyHP()
	{
		return Object.FindObjectsOfType<NetworkEnemy>().First().HP.ToString();
	}

	// The kills the battle HUD shows, this phone's player first.
	public static string Kills()
	{
		return string.Join(", ", MultiplayerGUI.instance.playerGuis.Where(g => g.gameObject.activeSelf).Select(g => g.name.text + " " + g.score.text));
	}

	// How the match ended here: the winner the end window names, with its kills, and this stage's end.
	public static string End()
	{
		VersusEndLevelGUI end = Object.FindObjectsOfType<VersusEndLevelGUI>().FirstOrDefault();
		return end ? end.winner.text + " " + end.playerScores[0].score.text + " won: " + Stage.Current.State : "no end window";
	}

	static string synced;

	// The stage's start barrier, as GameManager's loading and the stage run it.
	public static void Sync()
	{
		synced = "waiting";
		GameManager.Instance.StartCoroutine(Barrier());
	}

	static IEnumerator Barrier()
	{
		yield return NetworkPlayer.SyncStates(NetworkPlayer.SyncState.StageStart);
		synced = "passed";
	}

	public static string Synced()
	{
		return synced + " in " + NetworkPlayer.Instance.NetworkcurrState;
	}

	public static string Match()
	{
		return NetworkGame.playersCount + " players, first to " + NetworkGame.TargetKills + ", stage " + GameManager.Instance.StageNumber + ", " + GameManager.Instance.difficulty;
	}
}
