// The LAN multiplayer parts of the main scene and of the window prefabs: the game's network manager (GameManager.Network)
// with its networked player, the battle HUD's multiplayer part, and the rows the lobby and the versus end window fill;
// the versus and co-op stages ("Stages/Multiplayer", "Stages/MultiplayerCoop"). Their content is a stand-in (the real
// prefabs are not shipped): chapters of networked sphere bots, magic boxes, traps and magic effects, placeholder art.
using System.Collections.Generic;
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
		Weapons.Arm(player.AddComponent<Player>());
		player.AddComponent<Owner>();
		player.AddComponent<NetworkPlayer>();
		// Each primary weapon of the multiplayer loadout sends its shots to the other phones (NetworkPlayer.GetIDByAttack
		// knows the primaries only).
		foreach (WeaponConfig.WConfig weapon in player.GetComponent<PlayerWeaponManager>().RobotsMultiplayer.Firsts)
		{
			weapon.Weapon.gameObject.AddComponent<NetworkAttack>();
		}
		NetworkGame game = Prefabs.Build<NetworkGame>();
		game.gameObject.AddComponent<NetworkManagerHUD>();
		game.playerPrefab = player;
		Network = game.gameObject;

		hud = Prefabs.Build<GameGUI>();
		hudMultiplayer = Prefabs.Build<MultiplayerGUI>();
		// Hidden until a match sets it up (Setup, CheckDemo).
		hudMultiplayer.parent.gameObject.SetActive(false);
		hudMultiplayer.demoParent.gameObject.SetActive(false);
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

		List<MagicBox> boxes = new List<MagicBox> { Box<MagicBoxHealth>("HealthBox", 60f), Box<MagicBoxWeapon>("WeaponBox", 40f) };
		((MagicBoxWeapon)boxes[1]).weapon = WeaponID.Laser;
		List<MagicBox> traps = new List<MagicBox> { Box<MagicBoxTrap>("TrapBox", 100f) };
		GameObject enemy = Enemy();
		StageMultiplayer versus = Stage<StageMultiplayer>("Multiplayer", boxes, traps, Enumerable.Range(1, VersusCollections).Select(c => Chapter("Versus" + c, enemy, 2)));
		// The versus stage's board tactics (BoardTactics): on the match host, a shield block at the board's centre across its
		// player's line of fire after each wave, placed again as the player circles; the host spawns it.
		GameObject block = Creatures.Shield("TacticsBlock");
		block.AddComponent<NetworkIdentity>();
		versus.gameObject.AddComponent<BoardTactics>().trapPrefab = block;
		Stage<StageMultiplayerCoop>("MultiplayerCoop", boxes, traps, Enumerable.Range(1, CoopCollections).Select(c => Chapter("Coop" + c, enemy, 1)));
	}

	public const int VersusCollections = 2, CoopCollections = 2;

	// A multiplayer stage: the multiplayer loadout, a collection per chapter (versus starts over after the last; co-op ends
	// there), survival's gems raining between collections, the +N label of a kill, the boxes a kill may leave, the traps and
	// the magic effects the meter draws from.
	static T Stage<T>(string name, List<MagicBox> boxes, List<MagicBox> traps, IEnumerable<ResourceLink> chapters) where T : StageMultiplayer
	{
		StageSurvival survival = Resources.Load<StageSurvival>("Stages/Survival");
		T stage = Prefabs.Asset<T>(name);
		stage.WeaponSet = WeaponConfig.WeaponConfigSets.RobotsMultiplayer;
		stage.MainGem = survival.MainGem;
		stage.BigGem = survival.BigGem;
		stage.TimeScore = survival.TimeScore;
		stage.gemPrefab = survival.gemPrefab;
		stage.gemSpawnParticle = Prefabs.Add<ParticleSystem>("GemSpawn", stage.gameObject);
		stage.nextWaveSound = new KAudioClip();
		stage.nextStageSound = new KAudioClip();
		stage.pointUI = EngineHost.MakePrefab(new GameObject("PointUI"));
		stage.pointUI.AddComponent<UIWidget>();
		Prefabs.Add<UILabel>("Label", stage.pointUI);
		stage.boxes = boxes;
		stage.trapPrefabs = traps;
		stage.effects = Effects(stage.gameObject);
		stage.asyncLevels = chapters.Select(c => new StageAsync.ChapterAsyncCollection { asyncLevels = new List<ResourceLink> { c } }).ToList();
		EngineHost.RegisterResource("Stages/" + name, stage);
		return stage;
	}

	// The magic effects, each with its icon and its chances for a player in the race and for one far behind.
	static List<MagicEffect> Effects(GameObject stage)
	{
		var effects = new List<MagicEffect>();
		T Effect<T>(string icon, float chance, float losingChance) where T : MagicEffect
		{
			T effect = Prefabs.Add<T>(icon, stage);
			Prefabs.Fill(effect, 0);
			MagicEffectSettings settings = effect.gameObject.AddComponent<MagicEffectSettings>();
			settings.icon = icon;
			settings.chance = chance;
			settings.losingChance = losingChance;
			settings.doubleChance = 20f;
			effects.Add(effect);
			return effect;
		}
		Effect<MagicEffectOneScore>("OneScore", 25f, 5f);
		Effect<MagicEffectHealth>("Health", 15f, 10f);
		Effect<MagicEffectSplash>("Splash", 15f, 5f).effect.useColorController = false;
		Effect<MagicEffectWeapon>("Weapon", 10f, 10f).weapon = new List<WeaponID> { WeaponID.Sniper, WeaponID.Laser };
		Effect<MagicEffectWeaponReset>("WeaponReset", 10f, 10f).breakEffects = new MagicEffectWeaponReset.BreakEffect[0];
		Effect<MagicEffectTrap>("Trap", 10f, 5f);
		Effect<MagicEffectTacticalTrap>("TacticalTrap", 5f, 5f);
		Effect<MagicEffectRetarget>("Retarget", 5f, 15f).pickSound = new KAudioClip();
		Effect<MagicEffectStar>("Star", 5f, 15f).musicFest = new KAudioClip { Clip = new AudioClip("Fest", 5f) };
		Effect<MagicEffectDeath>("Death", 0f, 20f);
		return effects;
	}

	// A box a kill may leave on the board: the player's crosshair picks it (a neutral target), the host spawns it.
	static T Box<T>(string name, float chance) where T : MagicBox
	{
		T box = Prefabs.Asset<T>(name);
		Prefabs.Fill(box, 0, "effect");
		box.gameObject.AddComponent<NetworkIdentity>();
		box.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
		box.side = Side.Neutral;
		box.FullHP = 1f;
		box.chance = chance;
		box.pickSound = new KAudioClip();
		return box;
	}

	// The enemy of every multiplayer wave: the sphere bot of the Creatures kit with survival's balance row, whose HP the
	// host owns (NetworkEnemy) and whose moves it sends (NetworkInterpolatedTransform).
	static GameObject Enemy()
	{
		GameObject enemy = Creatures.Prefab("SphereBot", -2);
		enemy.AddComponent<NetworkIdentity>();
		enemy.AddComponent<NetworkEnemy>();
		enemy.AddComponent<NetworkInterpolatedTransform>().sendRate = 10;
		return enemy;
	}

	// A chapter of waves of two bots each, which only the host spawns (NetworkChapter beside it).
	static ResourceLink Chapter(string name, GameObject enemy, int waves)
	{
		Chapter chapter = Prefabs.Asset<Chapter>(name);
		chapter.gameObject.AddComponent<NetworkIdentity>();
		chapter.gameObject.AddComponent<NetworkChapter>();
		chapter.gameObject.AddComponent<PowerChapterAdjustment>().game = GameID.Robots;
		chapter.Waves.AddRange(Enumerable.Range(0, waves).Select(w => Chapters.Wave<Wave>(enemy, 0f, 0.3f, 1f, 1.5f)));
		return Chapters.Link("Stages/Multiplayer/" + name, chapter);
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
