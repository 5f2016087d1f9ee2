// The arcade from the host: the rank table (Resources "ArcadeRanks"), the arcade stage (Resources "Stages/VR", an
// ArcadeStage holding one arcade chapter per difficulty: the spreader's graphs, the score rewarder, the magling spreader
// and the teleport machine), its creatures (the rated monsters, the three maglings and their power-ups, the treasure),
// the in-game score box and the damage label of the main scene and the results window's own lines. Art stays a blank placeholder.
using System.Linq;
using UnityEngine;

public static class ArcadeMode
{
	// The ranks, from the first score up.
	public static readonly int[] RankScores = { 0, 150, 300, 500, 800, 1200 };

	public const int Difficulties = 5, StageNumber = -3;

	public static void Register()
	{
		ArcadeRanks ranks = ScriptableObject.CreateInstance<ArcadeRanks>();
		ranks.RankRanks = (ArcadeRanks.ArcadeRank[])System.Enum.GetValues(typeof(ArcadeRanks.ArcadeRank));
		ranks.RankSpriteNames = ranks.RankRanks.Select(r => r.ToString()).ToArray();
		ranks.RankScores = RankScores;
		EngineHost.RegisterResource("ArcadeRanks", ranks);
		EngineHost.RegisterResource("Stages/VR", StagePrefab());
		ArcadeWindows();
	}

	// "Stages/VR": the stage that StartArcade loads; it plays the chapter of the user's arcade difficulty.
	static ArcadeStage StagePrefab()
	{
		ArcadeStage stage = Prefabs.Build<ArcadeStage>("VR");
		stage.MainGem = Prefabs.Asset<Coin>("Gem");
		stage.BigGem = Prefabs.Asset<Coin>("BigGem");
		stage.BigGem.Currency = 50;
		Enemy[] monsters = { Monster("Bug", EnemyID.Spider, ArcadeGrader.Type.Bug, 1, 1, 10), Monster("Bone", EnemyID.Skeleton, ArcadeGrader.Type.Bone, 2, 2, 20), Monster("Goblin", EnemyID.Goblin, ArcadeGrader.Type.Goblin, 3, 3, 30) };
		GameEffectDropper[] maglings = { Magling<PartyTime>("PartyMagling"), Magling<TimeFreeze>("FreezeMagling"), Magling<TeleportEffect>("BadMagling") };
		stage.ArcadeDifficulties = Enumerable.Range(0, Difficulties).Select(d => Chapter(d, monsters, maglings)).ToArray();
		return stage;
	}

	// An arcade chapter: the monsters come faster and more at a time as the difficulty (and the game graph over the
	// time played) rises.
	static ArcadeSurvival Chapter(int difficulty, Enemy[] monsters, GameEffectDropper[] maglings)
	{
		ArcadeSurvival arcade = Prefabs.Asset<ArcadeSurvival>("Arcade" + (difficulty + 1));
		arcade.Slices = 10;
		arcade.EnemiesPrefab = monsters;
		arcade.GameGraph = AnimationCurve.Linear(0f, 0f, 120f, 1f);
		arcade.Graphs = arcade.gameObject.AddComponent<ArcadeGraphs>();
		arcade.Graphs.Monsters = AnimationCurve.Linear(0f, 3.5f + difficulty * 0.5f, 1f, 6f);
		arcade.Graphs.WaveDelay = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		arcade.Graphs.CloseChance = AnimationCurve.Linear(0f, 0f, 1f, 0.5f);
		arcade.Graphs.AwakeDelay = AnimationCurve.Linear(0f, 2f - difficulty * 0.2f, 1f, 0.5f);
		arcade.ChanceTimeline = maglings.Select(m => AnimationCurve.Linear(0f, 1f, 120f, 1f)).ToArray();
		arcade.Particles = new GameObject[0];
		arcade.ParticlesTime = new float[0];

		MaglingsSpreader spreader = arcade.gameObject.AddComponent<MaglingsSpreader>();
		spreader.Maglings = maglings.ToList();
		spreader.MaglingsChances = new[] { 40f, 30f, 30f };

		ScoreRewarder rewarder = arcade.gameObject.AddComponent<ScoreRewarder>();
		rewarder.Arcade = arcade;
		rewarder.BadEffect = Effect<TeleportEffect>("RedFlash");
		rewarder.CarefulHint = Hint("CarefulHint", "Careful: do not let them reach the machine");
		Prefabs.Fill(rewarder, 0);
		foreach (GameObject popup in new[] { rewarder.Score, rewarder.ScoreRed, rewarder.MissedPopup })
		{
			Prefabs.Popup(popup);
		}
		foreach (GameObject combo in new[] { rewarder.Combo3, rewarder.Combo4, rewarder.Combo5, rewarder.Combo6, rewarder.Combo7 })
		{
			Prefabs.Popup(combo).AddComponent<ComboGUI>().ScoreLabel = combo.GetComponentInChildren<UILabel>();
		}

		TeleportMachine machine = Prefabs.Add<TeleportMachine>("TeleportMachine", arcade.gameObject);
		machine.gameObject.AddComponent<Animator>();
		machine.gameObject.AddComponent<GridEffect>();
		machine.RayRenderer = Prefabs.Add<MeshRenderer>("Ray", machine.gameObject);
		machine.RadioTweenIn = machine.RayRenderer.gameObject.AddComponent<MaterialTween>();
		machine.RadioTweenOut = machine.RayRenderer.gameObject.AddComponent<MaterialTween>();
		machine.RadioTweenIn.enabled = machine.RadioTweenOut.enabled = false;
		machine.NoEntryHint = Hint("NoEntryHint", "Keep them away from the machine");
		machine.ProtectHint = Hint("ProtectHint", "Protect the machine");
		Prefabs.Fill(machine, 0);
		machine.RotatingNoEntry.SetActive(false);
		machine.Atom.SetActive(false);
		return arcade;
	}

	// An in-game hint window that closes itself.
	static WindowGUI Hint(string name, string text)
	{
		InGameMessageGUI hint = Prefabs.Build<InGameMessageGUI>(name);
		hint.gameObject.AddComponent<Animator>();
		Prefabs.Add<UILabel>("Label", hint.gameObject).text = text;
		hint.gameObject.AddComponent<DestroyOnAction>().Delay = 2.5f;
		return hint;
	}

	static T Effect<T>(string name) where T : GameEffect
	{
		T effect = Prefabs.Build<T>(name);
		effect.gameObject.AddComponent<AudioSource>();
		effect.Duration = 3f;
		Shader vineat = Shader.Find("Vineat");
		foreach (var f in typeof(T).GetFields().Where(f => f.FieldType == typeof(Shader)))
		{
			f.SetValue(effect, vineat);
		}
		return effect;
	}

	// A rated arcade monster (the kit of Creatures, its balance row the arcade's): walks from its slice to the teleport
	// machine (ArcadeAI); its rate sets its hit points and speed and is its score, shown over it (RateShow); its class
	// counts for the bonuses.
	static Enemy Monster(string name, EnemyID id, ArcadeGrader.Type type, int hp, int speed, int rate)
	{
		Creatures.Kit k = Creatures.New<Creature, ArcadeAI>(name, id, StageNumber);
		CreatureRate rating = k.go.AddComponent<CreatureRate>();
		rating.HPRate = hp;
		rating.SpeedRate = speed;
		rating.Rate = rate;
		k.go.AddComponent<CreatureClassifier>().type = type;
		k.go.AddComponent<RateShow>();
		k.go.AddComponent<GridEffectNew>().GridInTime = 0.5f;
		Creatures.Done(k);
		return k.enemy;
	}

	// A magling carrying its power-up; the teleport one is the bad magling that must not be shot.
	static GameEffectDropper Magling<T>(string name) where T : GameEffect
	{
		bool bad = typeof(T) == typeof(TeleportEffect);
		Creatures.Kit k = bad ? Creatures.New<Magling, BadMagelingAI>(name, EnemyID.BadMageling, StageNumber) : Creatures.New<Magling, MagelingAI>(name, EnemyID.Mageling, StageNumber);
		GameEffectDropper dropper = k.go.AddComponent<GameEffectDropper>();
		dropper.Effect = Effect<T>(typeof(T).Name);
		TeleportEffect teleport = dropper.Effect as TeleportEffect;
		if (teleport)
		{
			teleport.KillCreatures = true;
		}
		PartyTime party = dropper.Effect as PartyTime;
		if (party)
		{
			party.BackLine = 4;
			party.FrontLine = 3;
			party.Duration = 30f;
		}
		Creatures.Done(k);
		return dropper;
	}

	// The treasure: runs arcs about the board laughing, drops a gem when hit and poofs away after its hits.
	public static Treasure Treasure()
	{
		Creatures.Kit k = Creatures.New<Treasure, TreasureAI>("Treasure", EnemyID.Treasure, StageNumber);
		k.go.AddComponent<GemDropper>().ByHits = 3;
		k.ai.PuffParticle = EngineHost.MakePrefab(new GameObject("Puff"));
		Creatures.Done(k);
		return (Treasure)k.creature;
	}

	// The main scene's in-game score box (ArcadeGUI hides itself until the arcade shows it): the score, the best
	// score and one cross per miss.
	public static void AddTo(GUIManager gui)
	{
		ArcadeGUI box = Prefabs.Add<ArcadeGUI>("ArcadeGUI", gui.GuiParent);
		box.gameObject.AddComponent<AudioSource>();
		Prefabs.Fill(box, 0);
		box.Lives = Enumerable.Range(0, 3).Select(i => Prefabs.Add<UISprite>("X" + i, box.Xesbox)).ToArray();
		// The GUI's damage label, whose font and scale the monsters' rates take.
		gui.DamageUI = Prefabs.Add<UILabel>("DamageUI", gui.GuiParent);
		gui.DamageUI.gameObject.SetActive(false);
	}

	// The results window's own lines: its sound, the bonus bars' icons (an atlas of the bonus icons) and tweens, what it
	// shows only as it counts (particles, the new rank's lock) and the hint it opens.
	static void ArcadeWindows()
	{
		ArcadeEndGUI end = Windows.Get<ArcadeEndGUI>("ArcadeEnd");
		end.gameObject.AddComponent<AudioSource>();
		UIAtlas atlas = Prefabs.Add<UIAtlas>("Atlas", end.gameObject);
		atlas.spriteList = System.Enum.GetNames(typeof(ArcadeGrader.Icon)).Select(n => new UISpriteData { name = n.ToLower(), width = 64, height = 64 }).ToList();
		foreach (UISprite icon in new[] { end.Bar1Icon, end.Bar2Icon, end.Bar3Icon })
		{
			icon.atlas = atlas;
			icon.height = 64;
		}
		foreach (Transform bar in new[] { end.Bar1Tweener, end.Bar2Tweener, end.Bar3Tweener })
		{
			bar.gameObject.AddComponent<UIWidget>();
			bar.gameObject.AddComponent<TweenScale>();
		}
		end.ScoreLabel.gameObject.AddComponent<TweenScale>().duration = 0.3f;
		foreach (GameObject shown in new[] { end.Bar1Particle, end.Bar2Particle, end.Bar3Particle, end.ScoreParticle, end.NewRankLock, end.NewRankParticle })
		{
			shown.SetActive(false);
		}
		// The hint under the results, opened by the window itself.
		end.HintWindow.gameObject.SetActive(false);
		Prefabs.Add<UILabel>("Label", end.HintWindow.gameObject).text = "Shoot the maglings for power-ups";
	}
}
