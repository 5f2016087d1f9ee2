/*
 * Runs a level as timed waves of spawns arranged in rows. Begin plays the configured particles,
 * places the fixed enemies around the level so their layout turns toward the player, and then
 * starts one coroutine per row, chaining each to the previous one. Each row coroutine calls
 * SpawnNext repeatedly, which adds at most one instance per call until every slot's lives are
 * spent. The row then waits until its spawned enemies and objects are gone and raises the stage's
 * wave-end event. The shared counters lives and totalLives drive TotalEnemiesDead and isEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class RunWave : Level
{
	[Serializable]
	public partial class Row
	{
		/// <summary>
		/// Distance along the spawn direction, in local units, of the point each slot's fan
		/// direction reaches. Non-enemy spawns are placed there, and enemies are sent toward it.
		/// </summary>
		public float Radius;
		/// <summary>
		/// Angle in degrees between neighbouring slots in the fan. With SpawnInAngle set, it is
		/// also the half-width of the random spawn arc.
		/// </summary>
		public float Angle;
		public float StartDelay;
		public float SpawnDelay = 0.5f;
		public float MinSpawnRadius;
		public float MaxSpawnRadius = 0.4f;
		public float EnemyDistance;
		[HideInInspector]
		public Enemy[] Enemies;
		/// <summary>
		/// How many times each prefab slot spawns in total. Indexed in step with EnemiesPrefab.
		/// </summary>
		public int[] Lives;
		[HideInInspector]
		public int[] livesLeft;
		public bool SpawnInAngle;
		public bool WaitForPrevious;
		public Row() { Objects = new List<GameObject>(); }
	}
	/// <summary>
	/// Rows start in array order. Each one can wait only on the coroutine of the row just before
	/// it.
	/// </summary>
	public Row[] Rows;
	int totalLives;
	/// <summary>
	/// Remaining enemy lives across all rows. It drops by one for each enemy spawned and never
	/// rises again.
	/// </summary>
	int lives;

	public override IEnumerator Begin()
	{
		started = false;
        yield return 0;

		if (Particles != null)
		{
			for (var i = 0; i < Particles.Length; i++)
			{
				var time = 0f;
				if (ParticlesTime.Length > i)
					time = ParticlesTime[i];
				this.DelayAction(time,(indx)=>
                {
					var p = Instantiate(Particles[indx], transform.position, Quaternion.identity) as GameObject;
					p.transform.parent = transform;
					p.transform.localPosition = Vector3.zero;
					p.transform.localScale = Particles[indx].transform.localScale;
					p.transform.localRotation = Particles[indx].transform.localRotation;
				},i);
			}

			yield return new WaitForSeconds(0.25f);
		}

		started = true;
		SpawnDir = GameManager.Instance.Player.transform.position - transform.position;
		SpawnDir.y = 0;
		SpawnDir.Normalize();
		Enemies = new List<Enemy>();
		// Vector3.Angle is 0..180. The side test turns it into a full-circle yaw: a player
		// straight ahead gives 180, and a player directly behind gives 0.
		float angle = Vector3.Angle(transform.forward, SpawnDir);

		var dir = transform.InverseTransformDirection(SpawnDir);
		if (dir.x > 0)
		{
			angle = -angle + 180f;
		}
		else
		{
			angle = 180f + angle;
		}
		for (int i = 0; i < EnemiesPrefab.Length; i++)
		{
			Enemy go = Instantiate<Enemy>(EnemiesPrefab[i]);
			go.RestoreHP();
			go.transform.parent = transform;
			Vector3 enemyDir = GameManager.Instance.Player.transform.position - transform.position;
			enemyDir.y = 0;
			enemyDir.Normalize();

			go.transform.localPosition = EnemiesPosition[i];
			go.transform.RotateAround(transform.position, transform.up, angle);
			go.transform.localScale = EnemiesPrefab[i].transform.localScale;
			enemyDir = GameManager.Instance.Player.transform.position - go.transform.position;
			enemyDir.y = 0;
			enemyDir.Normalize();
			go.transform.rotation = Quaternion.LookRotation(enemyDir);

			AddEnemy(go);
		}

		foreach (var row in Rows)
		{
			// Sized per row before any row coroutine starts, because SpawnNext indexes it by slot.
			row.Enemies = new Enemy[row.EnemiesPrefab.Length];
		}

		// TotalEnemies also writes totalLives. The next line repeats that assignment.
		lives = TotalEnemies();
		totalLives = lives;
		Coroutine prev = null;
		foreach (var row in Rows)
		{
			var local = prev;
			prev = StartRow(row, local);
		}
		
		yield break;
	}
	public virtual void OnSpawn(GameObject go, Enemy enemy) { }
	/// <summary>
	/// Counts only slots whose prefab has an Enemy component. For example, two slots with Lives 3
	/// and 2, where only the first is an Enemy, give 3.
	/// </summary>
	public override int TotalEnemies()
	{
		int count = 0;
		foreach (var row in Rows)
		{
			for (int i = 0; i < row.EnemiesPrefab.Length; i++)
			{
				var match = row.EnemiesPrefab[i].GetComponent<Enemy>() != null;
				if (match)
				{
					count += row.Lives[i];
				}
			}
		}
		totalLives = count;
		return count;
	}

	/// <summary>
	/// Because lives drops at spawn time, this counts enemy lives already spawned rather than
	/// kills.
	/// </summary>
	public override int TotalEnemiesDead()
	{
		return totalLives - lives;
	}

	/// <summary>
	/// Sums FullHP times lives for each enemy slot and truncates each product to int. For example,
	/// FullHP 12.5 with 3 lives adds 37.
	/// </summary>
	public override int TotalForce()
	{
		int count = 0;
		foreach (var row in Rows)
		{
			for (int i = 0; i < row.EnemiesPrefab.Length; i++)
			{
				var enemyPrefab = row.EnemiesPrefab[i].GetComponent<Enemy>();
				if (enemyPrefab)
				{
					count += (int)(enemyPrefab.FullHP * row.Lives[i]);
				}
			}
		}
		return count;
	}

	public Coroutine StartRow(Row row, Coroutine prev)
	{
		return StartCoroutine(startRow(row, prev));
	}
	IEnumerator startRow(Row row, Coroutine prev)
	{
		// Yielding a Coroutine waits until it finishes. That previous coroutine may itself have
		// waited on its own predecessor.
		if (prev != null && row.WaitForPrevious)
		{
			yield return prev;
		}
		row.livesLeft = row.Lives.Clone() as int[];
		yield return new WaitForSeconds(row.StartDelay);
		SpawnDir = GameManager.Instance.Player.transform.position - transform.position;
		SpawnDir.y = 0;
		SpawnDir.Normalize();

		bool found = true;
		// Stops spawning once the level ends, once no enemy lives remain anywhere, or once this
		// row has no lives left.
		while (totalLives > 0 && !end && found)
		{
			if (SpawnNext(row))
				yield return new WaitForSeconds(row.SpawnDelay);
			else
				yield return new WaitForSeconds(0.1f);

			found = false;
			foreach (var live in row.livesLeft)
			{
				if (live > 0)
					found = true;
			}
		}

		// The wait ends when the level object is destroyed, or when every enemy in the row is null
		// or dead and every tracked object has been destroyed.
		while(gameObject)
		{
			found = false;
			foreach (var enemy in row.Enemies)
			{
				if (enemy != null && !enemy.dead)
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				
				foreach (var go in row.Objects)
				{
					if (go != null)
					{
						found = true;
						break;
					}
				}
			}
			if (!found)
				break;
			yield return 0;
		}

		if (lives >= 0)
			Stage.Current.WaveEndEvent.Invoke();
	}

	public bool SpawnNext(Row row)
	{
		// SpawnDir is recomputed toward the player each time a row starts. It is taken into local
		// space here so that the fan rotates with it.
		var dir = transform.InverseTransformDirection(SpawnDir);
		var objects = GameManager.Instance.CurrentStage.StageObjects;
		for (int i = 0; i < row.EnemiesPrefab.Length; i++)
		{
			if (row.livesLeft[i] > 0)
			{
				if (row.Enemies[i] == null || row.Enemies[i].dead)
				{
					// If the current stage already holds an object made from this prefab, the life
					// is used up without spawning anything.
					bool skip = false;
					foreach (var so in objects)
					{
						if (so.prefab == row.EnemiesPrefab[i])
						{
							skip = true;
							break;
						}
					}
					if (skip)
					{
						row.livesLeft[i]--;
						continue;
					}
					GameObject go = Instantiate(row.EnemiesPrefab[i]) as GameObject;
					var enemy = go.GetComponent<Enemy>();

					var so2 = go.GetComponent<StageObject>();
					if (so2 != null)
					{
						so2.prefab = row.EnemiesPrefab[i];
					}
					else
						go.transform.parent = transform;

					// Centres the fan on the spawn direction. For example, Angle 20 with three
					// slots gives -20, 0 and 20.
					float angleOff = (row.Angle * i) - row.Angle * (row.EnemiesPrefab.Length - 1) * 0.5f;
					// A single-slot row is offset by the full Angle rather than centred.
					if (row.Enemies.Length == 1)
					{
						angleOff = row.Angle;
					}
					var spawnDirF = Quaternion.Euler(0, angleOff, 0) * dir * row.Radius;
					if (row.SpawnInAngle)
					{
						// Points from the player toward the level, so SpawnInAngle spawns land on
						// the far side of the level within ±Angle.
						var target = transform.position - GameManager.Instance.Player.transform.position;
						target.y = 0;
						target.Normalize();
						var l = Quaternion.Euler(0, UnityEngine.Random.Range(-row.Angle, row.Angle), 0);
						var even = UnityEngine.Random.Range(row.MinSpawnRadius, row.MaxSpawnRadius);
						go.transform.localPosition = l * transform.InverseTransformDirection(target) * even;
					}
					else
					{
						// Tries up to 20 random directions on the ground plane. It keeps the first
						// one farther than EnemyDistance from the previous spawn; otherwise the
						// last try stands.
						for (var j = 0; j < 20; j++)
						{
							var v = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
							v.Normalize();
							go.transform.localPosition = UnityEngine.Random.Range(row.MinSpawnRadius, row.MaxSpawnRadius) * v;
							if (Vector3.Distance(go.transform.localPosition, lastPosition) > row.EnemyDistance)
							{
								break;
							}
						}
						// lastPosition is static, so the spacing check also applies across every
						// RunWave instance.
						lastPosition = go.transform.localPosition;
					}
					go.transform.localScale = row.EnemiesPrefab[i].transform.localScale;
					Vector3 lookDir;
					if (enemy != null)
						lookDir = GameManager.Instance.Player.transform.position - go.transform.position;
					else
					{
						// Non-enemy spawns drop the random position, sit on the fan point, and
						// face the stage centre.
						go.transform.localPosition = spawnDirF;
						lookDir = Stage.Current.transform.position - go.transform.position;
					}
					lookDir.y = 0;
					lookDir.Normalize();
					go.transform.rotation = Quaternion.LookRotation(lookDir);

					row.livesLeft[i]--;

					if (enemy != null)
					{
						lives--;
						enemy.RestoreHP();
						var ai = enemy.GetComponent<AI>();
						if (ai)
						{
							var creature = enemy.GetComponent<Creature>();
							// The AI queues a move toward the fan point paired with looking at
							// that point in world space.
							ai.Add(ai.While(creature.Move(spawnDirF), creature.LookAt(transform.TransformPoint(spawnDirF))), false);
						}
						
						row.Enemies[i] = enemy;
						AddEnemy(enemy);
					}
					else if (so2 == null)
					{
						row.Objects.Add(go);
					}

					OnSpawn(go, enemy);

					// Returns after the first spawn, so each call adds at most one instance. A
					// false result makes the row coroutine retry after 0.1 seconds.
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Yields each fixed prefab once, then each row prefab once per life.
	/// </summary>
	public override IEnumerable<GameObject> SpawningCount()
	{
		for (var i = 0; i < EnemiesPrefab.Length; i++)
		{
			yield return EnemiesPrefab[i].gameObject;
		}

		foreach (var r in Rows)
		{
			for (var i = 0; i < r.EnemiesPrefab.Length; i++)
			{
				var obj = r.EnemiesPrefab[i];
				for (var j = 0; j < r.Lives[i]; j++)
				{
					yield return obj;
				}
			}
		}
	}

	public override bool isEnd(out Stage.EndState state)
	{
		// A loss or other non-win state ends the level at once. A win counts only after every
		// enemy life has been spawned.
		if (base.isEnd(out state) && (state != Stage.EndState.Win || lives <= 0))
		{
			return true;
		}
		return false;
	}

	static RunWave()
	{
		// Starting far away lets the first random placement pass the EnemyDistance check unless
		// that distance is very large.
		lastPosition = Vector3.one * 500;
	}

	public override void Update()
	{
		base.Update();
		// Editor-only gizmos: red points toward the player, yellow along forward, and green along
		// each row's fan directions at Radius.
		if (Application.isEditor)
		{
			var dir = GameManager.Instance.Player.transform.position - transform.position;
			dir.y = 0;
			dir.Normalize();
			Vector3 p = transform.position;
			Debug.DrawLine(p, p + dir * 200, Color.red);
			Debug.DrawLine(p, p + transform.forward * 200, Color.yellow);
			float angle = Vector3.Angle(transform.forward, dir);

			var dir2 = transform.InverseTransformDirection(dir);
			if (dir2.x > 0)
			{
				angle = -angle + 180f;
			}
			else
			{
				angle = 180f + angle;
			}
			foreach (var row in Rows)
			{
				for (int i = 0; i < row.EnemiesPrefab.Length; i++)
				{
					float angleOff = (row.Angle * i) - row.Angle * (row.EnemiesPrefab.Length - 1) * 0.5f;
					var eDir = transform.TransformPoint(Quaternion.Euler(0, angleOff, 0) * dir2 * row.Radius);
					Debug.DrawLine(p, eDir, Color.green);
				}
			}

		}
	}

	public override void End(Stage.EndState state)
	{
		base.End(state);
	}


}
