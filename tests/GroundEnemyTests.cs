using System.Linq;
using UnityEngine;
using Xunit;

// J29: the ground enemies, each from its prefab, in a level with the player: one case per AI.
public class GroundEnemyTests : EnemyTest
{
	[Fact]
	public void J29_GoblinWakesRunsToTheBarrelAndSetsItOff()
	{
		ExplosivePoint barrel = Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(1.5f, 0f, 1f));
		Goblin goblin = Spawn<Goblin>("Goblin", new Vector3(-1.5f, 0f, 1f));
		EngineHost.RunSeconds(0.5f);
		Assert.True(goblin.WokeUp && goblin.renderers[0].enabled);
		Assert.Same(barrel.gameObject, goblin.ai.rock);
		Assert.True(Until(() => !goblin, 20f));
		Assert.True(barrel.GetComponentInChildren<Barrel>().dead);
		EngineHost.RunSeconds(0.6f);
		Assert.True(player.dead);
	}

	// GoblinAI on a mummy: a hit makes it strafe or jump back, faster, before it goes on to its barrel.
	[Fact]
	public void AMummyDodgesWhenHitThenGoesOnToItsBarrel()
	{
		ExplosivePoint barrel = Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(1.5f, 0f, -1f));
		KMummy mummy = Spawn<KMummy>("Mummy", new Vector3(-1.5f, 0f, 1f));
		Assert.True(Until(() => mummy.WokeUp, 3f));
		float speed = mummy.move.speed;
		Shoot(mummy, 1f);
		Assert.Equal(3, mummy.ai.CommandsCount());
		EngineHost.RunFrames(2);
		Assert.Equal(3f * speed, mummy.move.speed, 3);
		Assert.True(Until(() => Vector3.Distance(mummy.transform.position, barrel.transform.position) <= barrel.Radius + 0.01f, 10f));
		Assert.Equal(speed, mummy.move.speed, 3);
	}

	// OggerAI: it puts the stage's barrel out of play, then jumps about the board and attacks the player.
	[Fact]
	public void TheOgreJumpsAboutAndAttacks()
	{
		Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(1.5f, 0f, -1f));
		Ogger ogre = Spawn<Ogger>("Ogger", new Vector3(0f, 0f, 1f));
		Watch(ogre);
		EngineHost.RunSeconds(2.5f);
		Assert.Empty(ExplosivePoint.Points);
		Assert.True(Until(() => fired > 0, 15f));
		Assert.NotEqual(new Vector3(0f, 0f, 1f), ogre.transform.localPosition);
		Assert.True(Until(() => player.HP < player.FullHP, 10f));
	}

	// GolemBossAI (and GolemAI on its golems): it summons its golems, which fall as meteors; below 70 % of its HP it
	// summons again and sleeps until they are dead, then gets up with a wave of four.
	[Fact]
	public void TheGolemBossSummonsGolemsAsItLosesHP()
	{
		Golem boss = Spawn<Golem>("GolemBoss", new Vector3(0f, 0f, 1.5f));
		Golem[] golems = null;
		Assert.True(Until(() => (golems = Golems()).Length == 3, 10f));
		Assert.True(Until(() => golems.All(g => g.fallen), 2f));

		foreach (Golem g in golems)
		{
			g.dest.Kill();
		}
		Shoot(boss, boss.dest.FullHP * 0.35f);
		Assert.True(Until(() => Golems().Length == 3, 10f));
		Assert.True(Until(() => boss.sleeping, 2f));
		EngineHost.RunSeconds(2f);
		Assert.True(boss.sleeping);

		foreach (Golem g in Golems())
		{
			g.dest.Kill();
		}
		Assert.True(Until(() => Golems().Length == 4, 10f));
		Assert.False(boss.sleeping);
	}

	Golem[] Golems()
	{
		return chapter.Enemies.Where(e => e && !e.dead && e.creature.ai is GolemAI).Select(e => (Golem)e.creature).ToArray();
	}

	// GargoyleAI: it rides the pit stone down and up, and shoots from the stone.
	[Fact]
	public void AGargoyleRidesThePitStoneAndShootsFromIt()
	{
		PitStone stone = Spawn<PitStone>("PitStone", new Vector3(0f, 0f, 0.5f));
		KGargoyle gargoyle = Spawn<KGargoyle>("Gargoyle", new Vector3(1f, 0f, 1f));
		Watch(gargoyle);
		Assert.True(Until(() => gargoyle.transform.parent == stone.transform, 3f));
		Assert.True(Until(() => gargoyle.attack[0].origin == stone.Stone, 5f));
		Assert.True(Until(() => fired > 0, 5f));
	}

	// GargoyleCrawlAI: it crawls out away from the middle of the board, then attacks for good.
	[Fact]
	public void AGargoyleCrawlsOutThenAttacks()
	{
		KGargoyle gargoyle = Spawn<KGargoyle>("GargoyleCrawl", new Vector3(0.3f, 0f, 0.3f));
		Watch(gargoyle);
		Assert.True(Until(() => fired > 0, 8f));
		Assert.True(gargoyle.transform.localPosition.magnitude > 1.2f);
		Assert.True(Until(() => fired > 2, 8f));
	}

	// GremlinAI: it digs a hole, comes out by it, throws at the player, and hides in the ground again.
	[Fact]
	public void AGremlinComesOutOfAHoleThrowsAndHides()
	{
		Gremlin gremlin = Spawn<Gremlin>("Gremlin", new Vector3(0f, 0f, 1f));
		Watch(gremlin);
		Assert.True(Until(() => Hole.Holes.Count > 0, 2f));
		Assert.True(Until(() => fired > 0, 10f));
		Assert.True(Until(() => !gremlin.dest.enabled && gremlin.transform.localScale.x < 0.1f, 10f));
		Assert.True(Until(() => gremlin.dest.enabled, 10f));
	}

	// SuicideAI: the runner speeds at the player and turns into a fly with its HP, which flies at the player.
	[Fact]
	public void ARunnerTurnsIntoAFlyThatFliesAtThePlayer()
	{
		Creature runner = Spawn<Creature>("Suicide", new Vector3(0.1f, 0f, 0.1f));
		Shoot(runner, 0f);
		Assert.True(Until(() => !runner, 5f));
		KFly fly = chapter.Enemies.Select(e => e ? e.GetComponent<KFly>() : null).Single(f => f);
		Assert.NotNull(fly.GetComponent<FlyToPlayer>());
		Assert.True(Until(() => fly.ai.state == EntityState.Idle, 3f));
		float far = Vector3.Distance(fly.transform.position, player.transform.position);
		EngineHost.RunSeconds(0.5f);
		Assert.True(Vector3.Distance(fly.transform.position, player.transform.position) < far);
	}

	// BilliardBallAI: a ball that shots do not hurt; it rolls by physics and is gone once it falls off the board.
	[Fact]
	public void ABilliardBallRollsOffTheBoardAndIsGone()
	{
		BilliardBall ball = Spawn<BilliardBall>("BilliardBall", new Vector3(0.5f, 0f, 0.5f));
		Assert.True(Until(() => ball.WokeUp, 2f));
		Shoot(ball, 10f);
		Assert.Equal(ball.dest.FullHP, ball.dest.HP);
		ball.GetComponent<Rigidbody>().velocity = new Vector3(3f, 0f, 0f);
		Assert.True(Until(() => !ball, 8f));
	}

	// The sphere robots open their shells as they wake; then shots hurt the sphere bot, the EMP bot only EMP shots.
	[Theory]
	[InlineData("SphereBot", false, true)]
	[InlineData("EmpBot", false, false)]
	[InlineData("EmpBot", true, true)]
	public void ASphereBotIsHurtOpenTheEmpBotOnlyByEmp(string name, bool emp, bool hurt)
	{
		SphereBot bot = Spawn<SphereBot>(name, new Vector3(0.5f, 0f, 1f));
		Weapon shot = new GameObject("Shot").AddComponent<Weapon>();
		if (emp)
		{
			shot.gameObject.AddComponent<EMP>();
		}
		Assert.True(Until(() => bot.WokeUp, 3f));
		Assert.True(((SphereEnemy)bot.dest).Opened);
		bot.dest.TakeDamage(shot, 10f, null);
		Assert.Equal(hurt, bot.dest.HP < bot.dest.FullHP);
	}

	// The solid sphere bot stands up as a robot while it lies still, and a hit rolls it up into a ball again.
	[Fact]
	public void ASolidSphereBotStandsUpAndRollsUpWhenHit()
	{
		SolidSphereBot bot = Spawn<SolidSphereBot>("SolidSphereBot", new Vector3(0.5f, 0f, 1f));
		Assert.True(Until(() => bot.WokeUp && !bot.isBallState && bot.ai.enabled, 3f));
		Shoot(bot, 1f);
		EngineHost.RunFrames(1);
		Assert.True(bot.isBallState);
		Assert.False(bot.ai.enabled);
	}
}
