// The chapters, waves and modes that the stages hold, built from the game's own classes: which chapter class a
// stage's chapter uses (the campaign's formation chapter, the tutorials, the special chapters), the survival stage
// with its collections of chapters, and the crazy stage. The content is a stand-in (the real chapter prefabs are not
// shipped): a few waves of the enemies of host/Creatures.cs each, with placeholder art.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Chapters
{
	// The survival collections after the tutorial one: chapters of waves of one enemy each (the demo stops after 8).
	public const int SurvivalCollections = 3, SurvivalWaves = 4;

	// The chapter each named stage chapter uses instead of the stages' plain one.
	static readonly Dictionary<string, Func<Chapter>> special = new Dictionary<string, Func<Chapter>>
	{
		{ "Demo-3", Campaign }, { "Stage1-1", Tutorial }, { "Stage1-2", SecondTutorial }, { "Stage2-1", Air }, { "Stage2-2", Covers },
		{ "Stage2-3", Pillars }, { "Stage2-4", Golems }, { "Stage2-5", Mechs }, { "Stage3-1", Crazy }, { "Stage3-2", Depth },
		{ "Stage3-3", Prototype }, { "Stage3-4", Turrets }, { "Stage4-1", Endless }
	};

	// Puts the chapters into the stages' chapter prefabs and registers the survival and crazy stages.
	public static void Register()
	{
		foreach (KeyValuePair<string, Func<Chapter>> chapter in special)
		{
			Stage stage = Resources.Load<Stage>("Stages/" + chapter.Key);
			stage.Levels[0] = chapter.Value();
			stage.totalLives = Lives(stage.Levels[0].Waves);
		}
		Survival(Resources.Load<Stage>("Stages/Demo-1"));
		CrazyStage(Resources.Load<Stage>("Stages/Stage3-1"));
	}

	// A campaign chapter (J15): two sphere bots on either side of the player's line to the board, then two waves side
	// by side; the difficulty adds to the spawn delays.
	static Chapter Campaign()
	{
		Wave2 second = Wave<Wave2>("SphereBot", 0f, 0.1f, 0.5f);
		second.ParallelWave = Wave<Wave2>("SphereBot", 0f, 0.1f, 1f);
		Chapter1 chapter = Chapter<Chapter1>("Campaign", Wave<Wave2>("SphereBot", 0.05f, 0.15f, 0.5f, 1f), second);
		chapter.gameObject.AddComponent<PowerChapterAdjustment>().game = GameID.Robots;
		return chapter;
	}

	// The tutorial (J17): arrows on the board to walk along, hints, the fire button and crosshair shown at its end.
	static Chapter Tutorial()
	{
		Tutorial1 chapter = Chapter<Tutorial1>("Tutorial", Wave<Wave2>("SphereBot", 0f, 0f, 0.5f, 1f));
		chapter.gameObject.AddComponent<GameGUIChanges>().Crosshair = false;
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
		return chapter;
	}

	static Chapter SecondTutorial()
	{
		Tutorial2 chapter = Chapter<Tutorial2>("SecondTutorial", Wave<Wave2>("SphereBot", 0f, 0.1f, 0.5f, 1f));
		chapter.ArrowPrefab = Arrow("Arrow", 90f);
		chapter.ArrowPrefabHalf = Arrow("ArrowHalf", 45f);
		chapter.Radius = 0.5f;
		chapter.YouGotHit = Hint("YouGotHit", "You got hit: keep moving");
		return chapter;
	}

	// A tutorial arrow: an enemy of its own (TutArrow) drawn as a SmartArrow arc of the angle around the board, with
	// the walking shoes on it.
	static Enemy Arrow(string name, float angle)
	{
		Enemy arrow = Prefabs.Asset<Enemy>(name);
		TutArrow creature = arrow.gameObject.AddComponent<TutArrow>();
		arrow.creature = creature;
		creature.dest = arrow;
		creature.hitAnimations = creature.deadAnimations = creature.wakeAnimations = 0;
		SmartArrow arc = arrow.gameObject.AddComponent<SmartArrow>();
		arc.Count = 6;
		arc.Angle = angle;
		arc.BodyPrefab = Prefabs.Asset<MeshRenderer>("ArrowBody").gameObject;
		arc.HeadPrefab = Prefabs.Asset<MeshRenderer>("ArrowHead").gameObject;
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
		AirChapter chapter = Chapter<AirChapter>("Air", Wave<Wave>("Hover", 0f, 0f, 0.5f), Wave<Wave>("Bomber", 0f, 0f, 0.5f));
		chapter.HolePrefab = Prefabs.Asset<MeshRenderer>("Hole").gameObject;
		chapter.HolePrefabVR = Prefabs.Asset<MeshRenderer>("HoleVR").gameObject;
		return chapter;
	}

	static Chapter Covers()
	{
		CoverChapter chapter = Chapter<CoverChapter>("Covers", Wave<Wave2>("Cover", 0.3f, 0.4f, 0.5f, 1f));
		chapter.coversPrefab = new[] { Creatures.Prefab("CoverRock", 2) };
		chapter.coversPositions = new[] { new Vector3(-0.3f, 0f, 0.2f), new Vector3(0.3f, 0f, 0.2f) };
		return chapter;
	}

	static Chapter Pillars()
	{
		PillarChapter chapter = Chapter<PillarChapter>("Pillars", Wave<Wave>("Gladiator", 0f, 0.4f, 0.5f, 0.5f));
		chapter.pillarPrefab = Creatures.Prefab<Pillar>("Pillar", 2);
		chapter.pillarPositions = new[] { new Vector3(-0.4f, 0f, 0.2f), new Vector3(0.4f, 0f, 0.2f) };
		return chapter;
	}

	static Chapter Golems()
	{
		WaveGolem wave = Wave<WaveGolem>("Golem", 0f, 0.2f, 0.5f, 1f);
		wave.MaxAlive = 1;
		wave.Lives = 3;
		wave.Angle = 30f;
		return Chapter<GolemChapter>("Golems", wave);
	}

	static Chapter Mechs()
	{
		Wave2 wave = Wave<Wave2>("SmallMech", 0.3f, 0.4f, 0.5f, 0.5f);
		wave.Angle = 40f;
		wave.TargetRadius = 0.3f;
		return Chapter<MechChapter>("Mechs", wave);
	}

	static Chapter Crazy()
	{
		return Chapter<CrazyChapter>("Crazy", new[] { 0f, 0.1f }.Select(height =>
		{
			WaveCrazy wave = Wave<WaveCrazy>("Spider", 0f, 0f, 0.5f, 0.5f);
			wave.SpawnRadius = 0.3f;
			wave.EnemyDistance = 0.2f;
			wave.MinHeight = wave.MaxHeight = height;
			return wave;
		}).ToArray());
	}

	static Chapter Depth()
	{
		DepthChapter chapter = Chapter<DepthChapter>("Depth", Wave<Wave>("Spider", 0f, 0.3f, 0.5f));
		chapter._floor = Prefabs.Asset<MeshRenderer>("Floor").gameObject;
		return chapter;
	}

	static Chapter Prototype()
	{
		PrototypeChapter chapter = Chapter<PrototypeChapter>("Prototype", Wave<Wave>("SphereBot", 0f, 0.3f, 1f, 1f));
		chapter.platform = Prefabs.Asset<MeshRenderer>("Platform").gameObject;
		return chapter;
	}

	static Chapter Turrets()
	{
		TurretWave wave = Wave<TurretWave>("Turret", 0f, 0f, 0.5f, 1f);
		wave.Angle = 60f;
		wave.TargetRadius = 0.3f;
		wave.ExtraLives = 2;
		// First a surprise box at the centre, to shoot while the turrets come.
		TurretWave box = ScriptableObject.CreateInstance<TurretWave>();
		box.Spawns.Add(ScriptableObject.CreateInstance<WaveEntity>());
		box.Spawns[0].Prefab = Props.SurpriseBox().gameObject;
		return Chapter<TurretChapter>("Turrets", box, wave);
	}

	static Chapter Endless()
	{
		Chapter chapter = Chapter<Chapter>("Endless", Wave<Wave>("SphereBot", 0f, 0f, 0.5f));
		chapter.endless = true;
		return chapter;
	}

	// The crazy stage (J19): its chapter's enemies hit harder and faster each play; a timer from the battle's start; the
	// pit stone with its handle and the end's sound, trigger, effect and movie.
	static void CrazyStage(Stage plain)
	{
		StageCrazy stage = Prefabs.Asset<StageCrazy>("Stage3-1");
		stage.Levels.Add(plain.Levels[0]);
		stage.MainGem = plain.MainGem;
		stage.BigGem = plain.BigGem;
		stage.TimeScore = plain.TimeScore;
		stage.totalLives = plain.totalLives;
		stage.DamageMultipler = new[] { 1.5f, 2f };
		stage.SpeedMultipler = new[] { 1.2f, 1.5f };
		UnityEngine.Object.Instantiate(Creatures.Prefab("PitStone", 3), stage.transform);
		PitHandle(stage);
		stage.endSound = Prefabs.Asset<AudioSource>("EndSound").gameObject;
		stage.endTrigger = Prefabs.Asset<Transform>("EndTrigger").gameObject;
		stage.endEffect = Prefabs.Asset<ParticleSystem>("EndEffect").gameObject;
		stage.endMovie = Prefabs.Asset<UnityEngine.Video.VideoPlayer>("EndMovie").gameObject;
		EngineHost.RegisterResource("Stages/Stage3-1", stage);
	}

	// The pit's handle at the board's edge (PitHandle), a trigger on a kinematic body: the player who reaches it starts the
	// pit's wheel and strip, hides its message, raises the stone and wins the chapter.
	static void PitHandle(Stage stage)
	{
		global::PitHandle handle = Prefabs.Add<global::PitHandle>("PitHandle", stage.gameObject);
		handle.transform.localPosition = new Vector3(0.8f, 0.1f, 0f);
		BoxCollider reach = handle.gameObject.AddComponent<BoxCollider>();
		reach.size = Vector3.one * 0.2f;
		reach.isTrigger = true;
		handle.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		handle.handSpritePrefab = Prefabs.Asset<UISprite>("Hand");
		Prefabs.Fill(handle, 0, "handSprite", "objTransform");
		Rotate wheel = handle.wheelTransfrom.gameObject.AddComponent<Rotate>();
		wheel.Dir = Vector3.forward;
		wheel.Speed = 90f;
		wheel.enabled = false;
		handle.stripTransfrom.gameObject.AddComponent<MeshRenderer>();
		UVMover strip = handle.stripTransfrom.gameObject.AddComponent<UVMover>();
		strip.Speed = Vector2.up;
		strip.enabled = false;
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
		StageSurvival stage = Prefabs.Asset<StageSurvival>("Survival");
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
		Chapter chapter = Chapter<Chapter>("Survival" + collection, Enumerable.Range(0, SurvivalWaves).Select(w => Wave<Wave>("SphereBot", 0f, 0f, 1.5f)).ToArray());
		chapter.gameObject.AddComponent<PowerChapterAdjustment>().game = GameID.Robots;
		return chapter;
	}

	// The older levels (J16), which no stage holds any more: rows of spiders running in at a radius, and of hover drones
	// at a height (done once they are shot down); each row's lives respawn it.
	public static RunWave RunWave()
	{
		RunWave level = Prefabs.Asset<RunWave>("RunWave");
		level.Rows = new[] { new RunWave.Row { EnemiesPrefab = new[] { Creatures.Prefab("Spider") }, Lives = new[] { 2 }, Radius = 0.3f, MaxSpawnRadius = 0.6f, SpawnDelay = 0.5f } };
		return level;
	}

	public static FlyWave FlyWave()
	{
		FlyWave level = Prefabs.Asset<FlyWave>("FlyWave");
		level.waitForDeath = false;
		level.Rows = new[] { new FlyWave.Row { EnemiesPrefab = new[] { Creatures.Prefab("Hover") }, Lives = new[] { 2 }, SpawnRadius = 0.4f, MinHeight = 0.3f, MaxHeight = 0.5f } };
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

	// A chapter prefab of T with its waves.
	static T Chapter<T>(string name, params Wave[] waves) where T : Chapter
	{
		T chapter = Prefabs.Asset<T>(name);
		chapter.Waves.AddRange(waves);
		return chapter;
	}

	// A wave of the named enemy, one spawn per delay, within the radii around the board's centre.
	static T Wave<T>(string enemy, float min, float max, params float[] delays) where T : Wave
	{
		return Wave<T>(Creatures.Prefab(enemy), min, max, delays);
	}

	public static T Wave<T>(GameObject enemy, float min, float max, params float[] delays) where T : Wave
	{
		T wave = ScriptableObject.CreateInstance<T>();
		wave.MinSpawnRadius = min;
		wave.MaxSpawnRadius = max;
		foreach (float delay in delays)
		{
			WaveEntity entity = ScriptableObject.CreateInstance<WaveEntity>();
			entity.Prefab = enemy;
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
	public static ResourceLink Link(string path, Component prefab)
	{
		EngineHost.RegisterResource(path, prefab);
		var link = new ResourceLink();
		typeof(ResourceLink).GetField("path", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(link, "Assets/Resources/" + path + ".prefab");
		return link;
	}
}
