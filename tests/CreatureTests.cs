using UnityEngine;
using Xunit;

// J28: the creature framework, through enemy prefabs in a level (EnemyTest).
public class CreatureTests : EnemyTest
{
	[Fact]
	public void J28_EnemyWakesTakesItsBalanceAttacksIsHitAndIsRemovedWhenKilled()
	{
		KSpider spider = Spawn<KSpider>("Spider", new Vector3(1f, 0f, 1f));
		EngineHost.RunFrames(1);
		Assert.Equal(90f, spider.dest.FullHP);
		Assert.Equal(8f * 0.6f, spider.attack[0].weapon.Damage, 3);
		Assert.Equal(1.4f, spider.attack[0].Cooldown, 3);
		Assert.False(spider.renderers[0].enabled && spider.WokeUp);
		spider.dest.TakeDamage(null, 40f, null);
		Assert.Equal(90f, spider.dest.HP);

		EngineHost.RunSeconds(2f);
		Assert.True(spider.WokeUp && spider.renderers[0].enabled);
		Assert.Equal(EntityState.Idle, spider.ai.state);
		Assert.True(spider.IsLookingAt(player.transform, 10f));
		Assert.True(Shots() > 0);

		spider.dest.TakeDamage(null, 40f, null);
		Assert.Equal(50f, spider.dest.HP);
		spider.dest.TakeDamage(null, 60f, null);
		Assert.True(spider.dest.dead);
		EngineHost.RunFrames(2);
		Assert.True(spider == null);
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
}
