/*
 * Runs a wave in which rows of enemies appear one at a time on a ring around the level and turn to
 * face the player. Begin turns off the board's ground collider, board collider and shock wave,
 * schedules the particle effects and places the fixed enemies. It then starts one coroutine per
 * row, and a row can be set to wait until the previous row's coroutine finishes. Every spawn, and
 * every skipped spawn, lowers both the row's own counter for that slot and the shared lives
 * counter. The wave only reports a win once that shared counter reaches zero, and End turns the
 * board parts back on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class FlyWave : Level
{
	[Serializable]
	public partial class Row
	{
		/// <summary>
		/// Seconds a row waits after it starts, counted after any wait for the previous row.
		/// </summary>
		public float StartDelay;
		/// <summary>
		/// Seconds to wait after a spawn succeeds; when no slot can spawn, the row instead checks
		/// again every 0.1 s.
		/// </summary>
		public float SpawnDelay = 0.5f;
		/// <summary>
		/// Each spawn height is picked at random between MinHeight and MaxHeight.
		/// </summary>
		public float MinHeight;
		public float MaxHeight;
		/// <summary>
		/// Horizontal distance from the level's origin to each spawn point.
		/// </summary>
		public float SpawnRadius;
		/// <summary>
		/// Minimum distance a new spawn point should keep from the previous one; after 20 random
		/// tries the last point is used anyway.
		/// </summary>
		public float EnemyDistance;
		/// <summary>
		/// Holds the current instance for each slot, with the same index as the prefab; Begin
		/// resizes it.
		/// </summary>
		[HideInInspector]
		public Enemy[] Enemies;
		/// <summary>
		/// Number of spawns for each slot; runtime code only reads it, so the configured totals
		/// stay the same.
		/// </summary>
		public int[] Lives;
		/// <summary>
		/// Copy of Lives that spawning counts down, made fresh each time the row starts.
		/// </summary>
		[HideInInspector]
		public int[] livesLeft;
		public bool WaitForPrevious;
	}

	public Row[] Rows;
	/// <summary>
	/// Total from the last TotalEnemies call, used as the base for TotalEnemiesDead.
	/// </summary>
	private int totalLives;
	/// <summary>
	/// Spawns still left across all rows; every row coroutine reads and lowers this one counter.
	/// </summary>
	private int lives;

	public override IEnumerator Begin()
	{
		started = false;
		yield return 0;

		Board.Current.GroundCollider.SetActive(false);
		Board.Current.BoardCollider.SetActive(false);
		Board.Current.ShockWave.gameObject.SetActive(false);

		for (int i = 0; i < Particles.Length; i++)
		{
			float time = 0;
			if (ParticlesTime.Length > i) time = ParticlesTime[i];
			this.DelayAction(time, (indx) =>
			{
				GameObject part = GameObject.Instantiate(Particles[indx], transform.position, Quaternion.identity);
				part.transform.parent = Stage.Current.transform;
				part.transform.localPosition = Vector3.zero;
				part.transform.localScale = Particles[indx].transform.localScale;
				part.transform.localRotation = Particles[indx].transform.localRotation;
			}, i);
		}

		yield return new WaitForSeconds(0.25f);

		started = true;

		// Flattened to the horizontal plane, so the height difference to the player does not tilt
		// the spawn ring.
		SpawnDir = GameManager.Instance.Player.transform.position - transform.position;
		SpawnDir.y = 0;
		SpawnDir.Normalize();

		Enemies = new List<Enemy>();

		// Vector3.Angle gives 0 to 180; the x sign picks the side. For example, 90 with cross.x >
		// 0 becomes 90, otherwise 270, and 0 becomes 180 in both branches.
		float angle = Vector3.Angle(transform.forward, SpawnDir);

		Vector3 cross = transform.TransformDirection(SpawnDir);
		if (cross.x > 0)
		{
			angle = -angle + 180;
		}
		else
		{
			angle = 180 + angle;
		}
		for (int i = 0; i < EnemiesPrefab.Length; i++)
		{
			var enemy = GameObject.Instantiate(EnemiesPrefab[i]);
			enemy.RestoreHP();
			enemy.transform.parent = transform;
			Vector3 dir = GameManager.Instance.Player.transform.position - transform.position;
			dir.y = 0;
			dir.Normalize();

			enemy.transform.localPosition = EnemiesPosition[i];

			enemy.transform.RotateAround(transform.position, transform.up, angle);
			enemy.transform.localScale = EnemiesPrefab[i].transform.localScale;
			dir = GameManager.Instance.Player.transform.position - enemy.transform.position;
			dir.y = 0;
			dir.Normalize();
			enemy.transform.rotation = Quaternion.LookRotation(dir);
			AddEnemy(enemy);
		}

		foreach (var row in Rows)
		{
			row.Enemies = new Enemy[row.EnemiesPrefab.Length];
		}

		// Also caches totalLives, so the dead count starts at zero.
		lives = TotalEnemies();
		Coroutine prevCoroutine = null;
		int index = 0;
		// Each row gets the coroutine of the row before it, so a row with WaitForPrevious yields
		// on it.
		foreach (var row in Rows)
		{
			prevCoroutine = StartRow(row, prevCoroutine, index++);
		}
	}

	public Coroutine StartRow(Row row, Coroutine prev, int index)
	{
		return StartCoroutine(startRow(row, prev, index));
	}

	private IEnumerator startRow(Row row, Coroutine prev, int index)
	{
		if (prev != null && row.WaitForPrevious)
		{
			yield return prev;
		}

		// Copying means a restarted row begins again with its full counts.
		row.livesLeft = row.Lives.Clone() as int[];

		yield return new WaitForSeconds(row.StartDelay);

		bool cont = true;
		// Stops when the shared lives run out, when the level ends or when every slot of this row
		// has used its lives.
		while (lives > 0 && !end && cont)
		{
			if (SpawnNext(row))
			{
				yield return new WaitForSeconds(row.SpawnDelay);
			}
			else
			{
				yield return new WaitForSeconds(0.1f);
			}

			cont = false;
			foreach (var l in row.livesLeft)
			{
				if (l > 0) cont = true;
			}
		}

		// Then waits frame by frame until this row's spawned enemies are all gone or dead, or
		// until the level's object is destroyed.
		while (gameObject)
		{
			cont = false;
			for (int i = 0; i < row.Enemies.Length; i++)
			{
				if (row.Enemies[i] != null && !row.Enemies[i].dead) { cont = true; break; }
			}
			if (!cont) break;
			yield return 0;
		}

		// Each row that finishes raises the wave-end event on its own.
		if (lives >= 0)
		{
			Stage.Current.WaveEndEvent.Invoke();
		}
	}

	/// <summary>
	/// Starts far away so the first distance check passes; it is static, so all waves share one
	/// last spawn point.
	/// </summary>
	static Vector3 lastPosition = Vector3.one * 100000;

	/// <summary>
	/// Spawns at most one object per call, for the first slot that has lives left and no live
	/// instance, and returns true when it spawns one.
	/// </summary>
	public bool SpawnNext(Row row)
	{
		float angle = Vector3.Angle(transform.forward, SpawnDir);

		Vector3 cross = transform.TransformDirection(SpawnDir);
		if (cross.x > 0)
		{
			angle = -angle + 180;
		}
		else
		{
			angle = 180 + angle;
		}

		var list = GameManager.Instance.CurrentStage.StageObjects;
		for (int i = 0; i < row.EnemiesPrefab.Length; i++)
		{
			if (row.livesLeft[i] > 0)
			{
				if (row.Enemies[i] == null || row.Enemies[i].dead)
				{
					// A matching prefab already present in the stage counts as a used life and is
					// not spawned again.
					bool contains = false;
					foreach (var obj in list)
					{
						if (obj.prefab == row.EnemiesPrefab[i])
						{
							contains = true;
							break;
						}
					}

					if (contains)
					{
						row.livesLeft[i]--;
						lives--;
						continue;
					}

					var go = GameObject.Instantiate(row.EnemiesPrefab[i]);
					var enemy = go.GetComponent<Enemy>();
					var stage = go.GetComponent<StageObject>();
					// Objects with a StageObject are tagged with their prefab for the check above,
					// and only those without one are parented to the level.
					if (stage != null)
					{
						stage.prefab = row.EnemiesPrefab[i];
					}
					else
					{
						go.transform.parent = transform;
					}
					// Picks a random direction on the horizontal circle, then sets the radius and
					// a random height, up to 20 tries.
					for (int j = 0; j < 20; j++)
					{
						Vector3 v = new Vector3(UnityEngine.Random.Range(-10f, 10f), 0, UnityEngine.Random.Range(-10f, 10f));
						v.Normalize();
						go.transform.localPosition = row.SpawnRadius * v + Vector3.up * UnityEngine.Random.Range(row.MinHeight, row.MaxHeight);
						if (Vector3.Distance(go.transform.localPosition, lastPosition) > row.EnemyDistance)
							break;
					}

					lastPosition = go.transform.localPosition;
					go.transform.RotateAround(transform.position, transform.up, angle);
					go.transform.localScale = row.EnemiesPrefab[i].transform.localScale;
					Vector3 dir;
					// Enemies face the player and other objects face the stage centre, in both
					// cases without tilting up or down.
					if (enemy != null)
						dir = GameManager.Instance.Player.transform.position - go.transform.position;
					else
						dir = Stage.Current.transform.position - go.transform.position;
					dir.y = 0;
					dir.Normalize();
					go.transform.rotation = Quaternion.LookRotation(dir);

					row.livesLeft[i]--;
					lives--;
					// Only Enemy objects are tracked in row.Enemies, so a slot holding another
					// kind of object counts as empty on the next call.
					if (enemy != null)
					{
						enemy.RestoreHP();
						row.Enemies[i] = enemy;

						AddEnemy(enemy);
					}
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sums every row's Lives; for example, rows {3,2} and {1} give 6.
	/// </summary>
	public override int TotalEnemies()
	{
		int lives = 0;
		foreach (var row in Rows)
		{
			for (int i = 0; i < row.EnemiesPrefab.Length; i++)
			{
				lives += row.Lives[i];
			}
		}
		totalLives = lives;
		return lives;
	}

	/// <summary>
	/// Counts spawns used up, skipped ones included, not confirmed kills: 6 total with 2 left gives
	/// 4.
	/// </summary>
	public override int TotalEnemiesDead()
	{
		return totalLives - lives;
	}

	public override int TotalForce()
	{
		int force = 0;
		foreach (var row in Rows)
		{
			for (int i = 0; i < row.EnemiesPrefab.Length; i++)
			{
				var enemy = row.EnemiesPrefab[i].GetComponent<Enemy>();
				if (enemy)
				{
					// Truncated for each slot, so FullHP 12.5 with 3 lives adds 37.
					force += (int)(enemy.FullHP * row.Lives[i]);
				}
			}
		}
		return force;
	}

	/// <summary>
	/// Adds one for every configured life of each row prefab that carries a GemDropper to the count
	/// from the base class.
	/// </summary>
	public override int TotalGemDroppers()
	{
		int count = base.TotalGemDroppers();
		foreach (var row in Rows)
		{
			for (int i = 0; i < row.EnemiesPrefab.Length; i++)
			{
				GameObject prefab = row.EnemiesPrefab[i];
				if (prefab.GetComponent<GemDropper>() != null)
				{
					count += row.Lives[i];
				}
			}
		}

		return count;
	}

	public override bool isEnd(out Stage.EndState state)
	{
		if (base.isEnd(out state))
		{
			// A loss ends the wave at once, but a win only counts after all spawns are used up.
			if (state != Stage.EndState.Win || lives <= 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Yields each fixed prefab once, then each row prefab once for every life it has.
	/// </summary>
	public override IEnumerable<GameObject> SpawningCount()
	{
		for(int i = 0; i < EnemiesPrefab.Length ; i++)
			yield return EnemiesPrefab[i].gameObject;

		foreach (var r in Rows)
		{
			for (int i = 0; i < r.EnemiesPrefab.Length; i++)
			{
				var obj = r.EnemiesPrefab[i];
				for (int j = 0; j < r.Lives[i]; j++)
					yield return obj;
			}
		}
	}
	public override void End(Stage.EndState state)
	{
		Board.Current.GroundCollider.SetActive(true);
		Board.Current.BoardCollider.SetActive(true);
		Board.Current.ShockWave.gameObject.SetActive(true);

		base.End(state);
	}
}
