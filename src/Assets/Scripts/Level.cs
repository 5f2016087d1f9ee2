/*
 * Base level behaviour: Begin places the fixed enemies one every half second around the level,
 * turns them to face the player and sets started. Update asks isEnd every frame and passes the
 * result to End, which runs its work only once because of the end flag. isEnd gives a loss when
 * time runs out, moves to the next level on a timed stage, and gives a win when enemy HP reaches
 * zero. Derived levels override the counting methods, and the start and end steps.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public partial class Level : MonoBehaviour
{
	public float TimeLimit;
	public string Name;
	public LevelType Type;
	public Enemy[] EnemiesPrefab;
	public List<Enemy> Enemies;

	[HideInInspector]
	public float TimeStarted;
	[HideInInspector]
	public float TimeEnded;

	public bool ClosePortal;
	public float[] ParticlesTime;

	/// <summary>
	/// When false, a win is reported as soon as HP reaches zero, without waiting for every enemy to
	/// reach the Dead state.
	/// </summary>
	public bool waitForDeath = true;

	public bool timeEnded = false;
	public bool timeLimited = false;
	public bool end = false;
	public bool started = false;

	private UIPanel uiPanel = null;
	/// <summary>
	/// Finds the panel on first use and adds one if there is none, then caches it.
	/// </summary>
	public UIPanel GetUIPanel()
	{
		if (uiPanel == null)
		{
			uiPanel = gameObject.GetComponent<UIPanel>();
			if (!uiPanel)
			{
				uiPanel = gameObject.AddComponent<UIPanel>();
			}
		}

		return uiPanel;
	}



	public virtual IEnumerator Begin()
	{
		started = false;
		yield return 0;
		for (int i = 0; i < Particles.Length; i++)
		{
			float time = 0;
			if (ParticlesTime.Length > i) time = ParticlesTime[i];
			this.DelayAction(time, (index) =>
			{
				GameObject part = GameObject.Instantiate(Particles[index], transform.position, Quaternion.identity);
				part.transform.parent = transform;
				part.transform.localPosition = Vector3.zero;
				part.transform.localScale = Particles[index].transform.localScale;
			}, i);
		}

		Enemies = new List<Enemy>();
		for (int i = 0; i < EnemiesPrefab.Length; i++)
		{
			var enemy = Instantiate(EnemiesPrefab[i]);
			enemy.RestoreHP();
			enemy.transform.parent = transform;
			Vector3 dir = GameManager.Instance.Player.transform.position - transform.position;
			dir.y = 0;
			dir.Normalize();

			// The unsigned angle turns the placement by the same amount whichever side the player
			// is on.
			float angle = Vector3.Angle(transform.forward, dir);
			enemy.transform.localPosition = EnemiesPosition[i];
			enemy.transform.RotateAround(transform.position, transform.up, angle);
			enemy.transform.localScale = EnemiesPrefab[i].transform.localScale;

			dir = GameManager.Instance.Player.transform.position - enemy.transform.position;
			dir.y = 0;
			dir.Normalize();
			enemy.transform.rotation = Quaternion.LookRotation(dir);
			AddEnemy(enemy);
			yield return new WaitForSeconds(0.5f);
		}

		// The first instantiated enemy becomes the Boss.
		Boss = Enemies[0];

		started = true;
	}

	public Enemy Boss { get; set; }
	public virtual int TotalEnemies()
	{
		return EnemiesPrefab.Length;
	}
	public virtual int TotalForce()
	{
		int force = 0;
		for (int i = 0; i < EnemiesPrefab.Length; i++)
		{
			force += (int)EnemiesPrefab[i].FullHP;
		}
		return force;
	}

	public virtual int TotalGemDroppers()
	{
		int count = 0;
		foreach (var e in Enemies)
		{
			if (e.GetComponent<GemDropper>() != null)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Entries that are destroyed count as dead, the same as enemies flagged dead.
	/// </summary>
	public virtual int TotalEnemiesDead()
	{
		int count = 0;
		foreach (Enemy e in Enemies)
		{
			if (e == null || e.dead)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Always yields null.
	/// </summary>
	public static Level Current
	{
		get
		{
			return null;
		}
	}

	public virtual void Update()
	{

		Stage.EndState state;
		if (isEnd(out state))
		{
			End(state);
		}
	}


	public virtual bool isEnd(out Stage.EndState state)
	{
		state = Stage.EndState.Playing;

		if (started && !end && GameManager.State == GameState.Battle)
		{
			// A limited level loses when the timer runs out, while a timed stage goes on to the
			// next level.
			if (timeLimited && GameTime.TimeLeft <= 0)
			{
				state = Stage.EndState.Lose;
				return true;
			}
			if (timeEnded && GameTime.TimeLeft <= 0)
			{
				// Cleared so NextLevel runs only once for this timer.
				timeEnded = false;

				Stage.Current.NextLevel();
				return false;
			}


			if (HP() <= 0)
			{
				if (Dead() || !waitForDeath)
				{
					state = Stage.EndState.Win;
					return true;
				}
			}
		}
		return false;
	}

	public virtual void AddEnemy(Enemy e)
	{
		Enemies.Add(e);
	}

	public virtual void End(Stage.EndState state)
	{
		if (end) return;
		end = true;
		// Waits 1 s before cleanup, 3 s after closing the portal on a win, and none on a loss.
		float time = 1;
		if (state == Stage.EndState.Win)
		{
			if (ClosePortal)
			{
				PortalManager.ClosePortal();
				time = 3;
			}
		}
		else
		{
			time = 0;
		}

		// The action holds a reference to itself so it can check again every 0.1 s until all
		// enemies are dead, and only then destroys each one after 1 s.
		Action act = null;
		act = () =>
		{
			if (!Dead())
			{
				this.DelayAction(0.1f, act);
				return;
			}
			foreach (Enemy e in Enemies)
			{
				if (e)
					GameObject.Destroy(e.gameObject, 1);
			}
		};

		this.DelayAction(time, act);
	}

	/// <summary>
	/// Not ready while any living enemy is still Starting or Idle.
	/// </summary>
	public virtual bool Ready()
	{
		foreach (Enemy enemy in Enemies)
		{
			if (enemy)
			{
				if (enemy.State == EntityState.Starting || enemy.State == EntityState.Idle)
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Destroyed entries are skipped, so an empty or fully destroyed list counts as dead.
	/// </summary>
	public virtual bool Dead()
	{
		foreach (Enemy enemy in Enemies)
		{
			if (enemy)
			{
				if (enemy.State != EntityState.Dead)
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Adds HP only from enemies that exist and are not dead, and gives 0 when the list is null.
	/// </summary>
	public virtual float HP()
	{
		float hp = 0;
		if (Enemies != null)
			for (int i = 0; i < Enemies.Count; i++)
			{
				Enemy c = Enemies[i];
				if (c != null && !c.dead)
				{
					hp += c.HP;
				}
			}
		return hp;
	}

	public virtual IEnumerable<GameObject> SpawningCount()
	{
		for(int i = 0; i < EnemiesPrefab.Length ; i++)
			yield return EnemiesPrefab[i].gameObject;
	}
	
	/// <summary>
	/// Unlike HP, this includes dead enemies whose objects still exist.
	/// </summary>
	public virtual float FullHP()
	{
		float hp = 0;
		if (Enemies != null)
			for (int i = 0; i < Enemies.Count; i++)
			{
				Enemy c = Enemies[i];
				if (c)
				{
					hp += c.FullHP;
				}
			}
		return hp;
	}
}
