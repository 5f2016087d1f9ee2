using System;
using UnityEngine;
using Vuforia;

// The level the enemies live in, as GameManager sets one up when a stage starts: the main scene with the board in view,
// the local player at the camera, in battle, a stage (its lives and main gem as its prefab holds them) and its chapter
// (stage 1, chapter 2, easy: chapter 1 is the tutorial).
public abstract class EnemyTest : EngineTest, IDisposable
{
	protected readonly Stage stage;
	protected Chapter chapter;
	protected readonly Player player;

	protected EnemyTest()
	{
		Goblin.barrelsCount = 0;
		UnityEngine.Random.InitState(16);
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		GameManager game = GameManager.Instance;
		game.StageNumber = 1;
		game.ChapterNumber = 2;
		Board.Current = UnityEngine.Object.FindObjectsOfType<Board>()[0];
		Board.Current.Tracker = new GameObject("Seen").AddComponent<ImageTargetBehaviour>();
		Board.Current.Tracker.SetStatus(TrackableBehaviour.Status.TRACKED);
		game.arCamera.transform.position = new Vector3(0f, 2f, -4f);
		game.LocalPlayer.gameObject.SetActive(true);
		player = Player.Instance = game.Player = game.LocalPlayer;
		GameManager.State = GameState.Battle;
		stage = new GameObject("Stage").AddComponent<Stage>();
		stage.totalLives = 10;
		GameObject gem = new GameObject("Gem");
		gem.SetActive(false);
		stage.MainGem = gem.AddComponent<Coin>();
		Stage.Current = stage;
		Level(new GameObject("Chapter").AddComponent<Chapter>());
	}

	// The stage's current chapter.
	protected void Level(Chapter level)
	{
		chapter = level;
		chapter.transform.SetParent(stage.transform, false);
		chapter.Enemies = new System.Collections.Generic.List<Enemy>();
		stage.CurrentLevel = chapter;
	}

	// The statics the level set, reset for the next test.
	void IDisposable.Dispose()
	{
		GameManager.State = GameState.WaitingForBoard;
		Player.Instance = null;
		Stage.Current = null;
		Board.Current = null;
		Dispose();
	}

	// The named enemy (or stage object) spawned in the chapter at a point of the board, facing the player, as
	// Chapter.InternalSpawn does.
	protected T Spawn<T>(string name, Vector3 at) where T : Component
	{
		GameObject go = UnityEngine.Object.Instantiate(Creatures.Prefab(name));
		go.transform.parent = chapter.transform;
		go.transform.localPosition = at;
		Vector3 dir = player.transform.position - at;
		dir.y = 0f;
		go.transform.rotation = Quaternion.LookRotation(dir);
		Enemy enemy = go.GetComponent<Enemy>();
		if (enemy)
		{
			chapter.AddEnemy(enemy);
		}
		return go.GetComponent<T>();
	}

	// A shot of the player's hitting the enemy.
	internal static void Shoot(Creature creature, float damage)
	{
		Weapon shot = new GameObject("Shot").AddComponent<Weapon>();
		creature.dest.TakeDamage(shot, damage, null);
		UnityEngine.Object.Destroy(shot.gameObject);
	}

	// The shots the enemies' attacks fired (each AttackScript's shotEvent, as NetworkAttack hooks it), from Watch on.
	protected int fired;

	protected void Watch(Creature creature)
	{
		foreach (AttackScript attack in creature.GetComponentsInChildren<AttackScript>(true))
		{
			attack.shotEvent += (a, w, t, p, d) => fired++;
		}
	}

	protected static bool Until(Func<bool> condition, float seconds)
	{
		return EngineHost.RunUntil(condition, seconds);
	}
}
