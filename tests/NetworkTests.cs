using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkTests : EngineTest
{
	[Fact]
	public void J34_ServerOwnedEnemyHitAndDeathReachTheOtherPlayersCopy()
	{
		NetworkEnemy server = StartVersusWithEnemy();
		NetworkEnemy copy = RemoteCopy();
		Destroyable copyHealth = copy.GetComponent<Destroyable>();
		Assert.Equal(100f, copy.HP);

		server.GetComponent<Destroyable>().TakeDamage(null, 30f, null);
		EngineHost.RunSeconds(0.2f);
		Assert.Equal(70f, server.HP);
		Assert.Equal(70f, copyHealth.HP);
		Assert.Equal(70f, copy.HP);
		Assert.False(copyHealth.dead);

		server.GetComponent<Destroyable>().TakeDamage(null, 100f, null);
		EngineHost.RunSeconds(0.2f);
		Assert.True(copyHealth.dead);
		Assert.Equal(0f, copyHealth.HP);
		Assert.Equal(0f, copy.HP);
	}

	[Fact]
	public void APlayerJoiningLateGetsTheEnemysCurrentHitPoints()
	{
		NetworkEnemy server = StartVersusWithEnemy();
		server.GetComponent<Destroyable>().TakeDamage(null, 45f, null);
		EngineHost.RunSeconds(0.2f);

		Connect();
		EngineHost.RunFrames(3);
		List<NetworkEnemy> copies = Copies();
		Assert.Equal(2, copies.Count);
		Assert.All(copies, c => Assert.Equal(55f, c.HP));
	}

	[Fact]
	public void J33_SearchingPlayerFindsTheHostedGameAndJoinsIt()
	{
		NetworkGame host = NewNetworkGame();
		host.Host();
		Assert.True(NetworkServer.active);
		Assert.True(NetworkGame.IsHost);

		NetworkGame joiner = NewNetworkGame();
		joiner.StartMultiplayer();
		TorderioDiscovery search = joiner.GetComponent<TorderioDiscovery>();
		Assert.True(search.isClient);
		Assert.True(EngineHost.RunUntil(() => search.GetServers().Count > 0, 5f));
		Assert.Equal(new List<string> { "127.0.0.1" }, search.GetServers());

		Assert.True(EngineHost.RunUntil(() => joiner.client != null && joiner.client.isConnected, 5f));
		EngineHost.RunFrames(3);
		Assert.Equal("127.0.0.1", joiner.networkAddress);
		Assert.Equal(2, host.players.Count);
		Assert.Single(joiner.client.connection.playerControllers);
	}

	[Fact]
	public void SearchingPlayerWhoHearsNoGameHostsOne()
	{
		NetworkGame game = NewNetworkGame();
		game.StartMultiplayer();
		EngineHost.RunSeconds(0.5f);
		Assert.False(NetworkServer.active);

		Assert.True(EngineHost.RunUntil(() => NetworkGame.IsHost, 5f));
		EngineHost.RunFrames(2);
		TorderioDiscovery broadcast = game.GetComponent<TorderioDiscovery>();
		Assert.True(broadcast.isServer);
		Assert.StartsWith("S", broadcast.broadcastData);
		Assert.Equal(game.networkPort + 100, broadcast.broadcastPort);
		Assert.True(NetworkServer.active);
		Assert.True(game.client.isConnected);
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

	// A versus stage (with its game clock) and its chapter as the level scene holds them, a host (NetworkGame) with a second player's
	// client connected and ready, and an enemy (100 HP) spawned by the server.
	NetworkEnemy StartVersusWithEnemy()
	{
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(1f);

		GameObject stageGo = new GameObject("Stage");
		stageGo.SetActive(false);
		stageGo.AddComponent<GameTime>();
		StageMultiplayer stage = stageGo.AddComponent<StageMultiplayer>();
		stage.boxes = new List<MagicBox>();
		stage.trapPrefabs = new List<MagicBox>();
		Chapter chapter = new GameObject("Chapter").AddComponent<Chapter>();
		chapter.gameObject.SetActive(false);
		chapter.transform.SetParent(stageGo.transform, false);
		chapter.Waves = new List<Wave>();
		chapter.Enemies = new List<Enemy>();
		stageGo.SetActive(true);
		chapter.gameObject.SetActive(true);
		Stage.Current = stage;
		stage.CurrentLevel = chapter;

		GameObject prefab = new GameObject("Robot");
		prefab.AddComponent<NetworkIdentity>();
		prefab.AddComponent<Destroyable>().FullHP = 100f;
		prefab.AddComponent<NetworkEnemy>();
		EngineHost.MakePrefab(prefab);

		NetworkGame game = NewNetworkGame();
		game.InitializeServer();
		ClientScene.RegisterPrefab(prefab);
		Connect();
		EngineHost.RunFrames(3);

		GameObject enemy = Object.Instantiate(prefab);
		NetworkServer.Spawn(enemy);
		EngineHost.RunFrames(2);
		Assert.Same(stage.transform, enemy.transform.parent);
		return enemy.GetComponent<NetworkEnemy>();
	}

	// The game's network manager with its networked player prefab.
	static NetworkGame NewNetworkGame()
	{
		GameObject player = EngineHost.MakePrefab(new GameObject("NetworkPlayer"));
		player.AddComponent<NetworkIdentity>();
		NetworkGame game = new GameObject("NetworkGame").AddComponent<NetworkGame>();
		game.playerPrefab = player;
		return game;
	}

	static NetworkClient Connect()
	{
		NetworkClient client = new NetworkClient();
		client.RegisterHandler(MsgType.Connect, m => ClientScene.Ready(m.conn));
		client.Connect("127.0.0.1", NetworkGame.instance.networkPort);
		return client;
	}

	static List<NetworkEnemy> Copies()
	{
		return Object.FindObjectsOfType<NetworkEnemy>().Where(e => !e.isServer).ToList();
	}

	static NetworkEnemy RemoteCopy()
	{
		List<NetworkEnemy> copies = Copies();
		Assert.Single(copies);
		return copies[0];
	}
}
