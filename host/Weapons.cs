// The local player's weapons, as the main scene's player held them: PlayerWeaponManager's loadouts (one WeaponConfig for
// the campaign, also used with the glasses, and one for multiplayer), each primary weapon (shotgun, sniper, laser) and
// secondary one (missile launcher, homing missiles, burst missiles, the mech call) a HoldAttackScript of the game's with
// its attacks, the shot it fires and its crosshair; the damage comes from PowerManager's weapons table
// (PowerWeaponConfigAdjustment), the cooldowns follow its cooldown column. The shots and their sparks go through the
// scene's PoolManager, which holds no node for them (a shot that misses never comes back to a pool: it ends itself).
// The HUD parts that show the player and the enemies (the low-HP popup, the enemies' HP bars) sit in the battle HUDs.
// Art stays a blank placeholder.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Weapons
{
	// The stage from which each weapon may be equipped (WeaponConfig.MinStage: the stage after the one whose reward names
	// it in WeaponConfig.WeaponRewardNames, missiles to burst missiles after stages 1 to 4; the laser's and the mech's are
	// stand-ins), and whether the demo has it.
	public static readonly (WeaponID id, int minStage, bool demo)[] Primaries = { (WeaponID.Shotgun, 1, true), (WeaponID.Sniper, 3, false), (WeaponID.Laser, 4, false) };
	public static readonly (WeaponID id, int minStage, bool demo)[] Secondaries =
	{
		(WeaponID.Mech, 1, true), (WeaponID.Missle, 2, false), (WeaponID.HommingMissles, 4, false), (WeaponID.BrustMissles, 5, false)
	};
	// The other special calls, after those (no stage reward names them: their stages are stand-ins). The stage hints
	// (HintWeapon) name only the weapons above.
	public static readonly (WeaponID id, int minStage, bool demo)[] Calls =
	{
		(WeaponID.Artillery, 2, false), (WeaponID.Drone, 2, false), (WeaponID.Support, 3, false), (WeaponID.SupportJeep, 3, false),
		(WeaponID.Chopper, 4, false), (WeaponID.God, 5, false), (WeaponID.Zeppelin, 5, false)
	};

	static GameObject spark;

	// Each chapter's stage prefab hints the newest weapons its stage allows (HintWeapon): at the battle's start the
	// secondary is equipped, a second later the primary; the demo stage's are the demo's.
	public static void Register()
	{
		foreach ((Stage prefab, int stage) in ChapterPrefabs())
		{
			HintWeapon hint = prefab.gameObject.AddComponent<HintWeapon>();
			hint.WeaponType = Primaries.Last(w => w.minStage <= stage).id;
			hint.SecondaryType = Secondaries.Last(w => w.minStage <= stage).id;
		}
	}

	// The stage prefab of each campaign and demo chapter, with its stage's number (the demo's counts as the first).
	public static IEnumerable<(Stage prefab, int stage)> ChapterPrefabs()
	{
		StagesData robots = Resources.Load<StagesDataManager>("Stages").Robots;
		foreach (StageData stage in robots.Stages.Concat(new[] { robots.DemoStage }))
		{
			int number = stage == robots.DemoStage ? 1 : System.Array.IndexOf(robots.Stages, stage) + 1;
			foreach (string chapter in stage.ChaptersNames)
			{
				yield return (Resources.Load<Stage>("Stages/" + chapter), number);
			}
		}
	}

	public static void AddTo(Player player, GUIManager gui)
	{
		Arm(player);
		HUD(gui.GameGUINormal);
		HUD(gui.GameGUIVR);
	}

	// The player's body, hit widgets and loadouts (the main scene's player, and the networked player of a LAN match).
	public static void Arm(Player player)
	{
		player.FullHP = player.HP = 100f;
		player.side = Side.Good;
		player.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
		player.AudioFire = player.gameObject.AddComponent<AudioSource>();
		player.ScreenHitWidget = Prefabs.Add<UIWidget>("ScreenHit", player.gameObject);
		player.ScreenHitWidget.gameObject.SetActive(false);
		player.ScreenBigHitWidget = Prefabs.Add<UIWidget>("ScreenBigHit", player.gameObject);
		player.ScreenBigHitWidget.gameObject.SetActive(false);
		player.ScreenBigEffect = EngineHost.MakePrefab(new GameObject("ScreenBigEffect"));
		player.switchWeaponSound = new KAudioClip();

		spark = EngineHost.MakePrefab(new GameObject("Spark"));
		spark.AddComponent<ParticleSystem>();
		spark.AddComponent<AutoDestory>().Seconds = 0.5f;

		WeaponConfig campaign = Config("RobotCampaign", player.gameObject);
		PlayerWeaponManager weapons = player.gameObject.AddComponent<PlayerWeaponManager>();
		weapons.RobotCampaign = weapons.RobotCampaignVR = campaign;
		weapons.RobotsMultiplayer = Config("RobotsMultiplayer", player.gameObject);
		player.weaponConfig = campaign;
	}

	// A loadout: its weapons under it, its balance adjustment beside it.
	static WeaponConfig Config(string name, GameObject player)
	{
		WeaponConfig config = Prefabs.Add<WeaponConfig>(name, player);
		config.powerAdjustment = config.gameObject.AddComponent<PowerWeaponConfigAdjustment>();
		config.powerAdjustment.gameID = GameID.Robots;
		config.powerAdjustment.weaponConfig = config;
		config.Firsts = new[]
		{
			Slot(Primaries[0], Shotgun(config.gameObject), Crosshair<CrosshairPistol>("ShotgunCrosshair")),
			Slot(Primaries[1], Sniper(config.gameObject), Crosshair<CrosshairSniper>("SniperCrosshair")),
			Slot(Primaries[2], Laser(config.gameObject), LaserCrosshair())
		};
		config.Secondaries = new[]
		{
			Slot(Secondaries[0], Mech(config.gameObject), null),
			Slot(Secondaries[1], Launcher(config.gameObject), MissileCrosshair()),
			Slot(Secondaries[2], Missiles<BrustAttackScript>("HommingMissles", config.gameObject, 4, 10f), MissileCrosshair()),
			Slot(Secondaries[3], BurstMissiles(config.gameObject), MissileCrosshair()),
			Slot(Calls[0], Artillery(config.gameObject), null),
			Slot(Calls[1], Drone(config.gameObject), null),
			Slot(Calls[2], Support(config.gameObject), null),
			Slot(Calls[3], Jeep(config.gameObject), null),
			Slot(Calls[4], Chopper(config.gameObject), null),
			Slot(Calls[5], Call<CallGod>("God", config.gameObject, 60f, null), null),
			Slot(Calls[6], Zeppelin(config.gameObject), null)
		};
		return config;
	}

	static WeaponConfig.WConfig Slot((WeaponID id, int minStage, bool demo) unlock, HoldAttackScript weapon, Crosshair crosshair)
	{
		return new WeaponConfig.WConfig { Name = unlock.id.ToString(), ID = unlock.id, Weapon = weapon, MinStage = unlock.minStage, inDemo = unlock.demo, GUISprite = unlock.id.ToString(), Crosshair = crosshair };
	}

	// The shotgun: three pellets a shot, a clip of four shots, then a reload.
	static HoldAttackScript Shotgun(GameObject config)
	{
		BrustAttackScript gun = Prefabs.Add<BrustAttackScript>("Shotgun", config);
		NormalWeapon pellet = Shot<NormalWeapon>("Pellet", 500f);
		pellet.Accuracy = 95f;
		pellet.ExplosionParticle = spark;
		gun.Attacks = Enumerable.Range(0, 3).Select(i => Attack<AttackScript>(gun.gameObject, pellet, 0.4f)).ToArray();
		gun.ClipSize = 12;
		gun.attackCooldown = 1.5f;
		return gun;
	}

	// The sniper: one shot at the point under the crosshair.
	static HoldAttackScript Sniper(GameObject config)
	{
		HoldAttackScript gun = Prefabs.Add<HoldAttackScript>("Sniper", config);
		SniperWeapon bullet = Shot<SniperWeapon>("SniperShot", 0f);
		bullet.GetComponent<Rigidbody>().isKinematic = true;
		gun.Attacks = new AttackScript[] { Attack<AttackSniperScript>(gun.gameObject, bullet, 1.2f) };
		gun.ClipSize = 5;
		gun.attackCooldown = 1.2f;
		return gun;
	}

	// The laser: a beam that hits what the crosshair holds, while held.
	static HoldAttackScript Laser(GameObject config)
	{
		HoldLaserScript gun = Prefabs.Add<HoldLaserScript>("Laser", config);
		LaserWeapon beam = Shot<LaserWeapon>("Beam", 0f);
		beam.directWeaponHit = true;
		beam.start = Prefabs.Add<LineRenderer>("Start", beam.gameObject);
		beam.middle = Prefabs.Add<LineRenderer>("Middle", beam.gameObject);
		beam.end = Prefabs.Add<LineRenderer>("End", beam.gameObject);
		beam.GetComponent<AutoDestory>().Seconds = 1f;
		gun.Attacks = new[] { Attack<AttackScript>(gun.gameObject, beam, 0.1f) };
		gun.ClipSize = 100;
		gun.attackCooldown = 0.1f;
		return gun;
	}

	// The missile launcher: two homing missiles at the crosshair's enemy on the first hold.
	static HoldAttackScript Launcher(GameObject config)
	{
		LauncherAttackScript gun = Prefabs.Add<LauncherAttackScript>("Missle", config);
		NormalWeapon missile = Missile();
		gun.Attacks = Enumerable.Range(0, 2).Select(i => (AttackScript)Attack<MissleAttackScript>(gun.gameObject, missile, 8f)).ToArray();
		gun.ClipSize = 2;
		gun.attackCooldown = 8f;
		return gun;
	}

	static HoldAttackScript Missiles<T>(string name, GameObject config, int count, float cooldown) where T : HoldAttackScript
	{
		T gun = Prefabs.Add<T>(name, config);
		NormalWeapon missile = Missile();
		gun.Attacks = Enumerable.Range(0, count).Select(i => (AttackScript)Attack<MissleAttackScript>(gun.gameObject, missile, 0.1f)).ToArray();
		gun.fireRate = 0.2f;
		gun.ClipSize = count;
		gun.attackCooldown = cooldown;
		return gun;
	}

	// The burst missiles: two racks fired together.
	static HoldAttackScript BurstMissiles(GameObject config)
	{
		DoubleBrustAttackScript gun = (DoubleBrustAttackScript)Missiles<DoubleBrustAttackScript>("BrustMissles", config, 4, 10f);
		gun.Attacks2 = Enumerable.Range(0, 4).Select(i => (AttackScript)Attack<MissleAttackScript>(gun.gameObject, gun.Attacks[0].weapon, 0.1f)).ToArray();
		gun.ClipSize = 8;
		gun.ReloadTime = 10f;
		return gun;
	}

	// The mech call: an allied mech (SupportAI) guards the board for a while.
	static HoldAttackScript Mech(GameObject config)
	{
		HoldAttackScript gun = Call<CallMech>("Mech", config, 30f, Supports.Mech());
		CallMech call = (CallMech)gun.Attacks[0];
		call.cooldown = 10f;
		// The balance data's mech damage is its gun's.
		call.weapon = call.Prefab.GetComponent<Creature>().attack[0].weapon;
		return gun;
	}

	// A special that calls in support (the call's Prefab): one call a press, then its cooldown.
	static HoldAttackScript Call<T>(string name, GameObject config, float cooldown, GameObject prefab) where T : AttackScript
	{
		HoldAttackScript gun = Prefabs.Add<HoldAttackScript>(name, config);
		T call = gun.gameObject.AddComponent<T>();
		call.Cooldown = call.MaxCooldown = cooldown;
		call.Prefab = prefab;
		Creature ally = prefab ? prefab.GetComponent<Creature>() : null;
		if (ally)
		{
			// The balance data's damage is the ally's gun's.
			call.weapon = ally.attack[0].weapon;
		}
		gun.Attacks = new AttackScript[] { call };
		gun.ClipSize = 1;
		gun.attackCooldown = cooldown;
		return gun;
	}

	// The artillery: two rows of two bombs across the board, at the side of the player.
	static HoldAttackScript Artillery(GameObject config)
	{
		HoldAttackScript gun = Call<Artillery>("Artillery", config, 30f, null);
		Artillery call = (Artillery)gun.Attacks[0];
		call.Bombers = 4;
		call.CallSound = new KAudioClip();
		call.weapon = Allies.Bomb();
		return gun;
	}

	// The drone call: the drone guards the board for ten seconds.
	static HoldAttackScript Drone(GameObject config)
	{
		HoldAttackScript gun = Call<CallChopper>("Drone", config, 30f, Allies.Drone());
		((CallChopper)gun.Attacks[0]).time = 10f;
		return gun;
	}

	static HoldAttackScript Jeep(GameObject config)
	{
		HoldAttackScript gun = Call<CallSupportJeep>("SupportJeep", config, 30f, Allies.Jeep());
		((CallSupportJeep)gun.Attacks[0]).callSounds = new[] { new KAudioClip() };
		return gun;
	}

	// The support call: two soldiers, one from each side of the player.
	static HoldAttackScript Support(GameObject config)
	{
		HoldAttackScript gun = Call<CallSupport>("Support", config, 30f, Allies.Soldier("SoldierLeft"));
		CallSupport call = (CallSupport)gun.Attacks[0];
		call.Prefab2 = Allies.Soldier("SoldierRight");
		call.callSounds = new[] { new KAudioClip() };
		return gun;
	}

	// The gunship as a special: the first hold makes the paid call (its gems spent).
	static HoldAttackScript Chopper(GameObject config)
	{
		GameObject gunship = Supports.Gunship();
		CallHelicopter call = Wrapped<CallHelicopter>("Chopper", config, Supports.GunshipCost, gunship.GetComponent<Helicopter>().attack.weapon);
		call.Prefab = gunship;
		call.callSound = new AudioClip("Gunship", 1f);
		return call.GetComponent<HoldAttackScript>();
	}

	// The zeppelin as a special: the zeppelin (ZepllinController, in the loadout, hidden until a battle) shows over the
	// first enemy and patrols; the first hold makes the paid airstrike call (its gems spent), which has it drop the
	// airstrike's bomb straight down, once for each plane.
	static HoldAttackScript Zeppelin(GameObject config)
	{
		Granade bomb = Supports.Bomb();
		CallAirstrike call = Wrapped<CallAirstrike>("Zeppelin", config, Supports.AirstrikeCost, bomb);
		ZepllinController zeppelin = Prefabs.Add<ZepllinController>("Zeppelin", call.gameObject);
		Prefabs.Add<MeshRenderer>("Body", zeppelin.gameObject);
		zeppelin.weapon = bomb;
		Supports.Airstrike(call, zeppelin);
		return call.GetComponent<HoldAttackScript>();
	}

	// A special wrapping a paid call, made on the first hold; its ring, an attack with the weapon the balance data sets,
	// follows the call's cooldown.
	static T Wrapped<T>(string name, GameObject config, int cost, Weapon ring) where T : PaidActionScript
	{
		HoldAttackWrapper gun = Prefabs.Add<HoldAttackWrapper>(name, config);
		T call = gun.gameObject.AddComponent<T>();
		call.Currency = cost;
		call.Cooldown = gun.attackCooldown = 30f;
		AttackScript attack = gun.gameObject.AddComponent<AttackScript>();
		attack.weapon = ring;
		gun.Wrapper = call;
		gun.Attacks = new[] { attack };
		gun.ClipSize = 1;
		return call;
	}

	// A homing missile: pushed off, then steered at its target.
	static NormalWeapon Missile()
	{
		NormalWeapon missile = Shot<NormalWeapon>("Missile", 0f);
		missile.GetComponent<AutoDestory>().Seconds = 6f;
		HommingMissle homing = missile.gameObject.AddComponent<HommingMissle>();
		homing.StartForce = 2f;
		homing.Force = 2f;
		homing.MaxVelocity = 4f;
		homing.MaxSteering = 10f;
		return missile;
	}

	static T Attack<T>(GameObject gun, Weapon shot, float cooldown) where T : AttackScript
	{
		T attack = gun.AddComponent<T>();
		attack.weapon = shot;
		attack.Cooldown = attack.MaxCooldown = cooldown;
		return attack;
	}

	// A player's shot: of the good side, reporting itself to the Grader, with a rigidbody and a small trigger; one that
	// hits nothing ends itself (its miss reported) before it leaves the board far behind.
	public static T Shot<T>(string name, float speed) where T : Weapon
	{
		T shot = Projectile<T>(name, speed, 0.5f);
		shot.tag = "PlayerShoot";
		shot.gameObject.AddComponent<ReportShoot>();
		return shot;
	}

	// A shot of the good side: a small trigger on a rigidbody without gravity that ends itself after its seconds.
	internal static T Projectile<T>(string name, float speed, float seconds) where T : Weapon
	{
		T shot = Prefabs.Asset<T>(name);
		shot.Side = Side.Good;
		shot.Speed = speed;
		shot.gameObject.AddComponent<Rigidbody>().useGravity = false;
		SphereCollider collider = shot.gameObject.AddComponent<SphereCollider>();
		collider.radius = 0.05f;
		collider.isTrigger = true;
		shot.gameObject.AddComponent<AutoDestory>().Seconds = seconds;
		return shot;
	}

	static T Crosshair<T>(string name) where T : Crosshair
	{
		T crosshair = Prefabs.Asset<T>(name);
		crosshair.Sprite = Prefabs.Add<UISprite>("Sprite", crosshair.gameObject);
		crosshair.Scaler = crosshair.Sprite.transform;
		crosshair.Speed = 30f;
		return crosshair;
	}

	static Crosshair LaserCrosshair()
	{
		CrosshairLaser crosshair = Crosshair<CrosshairLaser>("LaserCrosshair");
		crosshair.tweens = new UITweener[] { Prefabs.Add<TweenScale>("Pulse", crosshair.gameObject) };
		return crosshair;
	}

	// The missile lock: its ring tweens in when locked and out when not.
	static Crosshair MissileCrosshair()
	{
		CrosshairMissle crosshair = Crosshair<CrosshairMissle>("MissileCrosshair");
		TweenScale ring = Prefabs.Add<TweenScale>("Ring", crosshair.gameObject);
		ring.from = Vector3.one * 2f;
		ring.to = Vector3.one;
		ring.duration = 0.3f;
		ring.enabled = false;
		return crosshair;
	}

	// The HUD's low-HP popup and the enemies' HP bars.
	static void HUD(GameGUI hud)
	{
		Prefabs.Fill(Prefabs.Add<HPPopupGUI>("HPPopup", hud.gameObject), 0);
		EnemyManagerGUI bars = Prefabs.Add<EnemyManagerGUI>("EnemyBars", hud.gameObject);
		bars.BarPrefab = Prefabs.Asset<UISprite>("HPBar");
	}
}
