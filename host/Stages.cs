// The stage content the game loads from Resources and the battle parts of its main scene, built from the game's own
// classes. The content is a stand-in (the real stage, chapter and enemy prefabs are not shipped): five stages of five
// chapters and a three-chapter demo stage; each chapter is a Stage prefab holding one Chapter with one wave of the
// game's own enemies, with placeholder art.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vuforia;

public static class Stages
{
	public const int Count = 5, Chapters = 5, DemoChapters = 3;

	// Where the camera sees the board from while it is tracked (Vuforia moves the AR camera): far enough for the
	// game's step-back check (Shockwave.Distance * 1.4) and looking at the board's centre.
	public static Vector3 CameraPose = new Vector3(0f, 1.5f, -2f);

	// The enemy of each stage's plain chapters (the demo's is the first stage's), built with its stage's balance row: one
	// that stays where its wave sets it, the sphere bots of the first stages, then the turrets of stage 3's turret chapter.
	static readonly string[] Enemies = { "SphereBot", "SphereBot", "Turret", "Turret", "Turret" };

	public static void Register()
	{
		GameObject go = EngineHost.MakePrefab(new GameObject("Stages"));
		StagesDataManager manager = go.AddComponent<StagesDataManager>();
		manager.Robots = Catalogue(Prefabs.Child("Robots", go));
		manager.Fantasy = Catalogue(Prefabs.Child("Fantasy", go));
		EngineHost.RegisterResource("Stages", go);

		foreach (StageData stage in manager.Robots.Stages.Concat(new[] { manager.Robots.DemoStage }))
		{
			// Its number as GameManager counts the stages (the demo's is -4).
			int number = stage == manager.Robots.DemoStage ? -4 : System.Array.IndexOf(manager.Robots.Stages, stage) + 1;
			GameObject enemy = Creatures.Prefab(Enemies[Mathf.Max(number, 1) - 1], number);
			foreach (string chapter in stage.ChaptersNames)
			{
				EngineHost.RegisterResource("Stages/" + chapter, StagePrefab(chapter, enemy));
			}
			// The stage's thumbnail "GUI/<ThumbnailResource>", blank art that StagesGUI loads untyped.
			EngineHost.RegisterResource("GUI/" + stage.ThumbnailResource, new Texture2D(2, 2) { name = stage.ThumbnailResource });
		}
		global::Chapters.Register();
		foreach (string hint in new[] { "Hint", "FirstHint", "RankHint", "Survival", "Multiplayer" })
		{
			HintGUI prefab = Prefabs.Register<HintGUI>("RobotsHints/" + hint);
			prefab.hintLabel.text = prefab.hintMessage = hint;
			prefab.loadingTime = 4f;
		}
		StageRewards rewards = ScriptableObject.CreateInstance<StageRewards>();
		rewards.RewardList = Enumerable.Range(1, Count).Select(s => new StageReward { Stage = s, GemsReward = 100 * s, Rewards = new WeaponID[0] }).ToList();
		// As Unity loads an asset: its data first, then Awake.
		EngineHost.RegisterResource("StageRewards", Object.Instantiate(rewards));
	}

	// Resources "Stages": the stage catalogue of each game (StagesDataManager), as its prefab holds it. Five stages of
	// five chapters (the classic crown is won on stage 5 chapter 5), stage 1 open in the demo, and the demo stage.
	static StagesData Catalogue(GameObject go)
	{
		StagesData data = go.AddComponent<StagesData>();
		data.Stages = Enumerable.Range(1, Count).Select(s => Stage("Stage" + s, s == 1, Chapters)).ToArray();
		data.DemoStage = Stage("Demo", true, DemoChapters);
		return data;
	}

	static StageData Stage(string name, bool demo, int chapters)
	{
		return new StageData(GameID.Robots, 0)
		{
			Name = name,
			AvailableInDemo = demo,
			ThumbnailResource = name,
			ChaptersNames = Enumerable.Range(1, chapters).Select(c => name + "-" + c).ToArray(),
			ChaptersVRNames = new string[0],
			ChaptersBasicNames = new string[0]
		};
	}

	// "Stages/<chapter name>": the Stage that CreateStageAsync instantiates, with its chapter and the gems it hands out.
	static Stage StagePrefab(string name, GameObject enemy)
	{
		Stage stage = Prefabs.Asset<Stage>(name);
		stage.Levels.Add(Chapter(name, enemy));
		stage.MainGem = Prefabs.Asset<Coin>("Gem");
		stage.BigGem = Prefabs.Asset<Coin>("BigGem");
		// A Coin's own Awake hides Pickable's, which would set the transform it spins.
		stage.MainGem.objTransform = stage.MainGem.transform;
		stage.BigGem.objTransform = stage.BigGem.transform;
		stage.BigGem.Currency = 50;
		stage.TimeScore = 60f;
		stage.Exp = 100;
		stage.totalLives = stage.Levels.Sum(c => c.Waves.Sum(w => w.Spawns.Count));
		return stage;
	}

	static Chapter Chapter(string name, GameObject enemy)
	{
		Chapter chapter = Prefabs.Asset<Chapter>(name + " Chapter");
		Wave wave = ScriptableObject.CreateInstance<Wave>();
		// At the board's centre, where the camera's fixed pose aims.
		wave.MaxSpawnRadius = 0f;
		foreach (float delay in new[] { 0.5f, 1f })
		{
			WaveEntity entity = ScriptableObject.CreateInstance<WaveEntity>();
			entity.Prefab = enemy;
			entity.Delay = delay;
			wave.Spawns.Add(entity);
		}
		chapter.Waves.Add(wave);
		return chapter;
	}

	// The camera finds or loses the printed board: Vuforia reports the status and, while the board is tracked, places
	// the AR camera where it sees the board from.
	public static void See(bool found, Vector3? pose = null)
	{
		if (found && GameManager.Instance)
		{
			Transform camera = GameManager.Instance.arCamera.transform;
			camera.position = pose ?? CameraPose;
			camera.LookAt(Vector3.zero);
		}
		foreach (TrackableBehaviour tb in Object.FindObjectsOfType<TrackableBehaviour>())
		{
			tb.SetStatus(found ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
		}
	}
}
