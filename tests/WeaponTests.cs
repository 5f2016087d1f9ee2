using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The player's loadout and weapons (J22-J25): what may be equipped, the crosshair, the shots and the special weapons.
public class WeaponTests : EngineTest
{
	public WeaponTests()
	{
		SaveTests.ForgetUser();
		GameModeManager.Mode = GameModeManager.GameMode.AR;
		Freeze.On = false;
		SpecialAbillity.Abilities = 0;
	}

	// The main scene's player as a stage starts it (GameManager.LoadingGame), its campaign loadout current.
	static Player Loadout()
	{
		EngineHost.LoadScene("Loading");
		EngineHost.RunSeconds(1f);
		Player player = GameManager.Instance.LocalPlayer;
		player.gameObject.SetActive(true);
		Player.Instance = player;
		EngineHost.RunFrames(1);
		return player;
	}

	static string Cycle(Player player, System.Func<WeaponConfig.WConfig> weapon, System.Action next)
	{
		var names = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 12 && !names.Contains(weapon().Name); i++)
		{
			names.Add(weapon().Name);
			next();
		}
		return string.Join(" ", names);
	}

	[Theory]
	[InlineData(false, 0, 1, "Shotgun", "Mech")]
	[InlineData(true, 0, 1, "Shotgun", "Mech")]
	[InlineData(true, 0, 4, "Shotgun Sniper Laser", "Mech Missle HommingMissles Artillery Drone Support SupportJeep Chopper")]
	[InlineData(false, -5, 1, "Shotgun Sniper Laser", "Mech Missle HommingMissles BrustMissles Artillery Drone Support SupportJeep Chopper God Zeppelin")]
	public void J22_SwitchingGoesThroughTheWeaponsTheStageTheDemoOrVersusAllow(bool fullGame, int stageNumber, int stage, string primaries, string secondaries)
	{
		Player player = Loadout();
		if (fullGame)
		{
			UnityPurchasing.MarkBoughtForTest("full_game_device");
			User.ActiveUser();
		}
		for (int s = 1; s < stage; s++)
		{
			for (int c = 1; c <= Stages.Chapters; c++)
			{
				User.Current.UpdateEndLevel(GameID.Robots, s, c, true, 30, 3);
			}
		}
		GameManager.Instance.StageNumber = stageNumber;
		player.weaponConfig.MakeCurrent();
		player.EquipWeapon(player.weaponConfig.First(), false);
		player.EquipSecondary(player.weaponConfig.Secondaries[0], false);

		Assert.Equal(primaries, Cycle(player, () => player.firstConfig, () => player.SwitchWeapon(false)));
		Assert.Equal(secondaries, Cycle(player, () => player.secondaryConfig, () => player.SwitchSecondary(false)));
		Assert.Same(player.firstConfig.Weapon, player.attack);
		Assert.Equal(10f, player.weaponConfig.Firsts[0].Weapon.Attacks[0].weapon.Damage);
	}

	static GameGUI HUD
	{
		get { return GUIManager.Instance.GameGUI; }
	}

	[Fact]
	public void J23_TheCrosshairTurnsOnTheEnemyItHoldsItsBarShowsAndTheSniperZooms()
	{
		Enemy[] wave = PlayerTests.Battle();
		Player player = Player.Instance;
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(CrosshairState.Target, Crosshair.State);
		Enemy held = Assert.IsAssignableFrom<Enemy>(Crosshair.TargetEnemy);
		Assert.Contains(held, wave);
		Assert.Equal(Crosshair.TargetColor.ToString(), player.crosshair.Sprite.color.ToString());
		EnemyTest.Shoot(held.creature, held.FullHP / 2f);
		EngineHost.RunSeconds(0.5f);
		EnemyManagerGUI bars = PlayerTests.Active<EnemyManagerGUI>();
		Assert.Equal(2, bars.HPBarMap.Count);
		Assert.Equal(150, bars.HPBarMap.Single(b => b.Value == held).Key.width);

		Transform camera = GameManager.Instance.arCamera.transform;
		camera.LookAt(new Vector3(5f, 1.5f, -2f));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(CrosshairState.Normal, Crosshair.State);
		Assert.Null(Crosshair.TargetEnemy);

		player.EquipWeapon(WeaponID.Sniper);
		CrosshairSniper sniper = Assert.IsType<CrosshairSniper>(player.crosshair);
		float lens = GameManager.Instance.mainCamera.projectionMatrix.m11;
		sniper.ZoomIn();
		EngineHost.RunSeconds(0.5f);
		Assert.InRange(GameManager.Instance.mainCamera.projectionMatrix.m11 / lens, 4f, 7f);
		sniper.ZoomOut();
		EngineHost.RunSeconds(1f);
		Assert.Equal(lens, GameManager.Instance.mainCamera.projectionMatrix.m11, 3);

		var missile = (CrosshairMissle)Object.Instantiate(player.weaponConfig.FindWeaponByID(WeaponID.Missle).Crosshair, HUD.CrosshairParent.transform);
		Transform ring = missile.GetComponentInChildren<TweenScale>().transform;
		missile.LockIn();
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Vector3.one, ring.localScale);
		missile.LockOut();
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Vector3.one * 2f, ring.localScale);
	}

	[Fact]
	public void J24_APressFiresTheClipWhosePelletsHitTheWaveWithEventsSparksAndAccuracy()
	{
		Enemy[] wave = PlayerTests.Battle();
		int hits = 0, deaths = 0;
		foreach (Enemy e in wave)
		{
			e.HitEvent += (w, c) => hits++;
			e.DeathEvent += (w, c) => deaths++;
		}
		float hp = wave.Sum(e => e.HP);
		BrustAttackScript shotgun = Assert.IsType<BrustAttackScript>(Player.Instance.attack);
		HUD.FirePress();
		EngineHost.RunFrames(1);
		HUD.FireRelease();
		Assert.Equal(shotgun.ClipSize - 3, shotgun.Ammo);
		EngineHost.RunSeconds(0.35f);
		Assert.Equal(3, hits);
		Assert.Equal(hp - 30f, wave.Sum(e => e.HP));
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Spark(Clone)");
		Assert.Equal(100f, Grader.Accuracy());

		EngineHost.RunSeconds(4f);
		Assert.Equal(2, deaths);
		Assert.InRange(Grader.Accuracy(), 1f, 100f);
	}

	[Theory]
	[InlineData(Side.Bad, 80f)]
	[InlineData(Side.Neutral, 80f)]
	[InlineData(Side.Good, 100f)]
	public void APlayersShotHitsOnlyTheOtherSides(Side side, float hp)
	{
		Player player = Loadout();
		Destroyable dest = new GameObject("Target").AddComponent<Destroyable>();
		dest.FullHP = dest.HP = 100f;
		dest.side = side;
		Weapon beam = Object.Instantiate(player.weaponConfig.FindWeaponByID(WeaponID.Laser).Weapon.Attacks[0].weapon);
		beam.Hit(dest, dest.gameObject.AddComponent<BoxCollider>(), null);
		Assert.Equal(hp, dest.HP);
		Assert.Equal(side == Side.Good, beam.GetComponent<Collider>().enabled);
	}

	[Theory]
	[InlineData(false, 880f)]
	[InlineData(true, 760f)]
	public void TheSniperDoublesItsDamageOnAHeadshot(bool head, float hp)
	{
		Player player = Loadout();
		Destroyable dest = new GameObject("Target").AddComponent<Destroyable>();
		dest.FullHP = dest.HP = 1000f;
		dest.side = Side.Bad;
		GameObject part = head ? Prefabs.Child("Head", dest.gameObject) : dest.gameObject;
		if (head)
		{
			part.AddComponent<HeadshotCollider>();
			part.AddComponent<MainTarget>().MainObject = dest.gameObject;
		}
		Weapon shot = Object.Instantiate(player.weaponConfig.FindWeaponByID(WeaponID.Sniper).Weapon.Attacks[0].weapon);
		shot.Hit(dest, part.AddComponent<BoxCollider>(), null);
		Assert.Equal(hp, dest.HP);
		Assert.Equal(120f, shot.Damage);
	}

	[Fact]
	public void J25_MissilesHomeOnTheHeldEnemyTheLaserBurnsItAndAFreezeStopsTime()
	{
		Enemy[] wave = PlayerTests.Battle();
		foreach (Enemy e in wave)
		{
			e.FullHP = e.HP = 1000f;
		}
		Player player = Player.Instance;
		EngineHost.RunSeconds(0.5f);
		HoldAttackScript launcher = player.weaponConfig.FindWeaponByID(WeaponID.Missle).Weapon;
		launcher.Attacks[0].canShoot = launcher.Attacks[1].canShoot = true;
		launcher.Hold(Crosshair.TargetEnemyTransform, Crosshair.DefaultPoint);
		launcher.Release();
		HommingMissle[] missiles = Object.FindObjectsOfType<HommingMissle>();
		Assert.Equal(2, missiles.Length);
		Assert.All(missiles, m => Assert.Same(((Enemy)Crosshair.TargetEnemy).creature.center, m.target));
		Assert.True(EngineHost.RunUntil(() => wave.Sum(e => e.HP) == 2000f - 100f, 3f));

		player.EquipWeapon(WeaponID.Laser);
		HUD.FirePress();
		EngineHost.RunSeconds(0.35f);
		HUD.FireRelease();
		Assert.InRange(wave.Sum(e => e.HP), 1900f - 120f, 1900f - 60f);

		Spawnable freeze = Stage.Current.GetComponent<SpawnManager>().Spawns.Single(s => s.name == "FreezeBubble");
		Bubble bubble = Object.Instantiate(freeze.gameObject, Stage.Current.transform).GetComponent<Bubble>();
		bubble.TakeDamage(null, bubble.FullHP, null);
		Assert.True(EngineHost.RunUntil(() => Freeze.On, 1f));
		float time = GameTime.TimePassed;
		EngineHost.RunSeconds(3f);
		Assert.Equal(time, GameTime.TimePassed);
		Assert.True(EngineHost.RunUntil(() => !Freeze.On, 5f));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AShieldEatsThePlayersShotsButNotThoseThatIgnoreShields(bool ignore)
	{
		Player player = Loadout();
		Shield shield = Object.Instantiate(Creatures.Prefab("SmallMech").GetComponent<AI>().shieldPrefab).GetComponent<Shield>();
		Weapon beam = Object.Instantiate(player.weaponConfig.FindWeaponByID(WeaponID.Laser).Weapon.Attacks[0].weapon);
		if (ignore)
		{
			beam.gameObject.AddComponent<IgnoreShield>();
		}
		beam.Hit(shield, shield.GetComponent<Collider>(), null);
		EngineHost.RunFrames(1);
		Assert.Equal(ignore, (bool)beam);
		Assert.False(shield.dead);
	}

	// The allies' shots at the second of two enemies in a line: the drone's trail lands on its target the next frame from
	// any distance, the jeep's flak goes on through what it hits, its bumper hits what it runs into once in its cooldown.
	[Theory]
	[InlineData("Drone", 1)]
	[InlineData("Jeep", 2)]
	[InlineData("Bumper", 1)]
	public void AnAllysShotHitsAsItsKindDoes(string shot, int hit)
	{
		Loadout();
		Destroyable[] line = Enumerable.Range(1, 2).Select(i =>
		{
			Destroyable dest = new GameObject("Enemy" + i).AddComponent<Destroyable>();
			dest.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
			dest.transform.position = new Vector3(0f, 0.25f, i * 0.5f);
			dest.FullHP = dest.HP = 100f;
			dest.side = Side.Bad;
			return dest;
		}).ToArray();
		Creature ally = Object.Instantiate(shot == "Drone" ? Allies.Drone() : Allies.Jeep()).GetComponent<Creature>();
		ally.transform.position = Vector3.back * (shot == "Drone" ? 50f : 1f);
		EngineHost.RunFrames(1);
		if (shot == "Bumper")
		{
			foreach (Destroyable target in line)
			{
				ally.transform.position = target.transform.position;
				EngineHost.RunFrames(2);
			}
		}
		else
		{
			ally.attack[0].Do(line[1].transform, line[1].transform.position);
			EngineHost.RunSeconds(1f);
		}
		Assert.Equal(hit, line.Count(t => t.HP < t.FullHP));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AZoneBurnsTheOtherSideAndAHealingZoneHealsItsOwnOnceLoaded(bool healer)
	{
		Loadout();
		GameObject zone = new GameObject("Zone");
		zone.AddComponent<SphereCollider>().isTrigger = true;
		zone.AddComponent<Rigidbody>().isKinematic = true;
		Weapon weapon = healer ? (Weapon)zone.AddComponent<HealerWeapon>() : zone.AddComponent<LoadedWeapon>();
		weapon.Side = Side.Good;
		weapon.Damage = 10f;
		Destroyable[] targets = new[] { Side.Good, Side.Bad }.Select(side =>
		{
			Destroyable dest = new GameObject(side.ToString()).AddComponent<Destroyable>();
			dest.gameObject.AddComponent<BoxCollider>();
			dest.FullHP = 100f;
			dest.HP = 50f;
			dest.side = side;
			return dest;
		}).ToArray();
		weapon.Fire(null, Vector3.zero);
		EngineHost.RunSeconds(0.9f);
		Assert.All(targets, t => Assert.Equal(50f, t.HP));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(healer, targets[0].HP > 50f);
		Assert.Equal(!healer, targets[1].HP < 50f);
		Assert.Equal(50f, targets[healer ? 1 : 0].HP);
	}

	// The gravity gun (no loadout holds one: no WeaponID names it) pulls the flyer under the crosshair in front of the
	// player while the fire button is held and throws it forward on release.
	[Fact]
	public void TheGravityGunHoldsTheFlyerUnderTheCrosshairAndThrowsItOnRelease()
	{
		PlayerTests.Battle();
		Player player = Player.Instance;
		GameObject go = Prefabs.Child("GravityGun", player.gameObject);
		WeaponGravity pull = go.AddComponent<WeaponGravity>();
		pull.soundPull = go.AddComponent<AudioSource>();
		pull.gravityParticle = new GameObject("Pull");
		pull.distanceToHold = 1f;
		pull.shouldTransparent = false;
		player.attack = go.AddComponent<HoldAttackGravityScript>();
		Transform fighter = Object.Instantiate(Creatures.Prefab("AirFighter"), Stage.Current.transform).transform;
		Assert.True(EngineHost.RunUntil(() => fighter.GetComponent<Creature>().WokeUp, 5f));
		fighter.position = new Vector3(0f, 1f, -0.5f);
		GameManager.Instance.arCamera.transform.LookAt(fighter.position);
		player.crosshair.UpdateTarget();
		Assert.Same(fighter.GetComponent<AirFighter>().dest, Crosshair.TargetEnemy);

		GUIManager.Instance.GameGUI.FirePress();
		EngineHost.RunSeconds(1f);
		Vector3 hold = player.transform.position + player.transform.forward;
		Assert.InRange(Vector3.Distance(fighter.GetComponent<Creature>().center.position, hold), 0f, 0.2f);
		Rigidbody body = fighter.GetComponent<Rigidbody>();
		GUIManager.Instance.GameGUI.FireRelease();
		EngineHost.RunFrames(3);
		Assert.Null(pull.objectHeld);
		Assert.True(Vector3.Dot(body.velocity, player.transform.forward) > 1f);
	}

	[Fact]
	public void TheDrainPowerUpRunsTheWavesHitPointsDownOverItsTime()
	{
		Enemy[] wave = PlayerTests.Battle();
		Spawnable drain = Stage.Current.GetComponent<SpawnManager>().Spawns.Single(s => s.name == "DrainBubble");
		Bubble bubble = Object.Instantiate(drain.gameObject, Stage.Current.transform).GetComponent<Bubble>();
		bubble.TakeDamage(null, bubble.FullHP, null);
		EngineHost.RunSeconds(2.5f);
		Assert.All(wave, e => Assert.InRange(e.HP / e.FullHP, 0.5f, 0.8f));
		EngineHost.RunSeconds(2.5f);
		Assert.All(wave, e => Assert.InRange(e.HP / e.FullHP, 0.1f, 0.4f));
		Assert.Equal(0, SpecialAbillity.Abilities);
	}
}
