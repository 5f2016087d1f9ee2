using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J28: the creature framework, through the enemies' prefabs in a level (EnemyTest).
public class CreatureTests : EnemyTest
{
	[Fact]
	public void J28_EnemyWakesTakesItsBalanceAttacksIsHitAndIsRemovedWhenKilled()
	{
		KSpider spider = Spawn<KSpider>("Spider", new Vector3(1f, 0f, 1f));
		Watch(spider);
		EngineHost.RunFrames(1);
		Assert.Equal(90f, spider.dest.FullHP);
		Assert.Equal(8f * 0.6f, spider.attack[0].weapon.Damage, 3);
		Assert.False(spider.renderers[0].enabled && spider.WokeUp);
		Shoot(spider, 40f);
		Assert.Equal(90f, spider.dest.HP);

		EngineHost.RunSeconds(2f);
		Assert.True(spider.WokeUp && spider.renderers[0].enabled);
		Assert.Equal(EntityState.Idle, spider.ai.state);
		Assert.True(spider.IsLookingAt(player.transform, 10f));
		Assert.True(fired > 0);
		Assert.True(Until(() => player.HP < player.FullHP, 3f));

		Shoot(spider, 40f);
		Assert.Equal(50f, spider.dest.HP);
		Shoot(spider, 60f);
		Assert.True(spider.dest.dead);
		EngineHost.RunFrames(2);
		Assert.True(spider == null);
	}

	public static IEnumerable<object[]> Enemies()
	{
		return Creatures.Names.Where(n => Creatures.Prefab<Creature>(n) && n != "Suicide").Select(n => new object[] { n });
	}

	// Each enemy of the stages (the suicide runner turns into a fly instead, GroundEnemyTests), from its prefab, with the
	// stage objects it needs about: its HP from the balance data, awake, hit, and removed (or put away) by its death.
	[Theory]
	[MemberData(nameof(Enemies))]
	public void EveryEnemyWakesIsHitAndDies(string name)
	{
		Spawn<PitStone>("PitStone", Vector3.zero);
		Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(-3f, 0f, 3f));
		Creature creature = Spawn<Creature>(name, new Vector3(0.3f, 0f, 0.3f));
		EnemyData data = PowerManager.GetEnemyData(GameID.Robots, 1, creature.GetComponent<PowerAdjustment>().id);
		Assert.Equal(data.hp, creature.dest.FullHP);
		Assert.True(Until(() => creature.WokeUp, 8f));
		Assert.Contains(creature.renderers, r => r.enabled);
		// A second of its AI (the golem boss's wake clip calls WakeUpBoss, which its death needs, a second in).
		EngineHost.RunSeconds(1f);

		int hits = 0;
		creature.dest.HitEvent += (w, c) => hits++;
		Shoot(creature, 1f);
		Assert.Equal(1, hits);
		creature.dest.Kill();
		Assert.True(Until(() => !creature || !creature.gameObject.activeInHierarchy, 8f));
	}

	[Fact]
	public void AICommandsRunOneAfterAnotherAndCombine()
	{
		GoblinAI ai = Spawn<GoblinAI>("Goblin", new Vector3(1f, 0f, 1f));
		EngineHost.RunFrames(1);
		ai.ClearAndStop();
		EntityState before = ai.state;
		ai.Add(ai.Parallel(ai.Wait(0.5f), ai.Wait(1f)));
		ai.Add(ai.SetState(EntityState.Dying));
		ai.Add(ai.FirstEnded(ai.Wait(0.5f), ai.Wait(5f)));
		ai.Add(ai.While(ai.Wait(0.5f), ai.SetState(EntityState.Idle)));
		ai.Add(ai.Sequence(ai.Wait(0.5f), ai.SetState(EntityState.Dead)));
		EngineHost.RunSeconds(0.8f);
		Assert.Equal(before, ai.state);
		EngineHost.RunSeconds(0.4f);
		Assert.Equal(EntityState.Dying, ai.state);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(EntityState.Idle, ai.state);
		Assert.Equal(2, ai.CommandsCount());

		ai.ClearAndStop();
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(EntityState.Idle, ai.state);
		Assert.Equal(0, ai.CommandsCount());
	}

	// MovementScript: a creature walks to a point at its speed, in the time MoveTime gives, and stops its walk there; a
	// Freazer (the arcade's time freeze) slows it until it is restored.
	[Fact]
	public void ACreatureWalksToAPointAtItsSpeedAndAFreazerSlowsIt()
	{
		KSpider spider = Spawn<KSpider>("Spider", new Vector3(1f, 0f, 1f));
		spider.ai.enabled = false;
		Vector3 to = new Vector3(-1f, 0f, 1f);
		float time = spider.move.MoveTime(to, true);
		Assert.Equal(2f / spider.move.speed, time, 3);
		spider.StartCoroutine(spider.Move(to, true));
		EngineHost.RunSeconds(time / 2f);
		Assert.Equal(1f, Vector3.Distance(spider.transform.localPosition, to), 1);
		Assert.Equal(spider.move.WalkIndex, spider.animator.GetInteger("Walk"));
		EngineHost.RunSeconds(time / 2f + 0.1f);
		Assert.Equal(to, spider.transform.localPosition);
		Assert.Equal(0, spider.animator.GetInteger("Walk"));

		float speed = spider.move.speed;
		Freazer freeze = spider.gameObject.AddComponent<Freazer>();
		freeze.SpeedScaler = 0.25f;
		EngineHost.RunFrames(1);
		Assert.Equal(speed / 4f, spider.move.speed, 3);
		freeze.Restore();
		EngineHost.RunFrames(1);
		Assert.Equal(speed, spider.move.speed);
		Assert.Null(spider.GetComponent<Freazer>());
	}

	// The attack scripts, fired as Creature.Attack fires them: a burst shoots from its origins in turn (the turret's two
	// barrels; the mech's two arms, each shot a half of the attack's damage), a split shot fans out three or five shots,
	// and an attack waits out its cooldown.
	[Fact]
	public void AttacksBurstFromTheirOriginsSplitAndCoolDown()
	{
		Turret turret = Spawn<Turret>("Turret", new Vector3(-1f, 0f, 1f));
		SmallMech mech = Spawn<SmallMech>("SmallMech", new Vector3(1f, 0f, 1f));
		MechBoss boss = Spawn<MechBoss>("MechBoss", new Vector3(0f, 0f, 1.5f));
		var origins = new List<Transform>();
		foreach (Creature c in new Creature[] { turret, mech, boss })
		{
			c.ai.enabled = false;
			c.attack[0].shotEvent += (a, w, t, p, d) => origins.Add(a.origin);
		}

		turret.StartCoroutine(turret.attack[0].Attack(player.transform));
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(((AttackScriptBrustAnimatedMuzzle)turret.attack[0]).TrueOrigins, origins);
		Assert.False(turret.attack[0].canShoot);
		Assert.True(Until(() => turret.attack[0].canShoot, turret.attack[0].Cooldown));

		origins.Clear();
		var guns = (AttackScriptBrustAnimatedMuzzleManual)mech.attack[0];
		mech.StartCoroutine(guns.Attack(player.transform));
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(guns.TrueOrigins, origins);
		Assert.Equal(PowerManager.GetEnemyData(GameID.Robots, 1, EnemyID.SmallMech).attack_damage[0] * 0.6f / 2f, guns.weapon.Damage, 3);

		int before = Object.FindObjectsOfType<Weapon>().Length;
		boss.attack[0].Do(player.transform);
		Assert.Contains(Object.FindObjectsOfType<Weapon>().Length - before, new[] { 3, 5 });
	}

	// PowerAdjustment: HP from the stage's row, the attack's damage and speed from its columns, scaled with the cooldown by
	// the difficulty level of the chapter (stage 1 chapter 1: easy 1, medium 2, hard 3).
	[Theory]
	[InlineData(1, GameManager.Difficulty.Easy, 90f, 8f * 0.6f, 3f * 0.8f, 1.4f)]
	[InlineData(1, GameManager.Difficulty.Hard, 90f, 8f, 3f, 1f)]
	[InlineData(3, GameManager.Difficulty.Medium, 135f, 12f * 0.8f, 3f * 0.9f, 1.2f)]
	public void BalanceComesFromTheStageRowAndTheDifficulty(int stageNumber, GameManager.Difficulty difficulty, float hp, float damage, float speed, float cooldown)
	{
		GameManager.Instance.difficulty = difficulty;
		KSpider spider = Object.Instantiate(Creatures.Prefab<KSpider>("Spider", stageNumber));
		Assert.Equal(hp, spider.dest.FullHP);
		Assert.Equal(hp, spider.dest.HP);
		Assert.Equal(damage, spider.attack[0].weapon.Damage, 3);
		Assert.Equal(speed, spider.attack[0].weapon.Speed, 3);
		Assert.Equal(cooldown, spider.attack[0].Cooldown, 3);
	}

	// The death handlers run by priority: the first that takes the death over ends the chain. A laser kill is the
	// goblin's LaserEffect's (priority 0: it burns red and bursts after a second), a death without a hit the
	// gladiator's RagdollEffect's (priority 1: a ragdoll, then grid-out), any other their default (priority 5: they drop
	// at once).
	[Theory]
	[InlineData("Goblin", typeof(LaserWeapon), true)]
	[InlineData("Goblin", typeof(Weapon), false)]
	[InlineData("Gladiator", null, true)]
	[InlineData("Gladiator", typeof(Weapon), false)]
	public void ADeathEffectTakesOverTheDefaultDeath(string name, System.Type weapon, bool takenOver)
	{
		Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(-3f, 0f, 3f));
		Creature creature = Spawn<Creature>(name, new Vector3(1f, 0f, 1f));
		Assert.True(Until(() => creature.WokeUp, 3f));
		creature.dest.TakeDamage(weapon == null ? null : (Weapon)new GameObject("Shot").AddComponent(weapon), 1000f, null);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(takenOver, creature != null);
		Assert.True(Until(() => !creature || !creature.gameObject.activeInHierarchy, 4f));
	}

	// A goblin burnt up by a laser leaves a magnetic core over it (MagneticForce), which pulls the goblin's parts into its
	// spin and then blows them apart with one glowing flash.
	[Fact]
	public void ALaserKillLeavesAMagneticCoreThatPullsTheGoblinsPartsInAndBlowsThemApart()
	{
		Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(-3f, 0f, 3f));
		Creature goblin = Spawn<Creature>("Goblin", new Vector3(1f, 0f, 1f));
		Assert.True(Until(() => goblin.WokeUp, 3f));
		goblin.dest.TakeDamage(new GameObject("Shot").AddComponent<LaserWeapon>(), 1000f, null);
		Assert.True(Until(() => GameObject.FindGameObjectsWithTag("Magnetic").Length == 3, 2f));
		GameObject[] parts = GameObject.FindGameObjectsWithTag("Magnetic");
		Transform core = Object.FindObjectsOfType<MagneticForce>().Single().transform;
		EngineHost.RunSeconds(4f);
		Assert.All(parts, p => Assert.InRange(Vector3.Distance(p.transform.position, core.position), 0f, 0.5f));
		Assert.True(Until(() => !parts.Any(p => p), 1f));
		EngineHost.RunSeconds(0.5f);
		Assert.Single(GUIManager.Instance.GuiParent.transform.Cast<Transform>(), t => t.name == "GlowingExplosion(Clone)");
	}

	// A boss shows its popup where it dies (PopupDeath).
	[Fact]
	public void ABossShowsAPopupWhereItDies()
	{
		MechBoss boss = Spawn<MechBoss>("MechBoss", new Vector3(0f, 0f, 1f));
		EngineHost.RunFrames(1);
		Vector3 at = boss.center.position;
		boss.dest.Kill();
		Assert.Equal(at, GUIManager.Instance.GuiParent.GetComponentsInChildren<UIWidget>().Single(w => w.name == "DeathPopup(Clone)").leftAnchor.target.position);
	}

	// A boss's SlowMotionDeath (priority -1) slows the game and gives the death on to the next handlers; time runs at full
	// speed again a little later.
	[Fact]
	public void ABossDeathSlowsTheGameAndPassesTheDeathOn()
	{
		MechBoss boss = Spawn<MechBoss>("MechBoss", new Vector3(0f, 0f, 1f));
		Assert.True(Until(() => boss.WokeUp, 5f));
		boss.dest.Kill();
		Assert.Equal(0.25f, Time.timeScale);
		EngineHost.RunFrames(2);
		Assert.True(boss == null);
		Assert.True(Until(() => Time.timeScale == 1f, 5f));
	}
}
