// The LAN multiplayer parts of the main scene and of the window prefabs: the game's network manager (GameManager.Network)
// with its networked player, the battle HUD's multiplayer part, and the rows the lobby and the versus end window fill.
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Video;

public static class Multiplayer
{
	const int Players = 4;

	static GameGUI hud;
	static MultiplayerGUI hudMultiplayer;

	// GameManager.Network: the NetworkGame the lobby instantiates; its player prefab is the local player's kind of Player
	// with the networked player and the owner of its shots beside it.
	public static GameObject Network { get; private set; }

	public static void Register()
	{
		GameObject player = EngineHost.MakePrefab(new GameObject("NetworkPlayer"));
		player.AddComponent<NetworkIdentity>();
		player.AddComponent<Player>();
		player.AddComponent<Owner>();
		player.AddComponent<NetworkPlayer>();
		NetworkGame game = Prefabs.Build<NetworkGame>();
		game.gameObject.AddComponent<NetworkManagerHUD>();
		game.playerPrefab = player;
		Network = game.gameObject;

		hud = Prefabs.Build<GameGUI>();
		hudMultiplayer = Prefabs.Build<MultiplayerGUI>();
		hudMultiplayer.playerGuis = Enumerable.Range(1, Players).Select(i =>
		{
			MultiplayerPlayerGUI row = Prefabs.Add<MultiplayerPlayerGUI>("Player" + i, hudMultiplayer.parent.gameObject);
			row.name = Prefabs.Add<UILabel>("Name", row.gameObject);
			row.score = Prefabs.Add<UILabel>("Score", row.gameObject);
			row.score.gameObject.AddComponent<TweenScale>();
			return row;
		}).ToList();

		LobbyGUI lobby = Windows.Get<LobbyGUI>("LobbyGUI");
		lobby.players = Enumerable.Range(1, Players).Select(i =>
		{
			GameObject row = Prefabs.Child("Player" + i, lobby.playerList);
			return new LobbyGUI.Slot { active = row, name = Prefabs.Add<UILabel>("Name", row) };
		}).ToList();
		lobby.hostButtons.Add(Prefabs.Add<UIButton>("Start", lobby.playButtons));
		lobby.coopToggle.group = lobby.versusToggle.group = 1;
		lobby.versusToggle.value = true;

		VersusEndLevelGUI end = Windows.Get<VersusEndLevelGUI>("VersusEndWindow");
		end.playerScores = Enumerable.Range(1, Players).Select(i =>
		{
			GameObject row = Prefabs.Child("Score" + i, end.gameObject);
			return new VersusEndLevelGUI.PlayerScore { parent = row, name = Prefabs.Add<UILabel>("Name", row), score = Prefabs.Add<UILabel>("Score", row) };
		}).ToArray();
		end.BackButton.AddComponent<UIButton>();
		end.AgainButton.AddComponent<UIButton>();
	}

	// The main scene's network manager and battle HUD (hidden until a battle; its multiplayer part stays awake beside it),
	// and the announcer and win effect that the end of a match goes through.
	public static void Scene(GameManager game, GUIManager gui)
	{
		game.Network = Network;
		game.Announcer = Prefabs.Add<Announcer>("Announcer", game.gameObject);
		game.Announcer.gameObject.AddComponent<AudioSource>();
		CloseEffect win = Prefabs.Add<CloseEffect>("CloseEffects", game.gameObject);
		win.gameObject.SetActive(false);
		win.gameObject.AddComponent<AudioSource>();
		win.Movie = Prefabs.Add<VideoPlayer>("Movie", win.gameObject);
		win.Particle = Prefabs.Child("Particle", win.gameObject);
		game.CloseEffects = win.gameObject;
		gui.GameGUI = gui.GameGUINormal = Object.Instantiate(hud, gui.GuiParent.transform);
		gui.GameGUI.gameObject.SetActive(false);
		gui.GameGUI.multiplayer = Object.Instantiate(hudMultiplayer, gui.GuiParent.transform);
	}
}
