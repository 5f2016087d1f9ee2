/*
 * Networked versus stage built on StageAsync. Waves repeat through the async chapter collections
 * and the stage never ends on its own. The host fills every player's magic meter each frame, and
 * the match ends when a player reaches the kill target. After each collection the chapter is
 * gridded out and a gem reward is thrown; that reward also sets skipNextGrow, so the wave that
 * follows starts without its wave sound. waveNumber counts the waves and feeds the end-of-level
 * report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StageMultiplayer : StageAsync
{
	public GameObject pointUI;
	protected List<GameObject> boxesInstances;
	public List<MagicBox> boxes;

	public List<MagicBox> trapPrefabs;

	public List<MagicEffect> effects;

	public Currency gemPrefab;

	public ParticleSystem gemSpawnParticle;

	public WindowGUI ClearedGUI;

	public int lastDemoWave;

	public KAudioClip nextWaveSound;

	public KAudioClip nextStageSound;

	/// <summary>
	/// Static, so the last wave reached can still be read after this stage instance is gone.
	/// </summary>
	public static int lastWave = 1;

	/// <summary>
	/// Weights that run parallel to boxes. Awake builds them, and SpawnBox uses them for its
	/// weighted pick.
	/// </summary>
	internal float[] boxChances;

	internal float lastSpawn;

	[NonSerialized]
	protected bool skipNextGrow;

	[HideInInspector]
	[NonSerialized]
	public int waveNumber;

	private bool survivalGUI;

	[NonSerialized]
	public bool foundWinner;

	public StageMultiplayer()
	{
		this.lastDemoWave = 8;
		this.waveNumber = 1;
		this.boxesInstances = new List<GameObject>();
	}

	/// <summary>
	/// Box and trap prefabs are registered with NetworkGame here, before SpawnBox or SpawnTrap can
	/// spawn them over the network.
	/// </summary>
	public void Awake()
	{
		foreach (MagicBox magicBox in this.boxes)
		{
			NetworkGame.RegisterPrefab(magicBox.gameObject);
		}
		foreach (MagicBox magicBox2 in this.trapPrefabs)
		{
			NetworkGame.RegisterPrefab(magicBox2.gameObject);
		}
		this.boxChances = (from b in this.boxes
		select b.chance).ToArray<float>();
	}

	public override void OnStageStart()
	{
		NetworkPlayer.Instance.CallCmdSetStatus(!GameManager.Instance.Demo);
		PortalManager.OpenPortal();
		MusicManager.PlayGame();
		Grader.ReportStartStage(this);
		this.DelayAction(0.7f, new Action(GUIManager.Instance.ShowGetReady));
		base.StartCoroutine(this.WaitForPlayers());
	}

	/// <summary>
	/// Gives players two seconds, then waits for every player to reach the StageStart sync state.
	/// If no level is queued, play starts through startWhenReady; otherwise StartLevel runs
	/// directly.
	/// </summary>
	public IEnumerator WaitForPlayers()
	{
		yield return new WaitForSeconds(2f);
		yield return base.StartCoroutine(NetworkPlayer.SyncStates(NetworkPlayer.SyncState.StageStart));
		User.Current.EventMultiplayerStart(NetworkPlayer.players.Count, NetworkGame.TargetKills);
		if (this.levelStack.Count == 0)
		{
			base.StartCoroutine(this.startWhenReady(0f));
		}
		else
		{
			this.StartLevel();
		}
		yield return new WaitForSeconds(1f);
		MultiplayerGUI.instance.CheckDemo();
		yield break;
	}

	private IEnumerator doStuff()
	{
		yield return new WaitForSeconds(10f);
		yield break;
	}

	public override IEnumerator LoadNextLevelAsync()
	{
		return base.LoadNextLevelAsync();
	}

	public override void OnLevelStart()
	{
		// Subscribes on each level start because each chapter raises its own wave event.
		Chapter.Current.NextWaveEvent += new Func<Wave, bool>(this.NextWaveEvent);
		StageMultiplayer.lastWave = this.waveNumber;
		base.OnLevelStart();
	}

	public override void OnStageEnd(Stage.EndState state)
	{
		// A win overrides the counter, so the reported wave count, waveNumber - 1, becomes 36, or
		// 8 in demo.
		if (state == Stage.EndState.Win)
		{
			if (!GameManager.Instance.Demo)
			{
				this.waveNumber = 37;
			}
			else
			{
				this.waveNumber = 9;
			}
		}
		User.Current.UpdateEndLevel(GameManager.Instance.selectedGame, this.StageNumber, this.ChapterNumber, state == Stage.EndState.Win, Grader.TimePlayed(), this.waveNumber - 1, -1f);
		User.Current.EventEndLevel(GameManager.Instance.selectedGame, this.StageNumber, this.ChapterNumber, state == Stage.EndState.Win, GameManager.Instance.DidRevive(), User.Current.Gems, this.waveNumber - 1, Mathf.RoundToInt(Grader.TimePlayed()));
	}

	public void Update()
	{
		// Runs only on the host during battle. Each player's magic filler rises by 1/25 per
		// unscaled second, which makes a full unit after 25 seconds.
		if (!(GameManager.State != GameState.Battle || !NetworkGame.IsHost))
		{
			foreach (NetworkPlayer networkPlayer in NetworkPlayer.players)
			{
				networkPlayer.IncreaseMagicFiller(Time.unscaledDeltaTime / 25f);
			}
		}
	}

	/// <summary>
	/// Players are checked in list order, so if two reach the target together the first one listed
	/// wins. foundWinner limits the match-ended RPC to one call until ResetKills.
	/// </summary>
	public virtual void CheckForVictory()
	{
		if (!this.foundWinner)
		{
			foreach (NetworkPlayer networkPlayer in NetworkPlayer.players)
			{
				if (networkPlayer.kills >= NetworkGame.TargetKills)
				{
					this.ReachedTargetKills(networkPlayer);
					break;
				}
			}
		}
	}

	public virtual void ReachedTargetKills(NetworkPlayer player)
	{
		if (!this.foundWinner)
		{
			this.foundWinner = true;
			player.CallRpcMatchEnded(player.gameObject);
		}
	}

	/// <summary>
	/// Waves with no spawns change nothing. Otherwise waveNumber goes up by one. The wave sound is
	/// scheduled one second before the first spawn's delay, but only from the second wave on and
	/// not for the wave right after a gem reward. Always returns true.
	/// </summary>
	protected virtual bool NextWaveEvent(Wave wave)
	{
		if (wave.Spawns.Count > 0)
		{
			bool isVR = GameManager.isVR;
			if (isVR)
			{
				GyroController.instance.Recenter();
			}
			StageMultiplayer.lastWave = this.waveNumber;
			if (!this.skipNextGrow)
			{
				// The wave number is copied so that the delayed callback tests the value from when
				// it was scheduled, not the value after the increment.
				int waveTemp = this.waveNumber;
				this.DelayAction(wave.Spawns[0].Delay - 1f, delegate
				{
					if (waveTemp > 1)
					{
						this.nextWaveSound.Play();
					}
				});
				this.waveNumber++;
			}
			else
			{
				this.waveNumber++;
				this.skipNextGrow = false;
			}
		}
		return true;
	}

	public bool IsEndOfStageBase()
	{
		return base.IsEndOfStage();
	}

	/// <summary>
	/// The stage never ends because chapters run out; IsEndOfStageBase keeps the base check
	/// reachable for subclasses.
	/// </summary>
	public override bool IsEndOfStage()
	{
		return false;
	}

	protected override IEnumerator OnNextChapter()
	{
		yield return new WaitForSeconds(0.2f);
		yield break;
	}

	protected override IEnumerator OnCollectionEnd()
	{
		yield return new WaitForSeconds(0.4f);
		// The level object is destroyed 0.1 s after the grid-out effect finishes.
		float time = this.gridOutChapter(this.CurrentLevel, 1f);
		UnityEngine.Object.Destroy(this.CurrentLevel.gameObject, time + 0.1f);
		yield return new WaitForSeconds(1.5f);
		// At the last collection the index wraps to 0 and every collection is reset, so the waves
		// loop.
		if (this.asyncIndex >= this.asyncLevels.Count - 1)
		{
			this.asyncIndex = 0;
			foreach (StageAsync.ChapterAsyncCollection chapterAsyncCollection in this.asyncLevels)
			{
				chapterAsyncCollection.Reset();
			}
		}
		yield return base.StartCoroutine(this.EarnGems());
		yield break;
	}

	internal virtual void SpawnBox(Vector3 position)
	{
		// Counts the live boxes first, then drops entries whose objects were destroyed, since
		// those compare equal to null.
		int num = 0;
		foreach (GameObject gameObject in this.boxesInstances)
		{
			if (gameObject)
			{
				num++;
			}
		}
		this.boxesInstances.RemoveAll((GameObject go) => go == null);
		// A box spawns on a Randomer.Chance(7f) roll or when more than 7 s have passed since the
		// last spawn. It still needs fewer than two live boxes and more than 20 s on the clock.
		if (Randomer.Chance(7f) || GameTime.TimePassed - this.lastSpawn > 7f)
		{
			if (num < 2 && GameTime.TimePassed > 20f)
			{
				MagicBox magicBox = this.boxes[Randomer.Gen(this.boxChances)];
				GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(magicBox.gameObject, position.ZeroY(), Quaternion.identity);
				gameObject2.transform.parent = Stage.Current.transform;
				// Sets the prefab's local scale again after parenting the box under the stage.
				gameObject2.transform.localScale = magicBox.transform.localScale;
				NetworkGame.Spawn(gameObject2);
				this.boxesInstances.Add(gameObject2.gameObject);
				this.lastSpawn = GameTime.TimePassed;
			}
		}
	}

	/// <summary>
	/// After the delay, forces a pickup with no collector.
	/// </summary>
	private IEnumerator autoDestroyBox(GameObject box, float secs = 3f)
	{
		yield return new WaitForSeconds(secs);
		box.GetComponent<MagicBox>().Pickup(null);
		yield break;
	}

	internal void SpawnTrap(Vector3 position)
	{
		MagicBox magicBox = this.trapPrefabs[Randomer.Range(0, this.trapPrefabs.Count)];
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(magicBox.gameObject, position, Quaternion.identity);
		gameObject.transform.parent = Stage.Current.transform;
		gameObject.transform.localScale = magicBox.transform.localScale;
		// Pulls the trap to within 1.5 units of the stage origin in local space.
		gameObject.transform.localPosition = Vector3.ClampMagnitude(gameObject.transform.localPosition, 1.5f);
		NetworkGame.Spawn(gameObject);
	}

	public IEnumerator EarnGems()
	{
		// VR reads the gem table one entry further along. Without table data the reward defaults
		// to 200.
		int realIndex = this.asyncIndex;
		bool isVR = GameManager.isVR;
		if (isVR)
		{
			realIndex++;
		}
		GemData gemsData = PowerManager.GetGemsData(GameManager.Instance.selectedGame, -2, realIndex);
		int gems = 200;
		if (gemsData != null)
		{
			gems = gemsData.gems;
		}
		yield return base.StartCoroutine(this.ThrowPickGems(gems));
		yield return new WaitForSeconds(0.5f);
		bool flag2 = this.waveNumber == 6 && GameManager.Instance.Demo;
		if (flag2)
		{
			Player.Instance.EquipWeapon(Player.Instance.weaponConfig.FindWeaponByID(WeaponID.Sniper), true);
		}
		yield break;
	}

	protected override IEnumerator OnNextCollection()
	{
		yield break;
	}

	/// <summary>
	/// Clears the winner flag and every player's kills so that a new round can be won.
	/// </summary>
	public void ResetKills()
	{
		this.foundWinner = false;
		foreach (NetworkPlayer networkPlayer in NetworkPlayer.players)
		{
			networkPlayer.Networkkills = 0;
		}
	}

	public override void OnLevelDestroy(Chapter level)
	{
	}

	/// <summary>
	/// The GridOut prefab is used only as a source of timings and sound. Both times are divided by
	/// speed, so speed 2 halves them. Returns the effect's total time so callers can schedule
	/// destruction.
	/// </summary>
	protected float gridOutChapter(Chapter level, float speed = 1f)
	{
		GridOutEffect component = (Resources.Load("GridOut") as GameObject).GetComponent<GridOutEffect>();
		GridEffectNew gridEffectNew = level.gameObject.AddComponent<GridEffectNew>();
		gridEffectNew.Reverse = true;
		gridEffectNew.material = (Resources.Load("GridOutMat") as Material);
		gridEffectNew.GridOutTime = component.GridOutTime * 1f / speed;
		gridEffectNew.GridInTime = component.GridInTime * 1f / speed;
		gridEffectNew.Sound = component.Sound;
		float result = 0f;
		gridEffectNew.StartGrinIn(ref result);
		return gridEffectNew.TotalTime();
	}

	public IEnumerator ThrowMagnet(int giveGem, float delayMagnet = 0f)
	{
		// Each gem starts at the board's origin with the prefab's scale and rotation, and it
		// carries giveGem as its value.
		Currency mag = UnityEngine.Object.Instantiate<Currency>(this.gemPrefab);
		mag.value = giveGem;
		mag.transform.parent = Board.Current.transform;
		mag.transform.localPosition = Vector3.zero;
		mag.transform.localScale = this.gemPrefab.transform.localScale;
		mag.transform.localRotation = this.gemPrefab.transform.localRotation;
		mag.ThrowAndCollect(300f, 150f, 1f);
		yield return new WaitForSeconds(13f);
		yield break;
	}

	public IEnumerator ThrowPickGems(int gems)
	{
		this.nextStageSound.Play();
		this.skipNextGrow = true;
		yield return new WaitForSeconds(0.4f);
		// Later collections throw more gems, each worth gems / visibleCount rounded down. For
		// example, 200 gems at asyncIndex 0 give four gems of 50, launched 0.125 s apart over half
		// a second.
		int visibleCount = 4 + this.asyncIndex;
		this.gemSpawnParticle.Play(true);
		float totalTime = 0.5f;
		int i = 0;
		while (i < visibleCount)
		{
			base.StartCoroutine(this.ThrowMagnet(gems / visibleCount, ((float)(visibleCount - i) * 0.1f + 0.1f) / 1f));
			yield return new WaitForSeconds(totalTime / (float)visibleCount);
			int num = i;
			i = num + 1;
		}
		this.gemSpawnParticle.Stop(true);
		yield return new WaitForSeconds(1f);
		yield break;
	}
}
