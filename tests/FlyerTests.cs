using System.Linq;
using UnityEngine;
using Xunit;

// J30: the flyers and the mothership, each from its prefab, in a level with the player: one case per AI.
public class FlyerTests : EnemyTest
{
	[Fact]
	public void J30_MothershipComesThroughAPortalLaunchesBombersAndFleesAtLowHP()
	{
		FatherShip ship = Spawn<FatherShip>("SpaceShip", new Vector3(0f, 0f, 0.5f));
		Watch(ship);
		EngineHost.RunFrames(1);
		Assert.NotNull(ship.portal);
		Assert.True(Until(() => fired > 0, 15f));
		foreach (Destroyable turret in new[] { ship.Turret, ship.LeftTurret, ship.RightTurret })
		{
			turret.Kill();
		}
		Assert.True(Until(() => Object.FindObjectsOfType<BomberAI>().Length > 0, 10f));

		Shoot(ship, ship.dest.HP - 5f);
		Assert.True(Until(() => !ship, 20f));
	}

	// HoverAI: the drone rises to a slot over the board and fires at the player.
	[Fact]
	public void AHoverDroneRisesToItsSlotAndFires()
	{
		Creature drone = Spawn<Creature>("Hover", new Vector3(0.5f, 0f, 1f));
		Watch(drone);
		Assert.True(Until(() => fired > 0, 10f));
		Assert.True(drone.transform.position.y > 0.8f);
		Assert.True(Until(() => player.HP < player.FullHP, 5f));
	}

	// SteeringAI: the bomber flies by forces over the board and turns to strafe the player.
	[Fact]
	public void ABomberFliesOverTheBoardAndStrafesThePlayer()
	{
		Creature bomber = Spawn<Creature>("Bomber", new Vector3(0.5f, 0f, 1f));
		Watch(bomber);
		Vector3 last = bomber.transform.position;
		float flown = 0f;
		Assert.True(Until(() =>
		{
			flown += Vector3.Distance(last, last = bomber.transform.position);
			return fired > 0 && flown > 2f;
		}, 25f));
	}

	// BomberAI: the kamikaze flies into the player and is spent.
	[Fact]
	public void AKamikazeFliesIntoThePlayer()
	{
		Creature kamikaze = Spawn<Creature>("Kamikaze", new Vector3(0f, 0.5f, 1f));
		kamikaze.GetComponent<Rigidbody>().velocity = kamikaze.transform.forward;
		Assert.True(Until(() => player.HP < player.FullHP, 10f));
		Assert.Equal(20f * 0.6f, player.FullHP - player.HP, 3);
		EngineHost.RunFrames(2);
		Assert.True(kamikaze == null);
	}

	// VortexAI and DragonAI: they fly up off the board and attack the player from there.
	[Theory]
	[InlineData("Vortex")]
	[InlineData("Dragon")]
	public void ADragonFliesUpAndAttacks(string name)
	{
		KDragon dragon = Spawn<KDragon>(name, new Vector3(0.5f, 0f, 1f));
		Watch(dragon);
		Assert.True(Until(() => fired > 0, 10f));
		Assert.True(dragon.transform.localPosition.y > 0.6f);
		Assert.True(Until(() => player.HP < player.FullHP, 5f));
	}
}
