using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J31: mechs, turrets, gladiators and the cover shooters, each from its prefab, in a level with the player: one case
// per AI.
public class MechTests : EnemyTest
{
	[Fact]
	public void J31_TwinMechsShieldThemselvesAndFlyUpTogetherAt70And40Percent()
	{
		MechTwin first = Spawn<MechTwin>("MechTwin", new Vector3(-1f, 0f, 0.5f));
		MechTwin second = Spawn<MechTwin>("MechTwin", new Vector3(1f, 0f, 0.5f));
		MechTwinAI firstAI = (MechTwinAI)first.ai, secondAI = (MechTwinAI)second.ai;
		first.SendMessage("SetTargetPosition", new Vector3(-0.8f, 0f, 0.3f));
		second.SendMessage("SetTargetPosition", new Vector3(0.8f, 0f, 0.3f));
		Watch(first);
		Assert.True(Until(() => firstAI.shield && fired > 0, 15f));

		Shoot(second, second.dest.FullHP * 0.35f);
		Assert.True(Until(() => firstAI.flying && secondAI.flying, 5f));
		Assert.True(Until(() => first.animator.GetInteger("Fly") == 1 && firstAI.thrusters.All(t => t.activeSelf), 10f));
		Assert.True(Until(() => !firstAI.flying && !secondAI.flying, 20f));

		Shoot(first, first.dest.FullHP * 0.65f);
		Assert.True(Until(() => firstAI.flying && secondAI.flying, 10f));
	}

	// SmallMechAI: the mech lands, walks to its slot, raises a shield and shoots; with its legs shot off it flies
	// (HoverAI) with its thruster on.
	[Fact]
	public void ASmallMechWalksToItsSlotShieldsItselfAndShootsAndFliesWithoutLegs()
	{
		SmallMech mech = Spawn<SmallMech>("SmallMech", new Vector3(1f, 0f, 1.5f));
		SmallMechAI ai = (SmallMechAI)mech.ai;
		Watch(mech);
		mech.SendMessage("SetTargetPosition", new Vector3(0.5f, 0f, 0.5f));
		Assert.True(Until(() => (mech.transform.position - new Vector3(0.5f, 0f, 0.5f)).sqrMagnitude < 0.01f, 10f));
		Assert.True(Until(() => fired > 0 && ai.shield, 10f));

		ai.Legs.Kill();
		EngineHost.RunFrames(3);
		Assert.True(ai.hoverAI.enabled);
		Assert.Same(ai.hoverAI, mech.ai);
		Assert.True(ai.Thruster.activeSelf);
	}

	// MechBossAI: among its attacks the earthquake, behind a shield (its generator lit), which hurts the player until a
	// hit breaks the shield.
	[Fact]
	public void TheMechBossQuakesBehindAShieldUntilItIsHit()
	{
		MechBoss boss = Spawn<MechBoss>("MechBoss", new Vector3(0f, 0f, 1f));
		Assert.True(Until(() => boss.animator.GetFloat("Earthquake") == 1f, 30f));
		Shield shield = Object.FindObjectsOfType<Shield>().Single();
		Assert.True(Until(() => shield.GetComponent<ShieldGenerator>().insideEffect.isPlaying, 1f));
		Assert.True(Until(() => player.HP < player.FullHP, 5f));

		Shoot(boss, 1f);
		EngineHost.RunFrames(2);
		Assert.Equal(0f, boss.animator.GetFloat("Earthquake"));
		Assert.True(Until(() => !shield, 2f));
	}

	// TurretAI: with another turret about, a turret that has fired hides in the ground and comes up again.
	[Fact]
	public void TurretsTakeTurnsToHide()
	{
		Turret left = Spawn<Turret>("Turret", new Vector3(-1f, 0f, 1f));
		Turret right = Spawn<Turret>("Turret", new Vector3(1f, 0f, 1f));
		Watch(left);
		Watch(right);
		Assert.True(Until(() => ((TurretAI)left.ai).Hidden || ((TurretAI)right.ai).Hidden, 15f));
		Assert.True(fired > 0);
		Turret hidden = ((TurretAI)left.ai).Hidden ? left : right;
		Assert.True(Until(() => !hidden.dest.enabled, 1f));
		Assert.True(Until(() => hidden.WokeUp && hidden.dest.enabled, 5f));
	}

	// TurretBossAI: the boss turret fires its laser and its missiles at the player; below 80 per cent of its hit points it
	// hides and summons its backup turrets, and wakes when they are dead.
	[Fact]
	public void TheTurretBossFiresLaserAndMissilesAndSummonsItsBackup()
	{
		Turret boss = Spawn<Turret>("TurretBoss", new Vector3(0f, 0f, 1f));
		var fired = new HashSet<int>();
		for (int i = 0; i < 2; i++)
		{
			int attack = i;
			boss.attack[i].shotEvent += (a, w, t, p, d) => fired.Add(attack);
		}
		Assert.True(Until(() => fired.Count == 2, 20f));
		Assert.True(player.HP < player.FullHP);

		Shoot(boss, boss.dest.FullHP * 0.25f);
		Assert.True(Until(() => Object.FindObjectsOfType<Turret>().Count(t => t != boss && t.WokeUp) == 2, 10f));
		Assert.False(boss.dest.enabled);
		foreach (Turret backup in Object.FindObjectsOfType<Turret>().Where(t => t != boss))
		{
			Shoot(backup, backup.dest.FullHP);
		}
		Assert.True(Until(() => boss.dest.enabled, 10f));
	}

	// GladiatorAI: in its pillar chapter the gladiator drops in, hides behind a pillar and comes out to attack.
	[Fact]
	public void AGladiatorHidesBehindAPillarAndComesOutToAttack()
	{
		PillarChapter pillars = new GameObject("Pillars").AddComponent<PillarChapter>();
		pillars.gameObject.SetActive(false);
		pillars.pillarPrefab = Creatures.Prefab<Pillar>("Pillar");
		pillars.pillarPositions = new[] { new Vector3(-0.8f, 0f, 0.5f), new Vector3(0.8f, 0f, 0.5f) };
		Wave wave = ScriptableObject.CreateInstance<Wave>();
		WaveEntity gladiator = ScriptableObject.CreateInstance<WaveEntity>();
		gladiator.Prefab = Creatures.Prefab("Gladiator");
		wave.Spawns = new List<WaveEntity> { gladiator };
		pillars.Waves = new List<Wave> { wave };
		Level(pillars);
		pillars.gameObject.SetActive(true);
		pillars.StartCoroutine(pillars.Begin());
		Assert.True(Until(() => pillars.Enemies.Count == 1, 5f));
		Assert.All(pillars.pillars, p => Assert.Equal(0f, p.transform.localPosition.y));
		Gladiator enemy = (Gladiator)pillars.Enemies[0].creature;
		Watch(enemy);
		Assert.True(Until(() => pillars.pillars.Any(p => p.EnemyIndex((Enemy)enemy.dest) >= 0), 1f));
		Assert.True(Until(() => fired > 0, 20f));
		Assert.True(Until(() => player.HP < player.FullHP, 5f));
	}

	// GladiatorBossAI: the boss wanders and fires; a hit may teleport it away (out and back in).
	[Fact]
	public void TheGladiatorBossTeleportsWhenHit()
	{
		GladiatorBoss boss = Spawn<GladiatorBoss>("GladiatorBoss", new Vector3(0f, 0f, 1f));
		Watch(boss);
		Assert.True(Until(() => boss.WokeUp && fired > 0, 10f));
		Assert.True(Until(() =>
		{
			Shoot(boss, 1f);
			return !boss.dest.enabled;
		}, 20f));
		Assert.True(Until(() => !boss.renderers[0].enabled, 2f));
		Assert.True(Until(() => boss.renderers[0].enabled && boss.dest.enabled, 5f));
	}

	// SimpleCoverAI and ArcherAI: they take a free rock, get behind it from the player and shoot from there; ArcherBossAI
	// slides between the rocks and attacks.
	[Theory]
	[InlineData("Cover")]
	[InlineData("Archer")]
	[InlineData("ArcherBoss")]
	public void ACoverShooterTakesARockAndShootsFromBehindIt(string name)
	{
		Cover left = Spawn<Cover>("CoverRock", new Vector3(-1f, 0f, 1f));
		Cover right = Spawn<Cover>("CoverRock", new Vector3(1f, 0f, 1f));
		Creature shooter = Spawn<Creature>(name, new Vector3(0f, 0f, 1.5f));
		Watch(shooter);
		Assert.True(Until(() => left.Taken || right.Taken, 2f));
		Cover rock = left.Taken ? left : right;
		Assert.Same(rock.gameObject, shooter.ai.rock);
		Assert.True(Until(() => fired > 0, 15f));
		Assert.True(Until(() => player.HP < player.FullHP, 5f));
	}

	// RobotGemAI: the gem robot walks round the board, drops gems as it is hit, and runs away after enough hits.
	[Fact]
	public void TheGemRobotCirclesTheBoardAndRunsAwayAfterItsHits()
	{
		Creature robot = Spawn<Creature>("RobotGem", new Vector3(1f, 0f, 0f));
		GemDropper gems = robot.GetComponent<GemDropper>();
		Assert.True(Until(() => robot.WokeUp, 3f));
		EngineHost.RunSeconds(2f);
		Assert.Equal(1f, robot.transform.localPosition.magnitude, 1);
		for (int i = 0; i < gems.ByHits && robot; i++)
		{
			Shoot(robot, 1f);
			EngineHost.RunSeconds(gems.HitDelay + 0.1f);
		}
		Assert.True(Until(() => !robot, 2f));
	}
}
