using UnityEngine;
using Vuforia;

// The level the enemies live in, as GameManager sets one up when a stage starts: the main scene with the board in view,
// the local player at the camera, a stage and its chapter (stage 1, chapter 1, easy).
public abstract class EnemyTest : EngineTest
{
	protected readonly Stage stage;
	protected readonly Chapter chapter;
	protected readonly Player player;

	protected EnemyTest()
	{
		Goblin.barrelsCount = 0;
		PlayerPrefs.SetInt("PromoVid", 1);
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		GameManager game = GameManager.Instance;
		game.StageNumber = game.ChapterNumber = 1;
		Board.Current = Object.FindObjectsOfType<Board>()[0];
		Board.Current.Tracker = new GameObject("Seen").AddComponent<ImageTargetBehaviour>();
		Board.Current.Tracker.SetStatus(TrackableBehaviour.Status.TRACKED);
		game.arCamera.transform.position = new Vector3(0f, 2f, -4f);
		game.LocalPlayer.gameObject.SetActive(true);
		player = Player.Instance = game.Player = game.LocalPlayer;
		stage = new GameObject("Stage").AddComponent<Stage>();
		chapter = new GameObject("Chapter").AddComponent<Chapter>();
		chapter.transform.SetParent(stage.transform, false);
		chapter.Enemies = new System.Collections.Generic.List<Enemy>();
		Stage.Current = stage;
		stage.CurrentLevel = chapter;
	}

	// The named enemy spawned in the chapter at a point of the board, facing the player, as Chapter.InternalSpawn does.
	protected T Spawn<T>(string name, Vector3 at) where T : Component
	{
		GameObject go = Object.Instantiate(Creatures.Prefab(name));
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

	// The shots of the enemies' weapons flying now.
	protected static int Shots()
	{
		int n = 0;
		foreach (Weapon w in Object.FindObjectsOfType<Weapon>())
		{
			n += w.Side == Side.Bad && w.GetComponent<Rigidbody>() && w.GetComponent<Rigidbody>().velocity.sqrMagnitude > 0f ? 1 : 0;
		}
		return n;
	}
}
