using System.IO;
using UnityEngine;
using Vuforia;
using Xunit;

public class ServicesTests : EngineTest
{
	// The main scene's manager object with the music source, as the "Loading" scene holds it.
	static MusicManager Music(AudioClip menu, AudioClip game)
	{
		GameObject go = new GameObject("Music");
		go.SetActive(false);
		go.AddComponent<AudioSource>().playOnAwake = false;
		MusicManager music = go.AddComponent<MusicManager>();
		music.MenuMusic = menu;
		music.GameMusic = game;
		music.GameVolume = 0.6f;
		go.SetActive(true);
		return music;
	}

	[Fact]
	public void J37_MusicCrossfadesFromMenuToGame()
	{
		AudioClip menu = new AudioClip("Menu", 60f), game = new AudioClip("Game", 60f);
		MusicManager music = Music(menu, game);

		MusicManager.PlayMenu();
		EngineHost.RunSeconds(0.1f);
		Assert.Same(menu, music.audio.clip);
		Assert.True(music.audio.isPlaying);
		Assert.InRange(music.audio.volume, 0.2f, 0.8f);
		EngineHost.RunSeconds(1.1f);
		Assert.Equal(1f, music.audio.volume, 2);

		MusicManager.PlayGame();
		EngineHost.RunSeconds(0.3f);
		Assert.Same(menu, music.audio.clip);
		EngineHost.RunSeconds(0.4f);
		Assert.Same(game, music.audio.clip);
		Assert.True(music.audio.isPlaying);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(0.6f, music.audio.volume, 2);
		Assert.True(music.audio.loop);
	}

	[Fact]
	public void TheSameTuneAgainKeepsPlayingAndFadeOutStopsIt()
	{
		AudioClip menu = new AudioClip("Menu", 60f);
		MusicManager music = Music(menu, null);
		MusicManager.PlayMenu();
		EngineHost.RunSeconds(2f);
		float played = music.audio.time;
		Assert.True(played > 1f);

		MusicManager.PlayMenu();
		EngineHost.RunSeconds(0.6f);
		Assert.True(music.audio.time > played);

		MusicManager.FadeOut();
		EngineHost.RunSeconds(0.6f);
		Assert.False(music.audio.isPlaying);
	}

	// The main scene with its board seen by the camera.
	static Board TrackedBoard()
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunFrames(2);
		Board board = Object.FindObjectsOfType<Board>()[0];
		board.transform.position = new Vector3(0f, 0.5f, 0f);
		ImageTargetBehaviour camera = new GameObject("Seen").AddComponent<ImageTargetBehaviour>();
		camera.SetStatus(TrackableBehaviour.Status.TRACKED);
		Board.Current = board;
		board.Tracker = camera;
		Assert.True(GameManager.Tracked());
		return board;
	}

	[Fact]
	public void J39_BlobShadowLiesUnderItsObjectOnTheBoard()
	{
		TrackedBoard();
		GameObject go = ShadowManager.Instance.gameObject;

		GameObject goblin = new GameObject("Goblin");
		goblin.transform.position = new Vector3(3f, 5f, 4f);
		goblin.transform.localScale = new Vector3(2f, 1f, 2f);
		goblin.AddComponent<PShadow>();
		EngineHost.RunSeconds(1.5f);

		Vector3[] quad = go.GetComponent<MeshFilter>().sharedMesh.vertices;
		Assert.Equal(new Vector3(2f, 0.5f, 3f), quad[0]);
		Assert.Equal(new Vector3(4f, 0.5f, 5f), quad[2]);
		Assert.True(go.GetComponent<Renderer>().enabled);

		goblin.transform.position = new Vector3(-1f, 8f, 0f);
		EngineHost.RunFrames(1);
		Assert.Equal(new Vector3(-2f, 0.5f, -1f), go.GetComponent<MeshFilter>().sharedMesh.vertices[0]);

		Object.Destroy(goblin);
		EngineHost.RunSeconds(0.5f);
		Assert.All(go.GetComponent<MeshFilter>().sharedMesh.vertices, v => Assert.Equal(Vector3.zero, v));
		EngineHost.RunFrames(1);
		Assert.False(go.GetComponent<Renderer>().enabled);
	}

	static void StartShots()
	{
		EngineHost.LoadScene("Loading");
		new GameObject("ScreenShots").AddComponent<ScreenShotManager>();
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void J40_ThreeShotsAStageAndAUserShotReplacesAnAutomaticOne()
	{
		StartShots();
		Assert.True(ScreenShotManager.Capture(false));
		Assert.True(ScreenShotManager.Capture(false));
		Assert.True(ScreenShotManager.Capture(false));
		Assert.False(ScreenShotManager.Capture(false));
		Assert.True(ScreenShotManager.Capture(true));
		EngineHost.RunFrames(3);

		Assert.Equal(3, ScreenShotManager.SSCount());
		Assert.Equal(Path.Combine(DataDir, "ScreenShot-0.png"), Path.GetFullPath(ScreenShotManager.GetPath(0)));
		for (int i = 0; i < 3; i++)
		{
			Assert.True(File.Exists(Path.Combine(DataDir, "ScreenShot-" + i + ".png")));
		}
		Assert.False(File.Exists(Path.Combine(DataDir, "ScreenShot-3.png")));
		Texture2D[] shots = ScreenShotManager.GetTextures();
		Assert.Equal(3, shots.Length);
		Assert.Equal(Screen.width, shots[0].width);
		Assert.Equal(1, ScreenShotManager.FindAvailable(true));
	}

	[Fact]
	public void WhenAllShotsAreTheUsersTheOldestIsOverwrittenAndANewStageStartsEmpty()
	{
		StartShots();
		for (int i = 0; i < 3; i++)
		{
			Assert.True(ScreenShotManager.Capture(true));
		}
		Assert.Equal(-1, ScreenShotManager.FindAvailable(false));
		Assert.Equal(0, ScreenShotManager.FindAvailable(true));
		Assert.Equal(1, ScreenShotManager.FindAvailable(true));

		GameManager.OnStageStart();
		Assert.Equal(0, ScreenShotManager.SSCount());
		Assert.True(ScreenShotManager.Capture(false));
		Assert.Equal(1, ScreenShotManager.SSCount());
	}
}
