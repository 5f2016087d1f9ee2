using UnityEngine;
using Xunit;

public class CreatureTests : EngineTest
{
	// An enemy as a prefab holds it: hit points, the creature (no animator, no animations) and a real AI subclass.
	static SimpleAI Goblin()
	{
		GameObject go = new GameObject("Goblin");
		go.SetActive(false);
		Destroyable dest = go.AddComponent<Destroyable>();
		dest.FullHP = 10f;
		Creature creature = go.AddComponent<Creature>();
		creature.dest = dest;
		creature.hitAnimations = creature.deadAnimations = creature.wakeAnimations = 0;
		SimpleAI ai = go.AddComponent<SimpleAI>();
		go.SetActive(true);
		EngineHost.RunFrames(1);
		return ai;
	}

	static float AngleTo(Transform from, Transform to)
	{
		Vector3 diff = to.position - from.position;
		diff.y = 0f;
		return Vector3.Angle(from.forward, diff);
	}

	[Fact]
	public void J28_CommandsWakeTurnThenDieThroughTheAI()
	{
		SimpleAI ai = Goblin();
		Creature creature = ai.creature;
		Transform player = new GameObject("Player").transform;
		player.position = new Vector3(10f, 0f, 0f);
		int deaths = 0;
		creature.AddDeathHandle((w, c) => { deaths++; return false; });

		ai.Add(creature.WakeUp(0f));
		ai.Add(ai.While(ai.Wait(1f), creature.LookAt(player)));
		ai.Add(ai.SetState(EntityState.Idle));
		EngineHost.RunSeconds(0.5f);
		Assert.True(creature.WokeUp);
		Assert.Equal(EntityState.Null, ai.state);
		Assert.InRange(AngleTo(creature.transform, player), 10f, 80f);

		EngineHost.RunSeconds(0.7f);
		Assert.Equal(EntityState.Idle, ai.state);
		float angle = AngleTo(creature.transform, player);
		Assert.True(angle < 20f);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(angle, AngleTo(creature.transform, player), 3);

		creature.dest.TakeDamage(null, 4f, null);
		Assert.Equal(6f, creature.dest.HP);
		Assert.False(creature.dest.dead);

		ai.Add(creature.Dead(0.5f));
		EngineHost.RunFrames(2);
		Assert.True(creature.dest.dead);
		Assert.Equal(0f, creature.dest.HP);
		Assert.Equal(1, deaths);
		Assert.True(creature != null);
		EngineHost.RunSeconds(0.6f);
		Assert.True(creature == null);
	}

	[Fact]
	public void ASleepingCreatureTakesNoDamage()
	{
		SimpleAI ai = Goblin();
		ai.creature.dest.TakeDamage(null, 50f, null);
		Assert.Equal(10f, ai.creature.dest.HP);
		Assert.False(ai.creature.dest.dead);
	}

	[Fact]
	public void FirstEndedStopsWithTheShortestAndClearDropsTheQueue()
	{
		SimpleAI ai = Goblin();
		ai.Add(ai.FirstEnded(ai.Wait(0.5f), ai.Wait(5f)));
		ai.Add(ai.SetState(EntityState.Idle));
		EngineHost.RunSeconds(0.7f);
		Assert.Equal(EntityState.Idle, ai.state);

		ai.Add(ai.Wait(0.5f));
		ai.Add(ai.SetState(EntityState.Dead));
		ai.ClearAndStop();
		EngineHost.RunSeconds(1f);
		Assert.Equal(EntityState.Idle, ai.state);
		Assert.Equal(0, ai.CommandsCount());
	}
}
