using UnityEngine;
using Xunit;

// J29: the ground enemies, each from its prefab, in a level with the player.
public class GroundEnemyTests : EnemyTest
{
	[Fact]
	public void J29_GoblinWakesRunsToTheBarrelAndSetsItOff()
	{
		ExplosivePoint barrel = Spawn<ExplosivePoint>("ExplosiveBarrel", new Vector3(1.5f, 0f, 1f));
		Goblin goblin = Spawn<Goblin>("Goblin", new Vector3(-1.5f, 0f, 1f));
		EngineHost.RunSeconds(0.5f);
		Assert.True(goblin.WokeUp);
		Assert.True(goblin.renderers[0].enabled);
		EngineHost.RunUntil(() => !goblin, 20f);
		Assert.True(goblin == null);
		Assert.True(barrel.GetComponentInChildren<Barrel>().dead);
	}
}
