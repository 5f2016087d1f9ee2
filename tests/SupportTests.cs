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
		GemHintGUI spent = Object.FindObjectsOfType<GemHintGUI>().Single(h => !h.Up);
		Assert.True(spent.GetComponent<WindowGUI>().visible);
		Assert.Equal(Supports.SquadCost.ToString(), spent.GemLabel.text);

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

	// The other specials, held and let go: each call brings its ally (the artillery its bombs, the god's levitation its
	// blast) which hurts the wave; a cooldown call then waits out its cooldown, the gunship's wrapped paid call spends its gems.
	[Theory]
	[InlineData(WeaponID.Artillery, 0)]
	[InlineData(WeaponID.Drone, 0)]
	[InlineData(WeaponID.Support, 0)]
	[InlineData(WeaponID.SupportJeep, 0)]
	[InlineData(WeaponID.Chopper, Supports.GunshipCost)]
	[InlineData(WeaponID.God, 0)]
	public void ASpecialCallBringsItsAllyWhichHurtsTheWave(WeaponID id, int cost)
	{
		Enemy[] wave = PlayerTests.Battle();
		Player.Instance.GodMode = true;
		foreach (Enemy e in wave)
		{
			e.FullHP = e.HP = 1000f;
		}
		int gems = User.Current.Gems;
		HoldAttackScript call = Player.Instance.weaponConfig.FindWeaponByID(id).Weapon;
		call.Attacks[0].canShoot = true;
		call.Hold(Crosshair.TargetEnemyTransform, Crosshair.DefaultPoint);
		call.Release();
		Assert.True(EngineHost.RunUntil(() => wave.Any(e => !e || e.HP < e.FullHP), 12f));
		Assert.Equal(gems - cost, User.Current.Gems);
		Assert.Equal(cost == 0, !call.Attacks[0].canShoot);
	}

	// The zeppelin special: the zeppelin shows 400 over the first enemy once the battle is on and patrols from there; the
	// first hold makes its paid airstrike call, which has it drop the airstrike's bomb straight down from where it is.
	[Fact]
	public void TheZeppelinPatrolsOverTheFirstEnemyAndItsAirstrikeHasItDropItsBombStraightDown()
	{
		PlayerTests.Battle();
		HoldAttackScript call = Player.Instance.weaponConfig.FindWeaponByID(WeaponID.Zeppelin).Weapon;
		Transform zeppelin = call.GetComponentInChildren<ZepllinController>().transform;
		Vector3 over = Chapter.Current.Enemies[0].transform.position + Vector3.up * 400f;
		Assert.InRange(Vector3.Distance(zeppelin.position, over), 1f, 200f);
		int gems = User.Current.Gems;
		call.Hold(Crosshair.TargetEnemyTransform, Crosshair.DefaultPoint);
		call.Release();
		Granade bomb = null;
		Assert.True(EngineHost.RunUntil(() => bomb = Object.FindObjectsOfType<Granade>().FirstOrDefault(), 3f));
		Assert.Equal(zeppelin.position, bomb.transform.position);
		Assert.Equal(gems - Supports.AirstrikeCost, User.Current.Gems);
		EngineHost.RunFrames(3);
		Assert.InRange(Vector3.Angle(bomb.GetComponent<Rigidbody>().velocity, Vector3.down), 0f, 1f);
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
		PlayerTests.Active<CallAirstrike>("Airstrike").Do();
		Assert.True(EngineHost.RunUntil(() => wave.All(e => e.HP == 60f), 3f));
		Assert.True(EngineHost.RunUntil(() => wave.All(e => e.HP == 20f), 2f));
	}
}
