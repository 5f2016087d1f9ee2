using System.Linq;
using UnityEngine;
using Xunit;

// Pickups, drops, breakables and gems (J27): the battle's drops and power-ups, what they hold, the gems enemies drop,
// the prize wheel.
public class PickupTests : EngineTest
{
	public PickupTests()
	{
		SaveTests.ForgetUser();
	}

	[Fact]
	public void J27_DroppedBubblesHealTheirShooterGemsAreCollectedAndAWinCollectsTheRest()
	{
		Enemy[] wave = PlayerTests.Battle(1, 3);
		Player player = Player.Instance;
		player.GodMode = true;
		player.HP = 40f;
		DropManager drops = GameManager.Instance.GetComponent<DropManager>();
		Assert.True(EngineHost.RunUntil(() => drops.SpawnerContainer.GetComponentsInChildren<Bubble>().Length == 1, 3f));
		Bubble bubble = drops.SpawnerContainer.GetComponentInChildren<Bubble>();
		bubble.TakeDamage(null, bubble.FullHP, null);
		EngineHost.RunSeconds(1f);
		Assert.Equal(65f, player.HP);

		int gems = User.Current.Gems;
		Enemy robot = Object.Instantiate(Creatures.Prefab("RobotGem"), Stage.Current.transform).GetComponent<Enemy>();
		Assert.True(EngineHost.RunUntil(() => robot.creature.WokeUp, 5f));
		robot.TakeDamage(null, 1f, null);
		Coin gem = Object.FindObjectsOfType<Coin>().Single();
		Assert.True(EngineHost.RunUntil(() => !gem, 2f));
		Assert.Equal(gems + gem.Currency, User.Current.Gems);

		Assert.True(EngineHost.RunUntil(() => drops.SpawnerContainer.GetComponentsInChildren<Health>().Length == 1, 12f));
		player.HP = 40f;
		foreach (Enemy e in wave)
		{
			ChapterTests.Shoot(e);
		}
		Assert.True(EngineHost.RunUntil(() => !drops.SpawnerContainer, 10f));
		Assert.Equal(65f, player.HP);
	}

	// The ticks on which a drop of that chance falls, from a seeded Random.
	static int[] Drops(float chance, int seed)
	{
		var pair = new DropPair(new GameObject("Drop"));
		pair.Rule.Chance = AnimationCurve.Linear(0f, chance, 1f, chance);
		pair.Rule.Amount = 3;
		pair.Rule.DelayMin = pair.Rule.DelayMax = 2f;
		var drop = new DropData(pair);
		Random.InitState(seed);
		return Enumerable.Range(0, 30).Where(t => drop.Tick(t / 30f, t)).ToArray();
	}

	[Theory]
	[InlineData(1f, 7)]
	[InlineData(0.3f, 7)]
	[InlineData(0.3f, 11)]
	public void ADropRollsItsChanceEachTickUpToItsAmountWithItsDelayBetween(float chance, int seed)
	{
		int[] ticks = Drops(chance, seed);
		Assert.Equal(3, ticks.Length);
		Assert.All(ticks.Skip(1).Zip(ticks, (b, a) => b - a), gap => Assert.True(gap >= 2));
		Assert.Equal(ticks, Drops(chance, seed));
		Assert.Equal(chance == 1f, ticks.SequenceEqual(new[] { 0, 2, 4 }));
		Assert.Empty(Drops(0f, seed));
	}

	[Fact]
	public void ThePrizeWheelPaysTheRewardItStopsOnAndThenCloses()
	{
		PlayerTests.Battle();
		int gems = User.Current.Gems;
		var wheel = (WheelGUI)GUIManager.Instance.OpenWindow("WheelGUI", null);
		wheel.Close();
		EngineHost.RunSeconds(1f);
		Assert.True(wheel.gameObject.activeSelf);
		EngineHost.RunSeconds(6f);
		Assert.Contains(User.Current.Gems - gems, wheel.Rewards);
		wheel.Close();
		EngineHost.RunSeconds(1f);
		Assert.False(wheel && wheel.gameObject.activeInHierarchy);
	}
}
