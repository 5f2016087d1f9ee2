using System.Linq;
using UnityEngine;
using Xunit;

// Support call-ins (J26): the special button's cooldown calls and the forces panel's paid calls, and the allies they bring.
public class SupportTests : EngineTest
{
	public SupportTests()
	{
		SaveTests.ForgetUser();
	}

	static T Call<T>() where T : PaidActionScript
	{
		return PlayerTests.Active<T>();
	}

	[Fact]
	public void J26_APaidCallBuysASquadAndTheSpecialCallsTheMechWhichShootsTheWave()
	{
		Enemy[] wave = PlayerTests.Battle();
		Player player = Player.Instance;
		int gems = User.Current.Gems;
		Call<CallSquad>().Do();
		EngineHost.RunFrames(2);
		Assert.Equal(gems - Supports.SquadCost, User.Current.Gems);
		Assert.Contains(Object.FindObjectsOfType<Solider>().Single(), player.Supporters);

		EngineHost.RunSeconds(1.5f);
		Assert.Equal(WeaponID.Mech, player.secondaryConfig.ID);
		Assert.InRange(player.specialAttack.CooldownPrecent(), 0f, 0.5f);
		player.specialAttack.Attacks[0].canShoot = true;
		GUIManager.Instance.GameGUI.SpecialPress();
		EngineHost.RunFrames(2);
		Assert.Single(Object.FindObjectsOfType<SupportAI>());
		Assert.False(player.specialAttack.Attacks[0].canShoot);
		Assert.True(EngineHost.RunUntil(() => wave.All(e => e.dead), 10f));
	}

	[Theory]
	[InlineData(1000, true)]
	[InlineData(Supports.TanksCost - 1, false)]
	public void APaidCallSpendsItsGemsOnlyWhenThereAreEnoughAndNotAgainWithinItsCooldown(int gems, bool called)
	{
		PlayerTests.Battle();
		User.Current.Gems = gems;
		CallTanks call = Call<CallTanks>();
		call.Do();
		call.Do();
		EngineHost.RunFrames(2);
		Assert.Equal(called ? gems - Supports.TanksCost : gems, User.Current.Gems);
		Assert.Equal(called ? 2 : 0, Object.FindObjectsOfType<Tank>().Length);
	}

	[Fact]
	public void TheAirstrikesBombsDamageTheEnemiesAroundWhereTheyLand()
	{
		Enemy[] wave = PlayerTests.Battle();
		foreach (Enemy e in wave)
		{
			e.FullHP = e.HP = 100f;
		}
		Call<CallAirstrike>().Do();
		Assert.True(EngineHost.RunUntil(() => wave.All(e => e.HP == 60f), 3f));
		Assert.True(EngineHost.RunUntil(() => wave.All(e => e.HP == 20f), 2f));
	}
}
