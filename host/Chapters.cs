// The chapters, waves and modes that the stages hold, built from the game's own classes: which chapter class a
// stage's chapter uses (the campaign's formation chapters, the tutorial, the special chapters), the survival stage
// with its collections of chapters, and the crazy stage. The content is a stand-in (the real chapter prefabs are not
// shipped): a few waves of the stages' enemy each, with placeholder art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Chapters
{
	// The survival collections after the tutorial one: chapters of waves of one enemy each (the demo stops after 8).
	public const int SurvivalCollections = 3, SurvivalWaves = 4;

	static GameObject foe;

	// The chapter each named stage chapter uses instead of the stages' plain one.
	static readonly Dictionary<string, Func<Chapter>> special = new Dictionary<string, Func<Chapter>>
	{
		{ "Demo-3", Campaign }, { "Stage2-1", Air }, { "Stage2-2", Covers }, { "Stage2-3", Pillars }, { "Stage2-4", Golems },
		{ "Stage2-5", Mechs }, { "Stage3-1", Crazy }, { "Stage3-2", Depth }, { "Stage3-3", Prototype }, { "Stage3-4", Turrets },
		{ "Stage4-1", Endless }, { "Stage1-1", Tutorial }, { "Stage1-2", SecondTutorial }
	};

	// Puts the chapters into the stages' chapter prefabs and registers the survival stage and its chapters.
	public static void Register(GameObject enemy)
	{
		foe = enemy;
		foreach (KeyValuePair<string, Func<Chapter>> chapter in special)
		{
			Stage stage = Resources.Load<Stage>("Stages/" + chapter.Key);
			stage.Levels[0] = chapter.Value();
			stage.totalLives = Lives(stage.Levels[0].Waves);
		}
		Survival(Resources.Load<Stage>("Stages/Demo-1"));
		CrazyStage(Resources.Load<Stage>("Stages/Stage3-1"));
	}

	// A campaign chapter (J15): two enemies on either side of the player's line to the board, then two waves side by
	// side; the difficulty adds to the spawn delays.
	static Chapter Campaign()
	{
		Chapter1 chapter = Asset<Chapter1>("Campaign");
		chapter.gameObject.AddComponent<PowerChapterAdjustment>().game = GameID.Robots;
		chapter.Waves.Add(Wave<Wave2>(0.05f, 0.15f, 0.5f, 1f));
		Wave2 second = Wave<Wave2>(0f, 0.1f, 0.5f);
		second.ParallelWave = Wave<Wave2>(0f, 0.1f, 1f);
		chapter.Waves.Add(second);
		return chapter;
	}

	// The tutorial (J17): arrows on the board to walk along, hints, the fire button and crosshair shown at its end.
	static Chapter Tutorial()
	{
		Tutorial1 chapter = Asset<Tutorial1>("Tutorial");
		GameGUIChanges hud = chapter.gameObject.AddComponent<GameGUIChanges>();
		hud.Crosshair = false;
		chapter.ArrowPrefab = Arrow("Arrow", 90f);
		chapter.ArrowPrefabHalf = Arrow("ArrowHalf", 45f);
		chapter.Arrows = 2;
		chapter.Radius = 0.5f;
		chapter.HintMoveAround = Hint("HintMoveAround", "Move around the board");
		chapter.KeepMoving = Hint("KeepMoving", "Keep moving");
		chapter.YouGotHit = Hint("YouGotHit", "You got hit: keep moving");
		chapter.GoodJob = Hint("GoodJob", "Good job");
		chapter.YouTry = Hint("YouTry", "Now dodge their shots");
		chapter.Fire = Hint("Fire", "Fire!");
		chapter.Fire.gameObject.AddComponent<DestroyOnAction>().FireCheck = true;
		chapter.Fire.gameObject.AddComponent<HintPointConnector>().point = HintPoint.Point.Primary;
		chapter.Waves.Add(Wave<Wave2>(0f, 0f, 0.5f, 1f));
		return chapter;
	}

	static Chapter SecondTutorial()
	{
		Tutorial2 chapter = Asset<Tutorial2>("SecondTutorial");
		chapter.ArrowPrefab = Arrow("Arrow", 90f);
		chapter.ArrowPrefabHalf = Arrow("ArrowHalf", 45f);
		chapter.Radius = 0.5f;
		chapter.YouGotHit = Hint("YouGotHit", "You got hit: keep moving");
		chapter.Waves.Add(Wave<Wave2>(0f, 0.1f, 0.5f, 1f));
		return chapter;
	}

	// A tutorial arrow: an enemy of its own (TutArrow) drawn as a SmartArrow arc of the angle around the board, with
	// the walking shoes on it.
	static Enemy Arrow(string name, float angle)
	{
		Enemy arrow = Asset<Enemy>(name);
		TutArrow creature = arrow.gameObject.AddComponent<TutArrow>();
		arrow.creature = creature;
		creature.dest = arrow;
		creature.hitAnimations = creature.deadAnimations = creature.wakeAnimations = 0;
		SmartArrow arc = arrow.gameObject.AddComponent<SmartArrow>();
		arc.Count = 6;
		arc.Angle = angle;
		arc.BodyPrefab = Asset<MeshRenderer>("ArrowBody").gameObject;
		arc.HeadPrefab = Asset<MeshRenderer>("ArrowHead").gameObject;
		arrow.gameObject.AddComponent<ARVisible>();
		SmartShoes shoes = Prefabs.Add<SmartShoes>("Shoes", arrow.gameObject);
		shoes.Arrow = arc;
		shoes.animator = shoes.gameObject.AddComponent<Animator>();
		Prefabs.Fill(creature, 0);
		return arrow;
	}

	// A tutorial hint window with its text.
	static WindowGUI Hint(string name, string text)
	{
		InGameMessageGUI hint = Prefabs.Build<InGameMessageGUI>(name);
		hint.gameObject.AddComponent<Animator>();
		Prefabs.Add<UILabel>("Label", hint.gameObject).text = text;
		return hint;
	}

	// The special chapters (J16), each with its own part: a hole the flyers rise from, covers, pillars, golems with
	// lives, mechs sent to their places, crazy waves, a floor, endless prototype spawns, turrets with extra lives.
	static Chapter Air()
	{
		AirChapter chapter = Asset<AirChapter>("Air");
		chapter.HolePrefab = Asset<Transform>("Hole").gameObject;
		chapter.HolePrefabVR = Asset<Transform>("HoleVR").gameObject;
		chapter.Waves.Add(Wave<Wave>(0f, 0f, 0.5f, 0.5f));
		return chapter;
	}

	static Chapter Covers()
	{
		CoverChapter chapter = Asset<CoverChapter>("Covers");
		Cover cover = Asset<Cover>("Cover");
		cover.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.3f, 0.05f);
		chapter.coversPrefab = new[] { cover.gameObject };
		chapter.coversPositions = new[] { new Vector3(-0.3f, 0f, 0.2f), new Vector3(0.3f, 0f, 0.2f) };
		chapter.Waves.Add(Wave<Wave2>(0f, 0.1f, 0.5f, 1f));
		return chapter;
	}

	static Chapter Pillars()
	{
		PillarChapter chapter = Asset<PillarChapter>("Pillars");
		chapter.pillarPrefab = Asset<Pillar>("Pillar");
		chapter.pillarPrefab.Radiuses = new[] { 0.1f, 0.15f };
		chapter.pillarPrefab.AttackRadiuses = new[] { 0.2f, 0.25f };
		chapter.pillarPositions = new[] { new Vector3(-0.3f, 0f, 0f), new Vector3(0.3f, 0f, 0f) };
		chapter.Waves.Add(Wave<Wave>(0f, 0f, 0.5f, 0.5f));
		return chapter;
	}

	static Chapter Golems()
	{
		GolemChapter chapter = Asset<GolemChapter>("Golems");
		WaveGolem wave = Wave<WaveGolem>(0f, 0.2f, 0.5f, 1f);
		wave.MaxAlive = 1;
		wave.Lives = 3;
		wave.Angle = 30f;
		chapter.Waves.Add(wave);
		return chapter;
	}

	static Chapter Mechs()
	{
		MechChapter chapter = Asset<MechChapter>("Mechs");
		Wave2 wave = Wave<Wave2>(0.1f, 0.2f, 0.5f, 0.5f);
		wave.Angle = 40f;
		wave.TargetRadius = 0.3f;
		chapter.Waves.Add(wave);
		return chapter;
	}

	static Chapter Crazy()
	{
		CrazyChapter chapter = Asset<CrazyChapter>("Crazy");
		foreach (float height in new[] { 0f, 0.1f })
		{
			WaveCrazy wave = Wave<WaveCrazy>(0f, 0f, 0.5f, 0.5f);
			wave.SpawnRadius = 0.3f;
			wave.EnemyDistance = 0.2f;
			wave.MinHeight = wave.MaxHeight = height;
			chapter.Waves.Add(wave);
		}
		return chapter;
	}

	static Chapter Depth()
	{
		DepthChapter chapter = Asset<DepthChapter>("Depth");
		chapter._floor = Asset<MeshRenderer>("Floor").gameObject;
		chapter.Waves.Add(Wave<Wave>(0f, 0f, 0.5f));
		return chapter;
	}

	static Chapter Prototype()
	{
		PrototypeChapter chapter = Asset<PrototypeChapter>("Prototype");
		chapter.platform = Asset<MeshRenderer>("Platform").gameObject;
		chapter.Waves.Add(Wave<Wave>(0f, 0.1f, 1f, 1f));
		return chapter;
	}

	static Chapter Turrets()
	{
		TurretChapter chapter = Asset<TurretChapter>("Turrets");
		TurretWave wave = Wave<TurretWave>(0f, 0f, 0.5f, 1f);
		wave.Angle = 60f;
		wave.TargetRadius = 0.2f;
		wave.ExtraLives = 2;
		chapter.Waves.Add(wave);
		return chapter;
	}

	static Chapter Endless()
	{
		Chapter chapter = Asset<Chapter>("Endless");
		chapter.endless = true;
		chapter.Waves.Add(Wave<Wave>(0f, 0f, 0.5f));
		return chapter;
	}

	// The crazy stage (J19): its chapter's enemies hit harder and faster each play; a timer from the battle's start; the
	// pit stone and the end's sound, trigger, effect and movie.
	static void CrazyStage(Stage plain)
	{
		StageCrazy stage = Asset<StageCrazy>("Stage3-1");
		stage.Levels.Add(plain.Levels[0]);
		stage.MainGem = plain.MainGem;
		stage.BigGem = plain.BigGem;
		stage.TimeScore = plain.TimeScore;
		stage.totalLives = plain.totalLives;
		stage.DamageMultipler = new[] { 1.5f, 2f };
		stage.SpeedMultipler = new[] { 1.2f, 1.5f };
		PitStone pit = Prefabs.Add<PitStone>("PitStone", stage.gameObject);
		pit.gameObject.AddComponent<AudioSource>();
		Prefabs.Fill(pit, 0);
		stage.endSound = Asset<AudioSource>("EndSound").gameObject;
		stage.endTrigger = Asset<Transform>("EndTrigger").gameObject;
		stage.endEffect = Asset<ParticleSystem>("EndEffect").gameObject;
		stage.endMovie = Asset<UnityEngine.Video.VideoPlayer>("EndMovie").gameObject;
		EngineHost.RegisterResource("Stages/Stage3-1", stage);
	}

	// The crazy stage's end window shows the time survived.
	public static void EndWindows()
	{
		Prefabs.Fill(Windows.Get<InOutWindowGUI>("CrazyTimeGUI").gameObject.AddComponent<SetCrazyTime>(), 0);
	}

	// "Stages/Survival" (and its VR twin): a StageSurvival streaming its collections of chapters, the first being the VR
	// tutorial's; gems rain between collections.
	static void Survival(Stage plain)
	{
		StageSurvival stage = Asset<StageSurvival>("Survival");
		stage.MainGem = plain.MainGem;
		stage.BigGem = plain.BigGem;
		stage.TimeScore = plain.TimeScore;
		stage.gemPrefab = Prefabs.Build<Currency>("SurvivalGem");
		stage.gemPrefab.gameObject.AddComponent<SphereCollider>().radius = 0.05f;
		stage.gemSpawnParticle = Prefabs.Add<ParticleSystem>("GemSpawn", stage.gameObject);
		stage.asyncLevels = Enumerable.Range(0, SurvivalCollections + 1).Select(c => new StageAsync.ChapterAsyncCollection
		{
			asyncLevels = new List<ResourceLink> { Link("Stages/Survival/" + c, SurvivalChapter(c)) }
		}).ToList();
		stage.totalLives = SurvivalCollections * SurvivalWaves;
		EngineHost.RegisterResource("Stages/Survival", stage);
		EngineHost.RegisterResource("Stages/SurvivalVR", stage);
	}

	static Chapter SurvivalChapter(int collection)
	{
		Chapter chapter = Asset<Chapter>("Survival" + collection);
		chapter.gameObject.AddComponent<PowerChapterAdjustment>().game = GameID.Robots;
		for (int i = 0; i < SurvivalWaves; i++)
		{
			chapter.Waves.Add(Wave<Wave>(0f, 0f, 1.5f));
		}
		return chapter;
	}

	// The older levels (J16), which no stage holds any more: rows of the stages' enemy running in at a radius, and of
	// flyers at a height; each row's lives respawn it.
	public static RunWave RunWave()
	{
		RunWave level = Asset<RunWave>("RunWave");
		level.Rows = new[] { new RunWave.Row { EnemiesPrefab = new[] { foe }, Lives = new[] { 2 }, Radius = 0.2f, MaxSpawnRadius = 0.1f, SpawnDelay = 0.5f } };
		return level;
	}

	public static FlyWave FlyWave()
	{
		FlyWave level = Asset<FlyWave>("FlyWave");
		level.Rows = new[] { new FlyWave.Row { EnemiesPrefab = new[] { foe }, Lives = new[] { 2 }, SpawnRadius = 0.2f, MinHeight = 0.3f, MaxHeight = 0.5f } };
		return level;
	}

	// The survival and crazy lines of the battle HUD: the wave or time box, its tweens and particles; the tutorial's
	// hint point on the fire button.
	public static void HUD(GameGUI hud)
	{
		hud.FireButton.AddComponent<HintPoint>().point = HintPoint.Point.Primary;
		hud.CrazyTimer.SetActive(false);
		hud.CrazyTimer.AddComponent<TweenScale>();
		hud.CrazyTimerLabel.transform.SetParent(hud.CrazyTimer.transform, false);
		hud.CrazyTimerTweensOut = new UITweener[] { hud.CrazyTimer.AddComponent<TweenAlpha>() };
	}

	// A wave of the stages' enemy, one spawn per delay, within the radii around the board's centre.
	static T Wave<T>(float min, float max, params float[] delays) where T : Wave
	{
		T wave = ScriptableObject.CreateInstance<T>();
		wave.MinSpawnRadius = min;
		wave.MaxSpawnRadius = max;
		foreach (float delay in delays)
		{
			WaveEntity entity = ScriptableObject.CreateInstance<WaveEntity>();
			entity.Prefab = foe;
			entity.Delay = delay;
			wave.Spawns.Add(entity);
		}
		return wave;
	}

	static int Lives(IEnumerable<Wave> waves)
	{
		return waves.Sum(w => w.Spawns.Count + (w.ParallelWave ? Lives(new[] { w.ParallelWave }) : 0));
	}

	// A ResourceLink as the inspector sets it, to the prefab registered under the path.
	static ResourceLink Link(string path, Component prefab)
	{
		EngineHost.RegisterResource(path, prefab);
		var link = new ResourceLink();
		typeof(ResourceLink).GetField("path", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, "Assets/Resources/" + path + ".prefab");
		return link;
	}

	static T Asset<T>(string name) where T : Component
	{
		return EngineHost.MakePrefab(new GameObject(name)).AddComponent<T>();
	}
}
