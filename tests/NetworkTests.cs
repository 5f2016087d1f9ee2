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

	// The guest's shots do no damage on its own phone: they cross to the host as fire messages, where its player's copy
	// fires them again at the host's enemies, whose kills count for the guest; the first to the target wins on both phones.
	[Fact]
	public void J34_TheGuestsShotsCrossToTheHostWhereItsKillsWinTheVersusMatchOnBothPhones()
	{
		using (Device guest = Match(false))
		{
			NetworkGame.TargetKills = 2;
			Guest(guest, "press GameGUI.FirePress");
			EngineHost.RunFrames(5);
			Assert.Equal("0", guest.Call("Tests", "Phone", "ShotDamage"));
			Assert.True(EngineHost.RunUntil(() => Phone.End() != "no end window" && (string)guest.Call("Tests", "Phone", "End") != "no end window", 30f));

			Assert.Equal("Guest 2 won: Lose", Phone.End());
			Assert.Equal("Guest 2 won: Win", guest.Call("Tests", "Phone", "End"));
		}
	}

	// Co-op: the players clear the collections together; after the last one the match ends on both phones.
	[Fact]
	public void ACoopMatchEndsOnBothPhonesAfterTheLastCollection()
	{
		using (Device guest = Match(true))
		{
			Assert.True(EngineHost.RunUntil(() =>
			{
				Phone.KillAll();
				return Phone.End() != "no end window" && (string)guest.Call("Tests", "Phone", "End") != "no end window";
			}, 40f));
			Assert.Equal(Multiplayer.CoopCollections - 1, ((StageAsync)Stage.Current).asyncIndex);
			Assert.Equal("Host 0 won: Win", Phone.End());
			Assert.Equal("Host 0 won: Win", guest.Call("Tests", "Phone", "End"));
		}
	}

	// The versus stage's board tactics: during the match the host stands a shield block, which it spawns, at the board's
	// centre across its player's line of fire.
	[Fact]
	public void TheHostSpawnsAShieldBlockAtTheBoardsCentreAcrossItsPlayersLineOfFire()
	{
		using (Match(false))
		{
			Assert.True(EngineHost.RunUntil(() => { Phone.KillAll(); return Object.FindObjectsOfType<Shield>().Any(); }, 15f));
			Transform block = Object.FindObjectsOfType<Shield>().Single().transform;
			Assert.True(block.GetComponent<NetworkIdentity>().isServer);
			Assert.Equal(Stage.Current.transform.position, block.position);
			Assert.InRange(Vector3.Angle(block.forward, -Extender.ZeroY(Player.Instance.transform.position)), 0f, 1f);
		}
	}

	[Fact]
	public void ThePlayerReachingTheTargetWinsOnceAndKillsNeverDropBelowZeroOrCountAfterTheWin()
	{
		Host();
		Phone.Versus(3);
		Assert.True(EngineHost.RunUntil(Phone.Started, 1f));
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
		Assert.True(EngineHost.RunUntil(Phone.Started, 1f));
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
	[InlineData(5, "OneScore")]
	[InlineData(6, "Death")]
	public void APlayerFarBehindDrawsMagicByTheLosingChances(int guestKills, string drawn)
	{
		using (Meet(25))
		{
			Phone.Chances("OneScore", "Death");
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
			guest.Call("Tests", "Phone", "Chances", "OneScore", "OneScore");
			NetworkPlayer.players[1].IncreaseMagicFiller(1f);
			EngineHost.RunSeconds(0.3f);
			guest.Call("Tests", "Phone", "UseMagic");
			EngineHost.RunSeconds(0.3f);
			Assert.Equal("Guest 1, Host 0", guest.Call("Tests", "Phone", "Kills"));
			Assert.Equal("Host 0, Guest 1", Phone.Kills());
			Assert.InRange(NetworkPlayer.players[1].magicFiller, 0f, 0.1f);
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
			// A sphere bot takes damage once awake and open.
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectsOfType<SphereEnemy>().Any(e => e.Opened && e.enabled), 5f));
			Phone.Shoot(NetworkPlayer.Instance, 45f);
		}))
		{
			Assert.Equal("45", guest.Call("Tests", "Phone", "EnemyHP"));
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

			Begin(coop);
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
		try
		{
			guest.Call("Tests", "Phone", "Boot", "Guest");
			Host();
			Guest(guest, "press LanguageGUI.LangChoose");
			EngineHost.RunSeconds(1f);
			Guest(guest, "press MenuGUI.PlayMultiplayer");
			if (targetKills > 0)
			{
				Phone.Versus(targetKills);
				guest.Call("Tests", "Phone", "Versus", targetKills);
				Assert.True(EngineHost.RunUntil(() => Phone.Started() && (bool)guest.Call("Tests", "Phone", "Started"), 1f));
				hosted?.Invoke();
			}
			Assert.True(EngineHost.RunUntil(() => (string)guest.Call("Tests", "Phone", "Lobby") == "Host,Guest", 5f), "guest's lobby: " + guest.Call("Tests", "Phone", "Lobby") + ", host's: " + Phone.Lobby());
			if (targetKills > 0)
			{
				Phone.Hud();
				guest.Call("Tests", "Phone", "Hud");
			}
			return guest;
		}
		catch
		{
			// A second phone left running would be the next test's game.
			guest.Dispose();
			throw;
		}
	}

	// The host's choice in the lobby: versus (then the lowest kill target) or co-op.
	static void Begin(bool coop)
	{
		Program.Command("type LobbyGUI.coopToggle " + coop);
		Program.Command("press LobbyGUI.StartGame");
		EngineHost.RunFrames(2);
		if (!coop)
		{
			Program.Command("press MultiplayerSettingsGUI.Low");
		}
	}

	// Two phones in a match that the host started from the lobby: each loads the stage, finds the board and is in battle.
	Device Match(bool coop)
	{
		Device guest = Meet();
		Begin(coop);
		Assert.True(EngineHost.RunUntil(() => Phone.Scanning() && (bool)guest.Call("Tests", "Phone", "Scanning"), 20f));
		Program.Command("board found");
		Guest(guest, "board found");
		Assert.True(EngineHost.RunUntil(() => Phone.InBattle() && (bool)guest.Call("Tests", "Phone", "InBattle"), 15f));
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
	public static void Boot(string nickname)
	{
		// Both phones draw the same random numbers on every run (the search for a game waits a random while).
		Random.InitState(1);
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

	// The versus stage as the game loads it ("Stages/Multiplayer", GameManager.CreateStageAsync), its first chapter started
	// (over the next frames).
	public static void Versus(int targetKills)
	{
		GameManager.Instance.StageNumber = -5;
		NetworkGame.TargetKills = targetKills;
		GameManager.Instance.StartCoroutine(Load());
	}

	static IEnumerator Load()
	{
		yield return GameManager.Instance.StartCoroutine(GameManager.Instance.CreateStageAsync(-5, 1, new ValueHolder<float>()));
		GameManager.OnStageStart();
		Stage.Current.StartLevel();
	}

	public static bool Started()
	{
		return Chapter.Current;
	}

	public static bool Scanning()
	{
		return PlayerTests.Active<InOutWindowGUI>("ScannerGUI");
	}

	// In battle, with the HUD up.
	public static bool InBattle()
	{
		return GameManager.InBattle && PlayerTests.Active<GameGUI>();
	}

	// The chances the magic meter draws by: all for the first effect named, and for the second when far behind.
	public static void Chances(string even, string behind)
	{
		foreach (MagicEffectSettings settings in ((StageMultiplayer)Stage.Current).effects.Select(e => e.GetComponent<MagicEffectSettings>()))
		{
			settings.chance = settings.icon == even ? 100f : 0f;
			settings.losingChance = settings.icon == behind ? 100f : 0f;
		}
	}

	// The host kills the enemies standing (with no weapon: no one's kill).
	public static void KillAll()
	{
		foreach (Enemy enemy in Chapter.Current ? Chapter.Current.Enemies.Where(e => e && !e.dead).ToList() : new List<Enemy>())
		{
			enemy.Kill();
		}
	}

	// The damage of this phone's last shot.
	public static string ShotDamage()
	{
		return Object.FindObjectsOfType<Weapon>().Last(w => w.GetComponent<Owner>() && w.GetComponent<Owner>().owner == Player.Instance.GetComponent<Owner>()).Damage.ToString();
	}

	// The battle HUD's multiplayer part, set up as GameGUI.Show does once the players are in.
	public static void Hud()
	{
		MultiplayerGUI.instance.Setup();
	}

	// The host spawns an enemy of the chapter's first wave.
	public static void Spawn()
	{
		Chapter.Current.Spawn(Chapter.Current.Waves[0], 0);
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
