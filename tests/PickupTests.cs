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
		EngineHost.RunFrames(1);
		Assert.Equal("+" + gem.Currency, Object.FindObjectsOfType<GemHintGUI>().Single(h => h.Up).GemLabel.text);

		Assert.True(EngineHost.RunUntil(() => drops.SpawnerContainer.GetComponentsInChildren<Health>().Length == 1, 12f));
		player.HP = 40f;
		foreach (Enemy e in wave)
		{
			ChapterTests.Shoot(e);
		}
		Assert.True(EngineHost.RunUntil(() => !drops.SpawnerContainer, 10f));
		Assert.Equal(65f, player.HP);
	}

	// The stage props the spawn managers put on the board (of a stage-5 chapter), shot open: the chest's gun fires at the player (a seed whose
	// first draw is under the chest's 40 %), the pumpkin leaves a gem, the poison and the explosive hurt the wave, the skull
	// costs hit points, the magic drains the wave, the grenade is only collected; the rock stays.
	[Theory]
	[InlineData("Chest", 3, false, false, 10f)]
	[InlineData("Pumpkin", 1, true, false, 0f)]
	[InlineData("Poison", 1, false, true, 0f)]
	[InlineData("Rock", 3, false, false, 0f)]
	[InlineData("SkullBubble", 1, false, false, 10f)]
	[InlineData("GranadeBubble", 1, false, false, 0f)]
	[InlineData("ExplosiveBubble", 1, false, true, 0f)]
	[InlineData("MagicBubble", 1, false, true, 0f)]
	public void APropShotOpenLetsOutWhatItHolds(string name, int hits, bool gem, bool poison, float penalty)
	{
		ChapterTests.Play(5, 1);
		Assert.True(EngineHost.RunUntil(() => ChapterTests.Alive().Count(e => e.creature.WokeUp) == 2, 10f));
		Enemy[] wave = ChapterTests.Alive();
		foreach (Enemy e in wave)
		{
			e.FullHP = e.HP = 1000f;
			e.creature.ai.enabled = false;
		}
		Player player = Player.Instance;
		Destroyable prop = Object.Instantiate(Stage.Current.GetComponent<SpawnManager>().Spawns.Single(s => s.name == name).gameObject, Stage.Current.transform).GetComponent<Destroyable>();
		prop.transform.position = new Vector3(0.3f, 0f, 0.8f);
		EngineHost.RunSeconds(1.5f);
		int gems = User.Current.Gems;
		float hp = player.HP;
		Random.InitState(3);
		for (int i = 0; i < hits; i++)
		{
			Weapon beam = Object.Instantiate(player.weaponConfig.FindWeaponByID(WeaponID.Laser).Weapon.Attacks[0].weapon);
			beam.Hit(prop, prop.GetComponent<Collider>(), null);
		}
		EngineHost.RunSeconds(3.5f);
		Assert.Equal(gem, User.Current.Gems > gems);
		Assert.Equal(poison, wave.All(e => e.HP < e.FullHP));
		Assert.Equal(hp - penalty, player.HP);
		Assert.False(prop is Bubble && ((Bubble)prop).pickable);
		Assert.Equal(prop is Unbreakable, prop && !prop.dead);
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
