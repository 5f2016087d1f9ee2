// The enemies' prefabs, as the stages' waves hold them: each built from the game's own classes. On the root the
// animator (its controller's clips carry the animation events the code waits for), the hit points (Enemy), the
// Creature subclass, its movement, its AI and its balance (PowerAdjustment: HP and damage from PowerManager by stage
// and difficulty); a body with its collider and placeholder renderer; one child per attack (its AttackScript, origin
// and weapon prefab); every other unset reference filled by the prefab builder. Art stays a blank placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Creatures
{
	// Each enemy's builder, by the name other builders (stages, waves) ask for.
	static readonly Dictionary<string, Func<int, GameObject>> builders = new Dictionary<string, Func<int, GameObject>>
	{
		{ "Goblin", s => Goblin<Goblin>("Goblin", EnemyID.Goblin, s) },
		{ "Mummy", s => Goblin<KMummy>("Mummy", EnemyID.Mummy, s) },
		{ "Spider", s => Turning<KSpider>("Spider", EnemyID.Spider, s, 1) },
		{ "TRex", s => Turning<KTrexBox>("TRex", EnemyID.TRex, s, 2) },
		{ "Golem", s => Done(Golem<GolemAI>("Golem", EnemyID.Golem, s)) },
		{ "GolemBoss", s => Boss(GolemBoss(s)) },
		{ "Ogger", Ogger },
		{ "Gargoyle", s => Gargoyle<GargoyleAI>("Gargoyle", s) },
		{ "GargoyleCrawl", s => Gargoyle<GargoyleCrawlAI>("GargoyleCrawl", s) },
		{ "Gremlin", Gremlin },
		{ "Archer", s => Archer<ArcherAI>("Archer", EnemyID.Archer, s) },
		{ "ArcherBoss", s => Boss(Archer<ArcherBossAI>("ArcherBoss", EnemyID.ArcherBoss, s)) },
		{ "Skeleton", s => Skeleton<KSkeleton, ArcherAI>("Skeleton", EnemyID.Skeleton, s) },
		{ "Cover", s => Skeleton<KSkeleton2, SimpleCoverAI>("Cover", EnemyID.Cover, s) },
		{ "SkeletonMage", s => Skeleton<KSkeletonMage, ArcherAI>("SkeletonMage", EnemyID.SkeletonMage, s) },
		{ "Suicide", Suicide },
		{ "Fly", Fly },
		{ "SphereBot", s => SphereBot("SphereBot", EnemyID.SphereBot, typeof(SphereEnemy), s) },
		{ "EmpBot", s => SphereBot("EmpBot", EnemyID.EmpBot, typeof(SphereEMPEnemy), s) },
		{ "SolidSphereBot", s => Ball<SolidSphereBot, SimpleAI>("SolidSphereBot", EnemyID.SolidSphereBot, s) },
		{ "BilliardBall", s => Ball<BilliardBall, BilliardBallAI>("BilliardBall", EnemyID.BilliardBall, s) },
		{ "Hover", Hover },
		{ "Bomber", s => Steering<AirBomber>("Bomber", EnemyID.Bomber, s) },
		{ "AirFighter", s => Steering<AirFighter>("AirFighter", EnemyID.AirFighter, s) },
		{ "Kamikaze", Kamikaze },
		{ "Vortex", s => Dragon<VortexAI>("Vortex", EnemyID.Vortex, s) },
		{ "Dragon", s => Dragon<DragonAI>("Dragon", EnemyID.Dragon, s) },
		{ "SpaceShip", s => Boss(SpaceShip(s)) },
		{ "SmallMech", s => Mech<SmallMech, SmallMechAI>("SmallMech", EnemyID.SmallMech, s) },
		{ "MechTwin", s => Boss(Mech<MechTwin, MechTwinAI>("MechTwin", EnemyID.MechTwin, s)) },
		{ "MechBoss", s => Boss(MechBoss(s)) },
		{ "Turret", s => Turret<TurretAI>("Turret", EnemyID.Turret, s) },
		{ "TurretBoss", s => Boss(Turret<TurretBossAI>("TurretBoss", EnemyID.TurretBoss, s)) },
		{ "Gladiator", Gladiator },
		{ "GladiatorBoss", s => Boss(GladiatorBoss(s)) },
		{ "RobotGem", RobotGem },
		{ "ExplosiveBarrel", s => ExplosiveBarrel() },
		{ "Pillar", s => Pillar() },
		{ "PitStone", s => PitStone() },
		{ "CoverRock", s => CoverRock() }
	};

	static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

	public static IEnumerable<string> Names
	{
		get { return builders.Keys; }
	}

	// Forgets the prefabs of the last world (the grid effects and materials the creatures load are Effects').
	public static void Register()
	{
		built.Clear();
	}

	// The prefab of the named enemy, with the balance row of the given stage.
	public static GameObject Prefab(string name, int stage = 1)
	{
		string key = name + "@" + stage;
		GameObject prefab;
		if (!built.TryGetValue(key, out prefab) || !prefab)
		{
			prefab = built[key] = builders[name](stage);
		}
		return prefab;
	}

	public static T Prefab<T>(string name, int stage = 1) where T : Component
	{
		return Prefab(name, stage).GetComponent<T>();
	}

	// A boss, as the Grader and the chapters (MechChapter's twins) tell one; a popup shows where it dies (PopupDeath).
	static GameObject Boss(GameObject prefab)
	{
		prefab.GetComponent<Enemy>().enemyType = EnemyType.Boss;
		prefab.AddComponent<PopupDeath>().Prefab = Prefabs.Popup(new GameObject("DeathPopup"));
		return prefab;
	}

	// The parts every enemy prefab has; the caller adds its attacks and own lines, then Done fills the rest.
	internal class Kit
	{
		public GameObject go;
		public Creature creature;
		public AI ai;
		public Enemy enemy;
		public RuntimeAnimatorController controller;
	}

	internal static Kit New<TCreature, TAI>(string name, EnemyID id, int stage, float speed = 1f, Type enemy = null, Type adjustment = null, Type movement = null)
		where TCreature : Creature where TAI : AI
	{
		var k = new Kit { go = EngineHost.MakePrefab(new GameObject(name)), controller = new RuntimeAnimatorController() };
		Animator animator = k.go.AddComponent<Animator>();
		animator.runtimeAnimatorController = k.controller;
		k.enemy = (Enemy)k.go.AddComponent(enemy ?? typeof(Enemy));
		k.enemy.FullHP = 100f;
		k.enemy.side = Side.Bad;
		k.creature = k.go.AddComponent<TCreature>();
		k.ai = k.go.AddComponent<TAI>();
		k.enemy.creature = k.creature;
		k.creature.dest = k.enemy;
		k.creature.ai = k.ai;
		k.creature.animator = animator;
		k.creature.attack = new List<AttackScript>();
		k.creature.move = (MovementScript)k.go.AddComponent(movement ?? typeof(MovementScript));
		k.creature.move.speed = speed;
		GameObject body = Prefabs.Child("Body", k.go);
		body.transform.localPosition = new Vector3(0f, 0.55f, 0f);
		body.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.9f, 0.5f);
		body.AddComponent<MeshRenderer>();
		body.AddComponent<MainTarget>().MainObject = k.go;
		k.creature.center = Prefabs.Child("center", k.go).transform;
		k.creature.center.localPosition = new Vector3(0f, 0.5f, 0f);
		PowerAdjustment power = (PowerAdjustment)k.go.AddComponent(adjustment ?? typeof(PowerAdjustment));
		power.id = id;
		power.stage = stage;
		power.game = GameID.Robots;
		return k;
	}

	// References the prefabs leave empty: what the code finds or sets at run time (the network sync of a networked
	// enemy, the AI's own creature and hole, an optional collision predictor).
	static readonly string[] found = { "networkEnemy", "ship", "turret", "currentHole", "predictor" };

	// The builder fills what the kit and the caller left unset.
	internal static GameObject Done(Kit k)
	{
		foreach (Component c in new Component[] { k.enemy, k.creature, k.ai })
		{
			Prefabs.Fill(c, 0, found);
		}
		return k.go;
	}

	// An attack: its script on a child at the creature's hand, a weapon prefab (its muzzle flash filled by the builder); an
	// animated one is fired by its clip's AttackEvent (Creature.AttackEvent) when its trigger "Attack<index>" is set.
	static T Attack<T>(Kit k, int index, Weapon weapon) where T : AttackScript
	{
		T attack = Prefabs.Add<T>("Attack" + index, k.go);
		attack.transform.localPosition = new Vector3(0f, 0.6f, 0.4f);
		attack.origin = attack.transform;
		attack.weapon = weapon;
		attack.Muzzle = Prefabs.Add<ParticleSystem>("Muzzle", attack.gameObject).gameObject;
		attack.type = (AttackScript.AttackType)(index - 1);
		k.creature.attack.Add(attack);
		AttackScriptAnimated animated = attack as AttackScriptAnimated;
		if (animated)
		{
			animated.AnimationIndex = index;
			Clip(k, "Attack" + index, 1, 0.3f, "AttackEvent", index);
		}
		return attack;
	}

	// A clip of the controller: entered when the parameter takes the value, calling the function at the time.
	static AnimationClip Clip(Kit k, string parameter, int value, float time, string function, int argument = 0)
	{
		var clip = new AnimationClip { length = time + 0.2f };
		clip.AddEvent(new AnimationEvent { time = time, functionName = function, intParameter = argument });
		k.controller.AddState(parameter, value, clip);
		return clip;
	}

	// A clip whose curves raise the animator's float parameters to 1 at its middle and back to 0 at its end: the
	// "Ready" and "ArrowReady" curves that time a shot inside an attack animation.
	static AnimationClip Curves(Kit k, string parameter, int value, float length, params string[] floats)
	{
		var clip = new AnimationClip { length = length };
		foreach (string f in floats)
		{
			clip.SetCurve("", typeof(Animator), f, new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(length / 2f, 1f), new Keyframe(length, 0f)));
		}
		k.controller.AddState(parameter, value, clip);
		return clip;
	}

	// A projectile prefab: a trigger sphere on a rigidbody without gravity, fired at its target (Weapon.Fire gives it
	// Speed * 0.02 / mass units a second).
	static T Projectile<T>(string name, float damage = 10f, float speed = 5f) where T : Weapon
	{
		T weapon = Prefabs.Build<T>(name);
		weapon.Side = Side.Bad;
		weapon.Damage = damage;
		weapon.Speed = speed;
		Rigidbody body = weapon.gameObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.mass = 0.01f;
		SphereCollider sphere = weapon.gameObject.AddComponent<SphereCollider>();
		sphere.radius = 0.1f;
		sphere.isTrigger = true;
		return weapon;
	}

	static NormalWeapon Bullet()
	{
		NormalWeapon bullet = Projectile<NormalWeapon>("Bullet");
		bullet.ExplosionParticle = null;
		return bullet;
	}

	// A laser: drawn from the origin to the target point and hitting the target at once.
	static LaserWeapon Laser()
	{
		LaserWeapon laser = Prefabs.Build<LaserWeapon>("Laser");
		laser.Side = Side.Bad;
		laser.Damage = 10f;
		laser.directWeaponHit = true;
		laser.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		return laser;
	}

	// Goblin and mummy: run to an explosive barrel and set it off (GoblinAI); a hand attack; a laser burns the goblin up
	// (LaserEffect) and leaves a magnetic core where it burst (MagneticForce), which pulls its parts into a spin and blows
	// them apart.
	static GameObject Goblin<T>(string name, EnemyID id, int stage) where T : Creature
	{
		Kit k = New<T, GoblinAI>(name, id, stage);
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		if (k.creature is Goblin)
		{
			LaserEffect laser = k.go.AddComponent<LaserEffect>();
			laser.Effect = MagneticCore();
			laser.BodyParts = Parts();
			Prefabs.Fill(laser, 0);
		}
		GoblinAI ai = (GoblinAI)k.ai;
		ai.run = true;
		Done(k);
		Goblin goblin = k.creature as Goblin;
		if (goblin)
		{
			goblin.Barrels.SetActive(false);
		}
		return k.go;
	}

	// A magnetic core: pulls the rigidbodies tagged "Magnetic" into its spin, then blows them apart with a glowing flash
	// and its own death (Destroyable).
	static GameObject MagneticCore()
	{
		MagneticForce core = Prefabs.Asset<MagneticForce>("MagneticCore");
		core.gameObject.AddComponent<Destroyable>();
		core._glowingExplosion = Prefabs.Popup(new GameObject("GlowingExplosion"));
		return core.gameObject;
	}

	// The parts a creature bursts into (BodyPartsExplosion gives each a rigidbody and a push), tagged for the magnetic core;
	// they last until it blows them apart.
	static BodyPartsExplosion Parts()
	{
		BodyPartsExplosion parts = Prefabs.Asset<BodyPartsExplosion>("Parts");
		parts.ExplosionPoint = parts.transform;
		parts.Force = 100f;
		parts.LiveTime = 5f;
		for (int i = 0; i < 3; i++)
		{
			Prefabs.Add<MeshRenderer>("Part" + i, parts.gameObject).tag = "Magnetic";
		}
		return parts;
	}

	// Creatures that stand, turn to the player and attack (SimpleAI with autoAttack).
	static GameObject Turning<T>(string name, EnemyID id, int stage, int attacks) where T : Creature
	{
		Kit k = New<T, SimpleAI>(name, id, stage);
		for (int i = 1; i <= attacks; i++)
		{
			Attack<AttackScriptAnimated>(k, i, Bullet());
		}
		k.ai.autoAttack = true;
		return Done(k);
	}

	// Golems: fall as a meteor, then wake, attack and sleep as their wave (WaveGolem) allows; the Golem class waits for
	// its clips' AttackAnimation and SleepStarting events.
	static Kit Golem<TAI>(string name, EnemyID id, int stage) where TAI : AI
	{
		Kit k = New<Golem, TAI>(name, id, stage);
		for (int i = 1; i <= 3; i++)
		{
			Attack<AttackScript>(k, i, Bullet());
			Clip(k, "Attack", i, 0.3f, "AttackAnimation", i);
		}
		Clip(k, "Attack", 4, 0.3f, "AttackAnimation", 3);
		Clip(k, "Sleep", 1, 0.2f, "SleepStarting");
		Golem golem = (Golem)k.creature;
		Prefabs.Child("SittingCenter", k.go).transform.localPosition = k.creature.center.localPosition;
		golem.AstroidParticle = Prefabs.Add<ParticleSystem>("AstroidParticle", k.go).gameObject;
		golem.ImpactParticle = EngineHost.MakePrefab(new GameObject("AstroidHole"));
		AstroidHole hole = golem.ImpactParticle.AddComponent<AstroidHole>();
		Prefabs.Fill(hole, 0);
		return k;
	}

	// The golem boss: summons golems (its clip's Summon event) at 70, 50 and 30 % of its HP.
	static GameObject GolemBoss(int stage)
	{
		Kit k = Golem<GolemBossAI>("GolemBoss", EnemyID.GolemBoss, stage);
		((GolemBossAI)k.ai).GolemPrefab = Prefab<Golem>("Golem", stage);
		Clip(k, "Summon", 1, 0.3f, "Summon");
		Clip(k, "Wake", 1, 1f, "WakeUpBoss");
		return Done(k);
	}

	// A barrel that the goblins set off (ExplosivePoint), as a stage holds one: the barrel's hit points on a child.
	static GameObject ExplosiveBarrel()
	{
		ExplosivePoint point = Prefabs.Build<ExplosivePoint>("ExplosiveBarrel");
		point.Radius = 0.5f;
		Barrel barrel = Prefabs.Add<Barrel>("Barrel", point.gameObject);
		barrel.FullHP = 30f;
		barrel.side = Side.Bad;
		barrel.gameObject.AddComponent<BoxCollider>();
		return point.gameObject;
	}

	// The ogre: jumps about the board and attacks; its power attack fans three lasers.
	static GameObject Ogger(int stage)
	{
		Kit k = New<Ogger, OggerAI>("Ogger", EnemyID.Ogger, stage);
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		Attack<AttackScriptAnimated>(k, 2, Bullet());
		Attack<AttackScript>(k, 3, Laser());
		return Done(k);
	}

	// Gargoyles: ride the pit stone up and keep it between themselves and the player (GargoyleAI), or crawl out of the
	// ground and attack (GargoyleCrawlAI); a fire and a claw attack.
	static GameObject Gargoyle<TAI>(string name, int stage) where TAI : AI
	{
		Kit k = New<KGargoyle, TAI>(name, EnemyID.Gargoyle, stage);
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		Attack<AttackScriptAnimated>(k, 2, Bullet());
		GargoyleAI ai = k.ai as GargoyleAI;
		if (ai)
		{
			ai.rockRadius = 0.5f;
		}
		return Done(k);
	}

	// The stone in the gargoyles' pit, as their stage holds it: it sinks and rises with the gargoyle on board.
	static GameObject PitStone()
	{
		global::PitStone stone = Prefabs.Build<global::PitStone>("PitStone");
		stone.gameObject.AddComponent<AudioSource>();
		stone.upHeight = 0.5f;
		stone.isDown = true;
		stone.Stone.gameObject.AddComponent<MeshRenderer>();
		return stone.gameObject;
	}

	// The gremlin: digs a hole, pops out of it, shoots or throws, and hides again (GremlinAI); its clips: "Exit" (the
	// jump into the hole, timed by Ready), "Dig" (the state "dig").
	static GameObject Gremlin(int stage)
	{
		Kit k = New<Gremlin, GremlinAI>("Gremlin", EnemyID.Gremlin, stage);
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		Attack<AttackScript>(k, 2, Bullet());
		Curves(k, "Exit", 1, 0.8f, "Ready");
		Curves(k, "Dig", 1, 0.5f).name = "dig";
		Hole hole = Prefabs.Build<Hole>("Hole");
		hole.side = Side.Neutral;
		hole.FullHP = 1f;
		hole.crackles.AddComponent<MeshRenderer>();
		hole.fadeOut = hole.cracklesFadeOut;
		((GremlinAI)k.ai).holePrefab = hole;
		return Done(k);
	}

	// Archers: take cover behind the stage's rocks (ArcherAI) or slide between them (ArcherBossAI); a volley of three
	// arrows (clip curves ArrowReady, Ready) and a sword power attack along the ground.
	static GameObject Archer<TAI>(string name, EnemyID id, int stage) where TAI : AI
	{
		Kit k = New<KArcher, TAI>(name, id, stage);
		Attack<AttackScript>(k, 1, Bullet());
		Attack<AttackScript>(k, 2, Bullet());
		Curves(k, "Attack", 1, 0.8f, "ArrowReady", "Ready");
		Curves(k, "Attack", 2, 0.8f, "Ready");
		KArcher archer = (KArcher)k.creature;
		archer.Sword = Prefabs.Add<MeshRenderer>("Sword", k.go).gameObject;
		archer.GlitchParticle = Prefabs.Add<ParticleSystem>("GlitchParticle", k.go).gameObject;
		archer.GlitchParticle.AddComponent<TrailRenderer>();
		Cover(k.ai);
		return Done(k);
	}

	static void Cover(AI ai)
	{
		ArcherAI archer = ai as ArcherAI;
		if (archer)
		{
			archer.attackDelay = 1f;
		}
		ArcherBossAI boss = ai as ArcherBossAI;
		if (boss)
		{
			boss.rockRadius = 0.5f;
		}
		SimpleCoverAI cover = ai as SimpleCoverAI;
		if (cover)
		{
			cover.rockRadius = 0.5f;
		}
	}

	// Skeletons: an archer (its bow timed by the clip curve Ready, or Arrow then Ready) and a mage; they take cover.
	static GameObject Skeleton<T, TAI>(string name, EnemyID id, int stage) where T : Creature where TAI : AI
	{
		Kit k = New<T, TAI>(name, id, stage);
		if (k.creature is KSkeletonMage)
		{
			Attack<AttackScriptAnimated>(k, 1, Bullet());
		}
		else
		{
			Attack<AttackScript>(k, 1, Bullet());
			Curves(k, "Attack", 1, 0.8f, "Arrow", "Ready");
		}
		Cover(k.ai);
		return Done(k);
	}

	// A rock of the stage that archers and cover shooters hide behind.
	static GameObject CoverRock()
	{
		Cover cover = Prefabs.Build<global::Cover>("CoverRock");
		cover.Radius = 0.5f;
		cover.gameObject.AddComponent<BoxCollider>();
		return cover.gameObject;
	}

	// The suicide runner: a robot that runs at the player, faster and faster, and turns into a fly (SuicideAI).
	static GameObject Suicide(int stage)
	{
		Kit k = New<Bot, SuicideAI>("Suicide", EnemyID.Suicide, stage, 0.5f);
		Robot(k);
		((SuicideAI)k.ai).flyPrefab = Prefab<Enemy>("Fly", stage);
		return Done(k);
	}

	// A robot (Bot) with its force field, which swells and fades when it dies.
	static void Robot(Kit k)
	{
		Bot bot = (Bot)k.creature;
		bot.AwakeAnimationTime = 0.5f;
		bot.ForceField = Prefabs.Add<MeshRenderer>("ForceField", k.go).gameObject;
	}

	// The fly: flies at the player (FlyToPlayer, added by the runner) and hurts on contact.
	static GameObject Fly(int stage)
	{
		Kit k = New<KFly, AI>("Fly", EnemyID.Fly, stage, 2f);
		Attack<AttackScript>(k, 1, Bullet());
		((KFly)k.creature).Damage = 15f;
		return Done(k);
	}

	// Sphere robots: roll in, open their shell and shoot (moved by their chapter; SimpleAI attacks); shots hurt only an
	// open sphere, the EMP bot only EMP shots.
	static GameObject SphereBot(string name, EnemyID id, Type enemy, int stage)
	{
		Kit k = New<global::SphereBot, SimpleAI>(name, id, stage, 1f, enemy);
		((global::SphereBot)k.creature).AwakeAnimationTime = 0.5f;
		((global::SphereBot)k.creature).ForceField = Prefabs.Add<MeshRenderer>("ForceField", k.go).gameObject;
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		k.ai.autoAttack = true;
		return Done(k);
	}

	// Balls rolled by physics: the solid sphere bot (stands up as a robot when it lies still and shoots) and the
	// billiard ball.
	static GameObject Ball<T, TAI>(string name, EnemyID id, int stage) where T : Creature where TAI : AI
	{
		Kit k = New<T, TAI>(name, id, stage, 1f, typeof(BilliardEnemy));
		k.go.AddComponent<Rigidbody>();
		k.go.AddComponent<SphereCollider>().center = k.creature.center.localPosition;
		SolidSphereBot bot = k.creature as SolidSphereBot;
		if (bot)
		{
			bot.DragPerHits = new[] { 1f, 2f, 4f };
			Attack<AttackScriptAnimated>(k, 1, Bullet());
			k.ai.autoAttack = true;
		}
		return Done(k);
	}

	// A body flying by forces: a rigidbody without gravity.
	static Rigidbody Flying(Kit k)
	{
		Rigidbody body = k.go.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.drag = 1f;
		body.angularDrag = 2f;
		return body;
	}

	static AnimationCurve Rise()
	{
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	}

	// The hover drone: takes one of four slots around the board and fires in volleys (HoverAI).
	static GameObject Hover(int stage)
	{
		Kit k = New<KChopper, HoverAI>("Hover", EnemyID.Hover, stage);
		Flying(k);
		HoverAI ai = (HoverAI)k.ai;
		ai.MaxVelocity = 1f;
		ai.MaxForce = 2f;
		Attack<AttackScriptAnimatedMuzzle>(k, 1, Bullet()).Cache = true;
		return Done(k);
	}

	// Flyers steered by forces: they seek the board, orbit it and turn to strafe the player (SteeringAI).
	static GameObject Steering<T>(string name, EnemyID id, int stage) where T : Creature
	{
		Kit k = New<T, SteeringAI>(name, id, stage);
		Rigidbody body = Flying(k);
		body.mass = 2f;
		body.angularDrag = 3f;
		SteeringAI ai = (SteeringAI)k.ai;
		ai.MaxVelocity = 1f;
		ai.MaxForce = 6f;
		ai.ForwardForce = 1f;
		ai.TorqueForce = 8f;
		ai.ZTorqueForce = 1f;
		Attack<AttackScript>(k, 1, Bullet());
		return Done(k);
	}

	// The kamikaze bomber the mothership launches: itself a weapon, it flies at the player (BomberAI).
	static GameObject Kamikaze(int stage)
	{
		Kit k = New<AirBomber, BomberAI>("Kamikaze", EnemyID.Kamikaze, stage, 1f, null, typeof(KamikazeAdjustment));
		Flying(k).drag = 0f;
		k.go.AddComponent<SphereCollider>().center = k.creature.center.localPosition;
		Weapon weapon = k.go.AddComponent<Weapon>();
		weapon.Side = Side.Bad;
		((BomberAI)k.ai).ForwardForce = 1f;
		return Done(k);
	}

	// Dragons and the vortex: fly up off the board and attack with dashes (DragonAI, VortexAI).
	static GameObject Dragon<TAI>(string name, EnemyID id, int stage) where TAI : AI
	{
		Kit k = New<KDragon, TAI>(name, id, stage);
		((KDragon)k.creature).isVortex = k.ai is VortexAI;
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		Attack<AttackScriptAnimated>(k, 2, Bullet());
		DragonAI dragon = k.ai as DragonAI;
		if (dragon)
		{
			dragon.HeightPointsUp = new List<float> { 1f, 1.2f };
			dragon.HeightPointsDown = new List<float> { 1.2f, 1f };
			dragon.radiuses = new[] { 1.2f, 1.5f };
		}
		VortexAI vortex = k.ai as VortexAI;
		if (vortex)
		{
			vortex.HeightPointsUp = new List<float> { 1f, 1.2f };
			vortex.HeightPointsDown = new List<float> { 1.2f, 1f };
			vortex.radiuses = new[] { 1.2f, 1.5f };
		}
		return Done(k);
	}

	// The mothership: comes out of a portal, hovers over the board, fires from its three turrets (each an enemy of its
	// own) and launches kamikaze bombers from its hangar; below its last hit points it escapes through a portal.
	static GameObject SpaceShip(int stage)
	{
		Kit k = New<FatherShip, FatherShipAI>("SpaceShip", EnemyID.SpaceShip, stage, 1f, null, typeof(SpaceShipAdjustment));
		Flying(k);
		FatherShip ship = (FatherShip)k.creature;
		FatherShipAI ai = (FatherShipAI)k.ai;
		ai.MaxVelocity = 1f;
		ai.MaxForce = 2f;
		ai.bomberPrefab = Prefab<Enemy>("Kamikaze", stage);
		var turrets = new Enemy[3];
		for (int i = 0; i < 3; i++)
		{
			Enemy turret = turrets[i] = Prefabs.Add<Enemy>("Turret" + i, k.go);
			turret.transform.localPosition = new Vector3(i - 1f, 0f, 0.3f);
			turret.creature = ship;
			turret.side = Side.Bad;
			turret.FullHP = 30f;
			turret.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
			Attack<AttackScript>(k, i + 1, Bullet()).origin = Prefabs.Child("Cannon", turret.gameObject).transform;
		}
		ship.Turret = turrets[1];
		ship.LeftTurret = turrets[0];
		ship.RightTurret = turrets[2];
		ship.BombersOrigins = new[] { Prefabs.Child("Hangar0", k.go).transform, Prefabs.Child("Hangar1", k.go).transform };
		ship.BombersOriginsExtra = new[] { Prefabs.Child("Hangar2", k.go).transform };
		PortalParticle portal = Prefabs.Build<PortalParticle>("Portal");
		portal.openCurve = portal.closeCurve = Rise();
		portal.particles = new GameObject[0];
		ship.portalPrefab = ship.portalVRPrefab = portal;
		return Done(k);
	}

	// A shield the mechs raise in front of themselves: stops the player's shots.
	internal static GameObject Shield(string name)
	{
		Shield shield = Prefabs.Build<global::Shield>(name);
		shield.side = Side.Bad;
		shield.FullHP = 1f;
		BoxCollider wall = shield.gameObject.AddComponent<BoxCollider>();
		wall.size = new Vector3(1f, 1f, 0.1f);
		wall.isTrigger = true;
		shield.gridOut = null;
		shield.tweener = null;
		return shield.gameObject;
	}

	// Mechs: land as a meteor, walk by forces to their slot, shoot the player from their turret top and shield
	// themselves; lasers shoot down the player's grenades. The small mech flies (HoverAI) once its legs are gone; twin
	// mechs fly up together to fire a spinning laser.
	static GameObject Mech<T, TAI>(string name, EnemyID id, int stage) where T : SmallMech where TAI : AI
	{
		Kit k = New<T, TAI>(name, id, stage);
		Rigidbody body = Flying(k);
		body.drag = 3f;
		body.angularDrag = 4f;
		SmallMech mech = (SmallMech)k.creature;
		mech.TopLookAt = Prefabs.Child("TopLookAt", (mech.Top = Prefabs.Child("Top", k.go).transform).gameObject).transform;
		mech.Top.localPosition = new Vector3(0f, 0.8f, 0f);
		mech.AstroidParticle = Prefabs.Add<ParticleSystem>("AstroidParticle", k.go).gameObject;
		mech.LeftArm = Part("LeftArm", mech.Top, new Vector3(-0.35f, 0f, 0f), Vector3.one * 0.3f);
		mech.RightArm = Part("RightArm", mech.Top, new Vector3(0.35f, 0f, 0f), Vector3.one * 0.3f);
		AttackScriptBrustAnimatedMuzzleManual guns = Attack<AttackScriptBrustAnimatedMuzzleManual>(k, 1, Bullet());
		guns.transform.SetParent(mech.TopLookAt, false);
		guns.TrueOrigins = new[] { Prefabs.Child("Muzzle", mech.LeftArm.gameObject).transform, Prefabs.Child("Muzzle", mech.RightArm.gameObject).transform };
		for (int i = 2; i <= 3; i++)
		{
			Attack<AttackScript>(k, i, Bullet()).transform.SetParent(mech.TopLookAt, false);
		}
		k.ai.shieldPrefab = Shield("MechShield");
		k.ai.thrusters = new[] { Prefabs.Child("Thruster0", k.go), Prefabs.Child("Thruster1", k.go) };
		SmallMechAI small = k.ai as SmallMechAI;
		if (small)
		{
			small.FowardForce = 3f;
			small.TorqueForce = 8f;
			small.SteeringForce = 5f;
			small.MaxVelocity = 0.8f;
			HoverAI hover = k.go.AddComponent<HoverAI>();
			hover.enabled = false;
			hover.MaxVelocity = 1f;
			hover.MaxForce = 2f;
			small.hoverAI = hover;
			small.Legs = Part("Legs", k.go.transform, new Vector3(0f, 0.3f, 0f), new Vector3(0.5f, 0.4f, 0.5f));
		}
		MechTwinAI twin = k.ai as MechTwinAI;
		if (twin)
		{
			twin.forwardForce = 3f;
			twin.torqueForce = 8f;
			twin.steeringForce = 5f;
			twin.maxVelocity = 0.8f;
		}
		Done(k);
		k.ai.Thruster.SetActive(false);
		foreach (GameObject thruster in k.ai.thrusters)
		{
			thruster.SetActive(false);
		}
		return k.go;
	}

	// A part of a mech that can be shot off: hit points of its own and a collider.
	static Destroyable Part(string name, Transform parent, Vector3 at, Vector3 size)
	{
		Destroyable part = Prefabs.Add<Destroyable>(name, parent.gameObject);
		part.transform.localPosition = at;
		part.side = Side.Bad;
		part.FullHP = 50f;
		part.gameObject.AddComponent<BoxCollider>().size = size;
		return part;
	}

	// The mech boss: an earthquake behind a shield until it is hit (its looping clip's EarthquakeEvent), a charged big
	// shot and its normal attack (MechBossAI).
	static GameObject MechBoss(int stage)
	{
		Kit k = New<global::MechBoss, MechBossAI>("MechBoss", EnemyID.MechBoss, stage);
		Flying(k).drag = 5f;
		global::MechBoss boss = (global::MechBoss)k.creature;
		boss._awakeAnimationTime = 0.5f;
		AttackScriptSplit big = Attack<AttackScriptSplit>(k, 1, Bullet());
		big.TrueOrigins = new[] { big.transform };
		big.Bullets = 1;
		Attack<AttackScriptAnimated>(k, 2, Bullet());
		Clip(k, "Attack1", 1, 0.5f, "AttackEvent", 1).AddEvent(new AnimationEvent { time = 0.2f, functionName = "ChargeShotEvent", intParameter = 1 });
		var quake = new AnimationClip { length = 1f, wrapMode = WrapMode.Loop };
		quake.AddEvent(new AnimationEvent { time = 0.5f, functionName = "EarthquakeEvent", intParameter = 1 });
		k.controller.AddState("Earthquake", 1, quake);
		GameObject shield = Shield("MechBossShield");
		ShieldGenerator generator = shield.AddComponent<ShieldGenerator>();
		Prefabs.Fill(generator, 0);
		generator.curve = generator.curveRotation = Rise();
		var controller = new RuntimeAnimatorController();
		var raise = new AnimationClip { length = 0.5f };
		raise.AddEvent(new AnimationEvent { time = 0f, functionName = "StartParticle" });
		controller.AddState("", 0, raise);
		shield.AddComponent<Animator>().runtimeAnimatorController = controller;
		boss.shieldPrefab = shield;
		k.go.AddComponent<SlowMotionDeath>();
		return Done(k);
	}

	// Turrets: turn their cannon to the player and fire; with other turrets about they hide in turn (TurretAI); the boss
	// alternates laser and missiles and, below 80, 60 and 40 per cent of its hit points, hides and summons a backup wave of
	// two turrets, waking when they are dead (TurretBossAI).
	static GameObject Turret<TAI>(string name, EnemyID id, int stage) where TAI : TurretAI
	{
		Kit k = New<global::Turret, TAI>(name, id, stage);
		global::Turret turret = (global::Turret)k.creature;
		turret.IsBoss = typeof(TAI) == typeof(TurretBossAI);
		turret.CannonLookAt = Prefabs.Child("Cannon", k.go).transform;
		turret.CannonLookAt.localPosition = k.creature.center.localPosition;
		AttackScriptBrustAnimatedMuzzle cannon = Attack<AttackScriptBrustAnimatedMuzzle>(k, 1, turret.IsBoss ? (Weapon)Laser() : Bullet());
		cannon.transform.SetParent(turret.CannonLookAt, false);
		cannon.TrueOrigins = new[] { Prefabs.Child("Barrel0", cannon.gameObject).transform, Prefabs.Child("Barrel1", cannon.gameObject).transform };
		cannon.Cache = true;
		Attack<AttackScript>(k, 2, Bullet()).transform.SetParent(turret.CannonLookAt, false);
		((TurretAI)k.ai).CanHide = !turret.IsBoss;
		if (turret.IsBoss)
		{
			TurretWave backup = Chapters.Wave<TurretWave>(Prefab("Turret", stage), 0.5f, 0.8f, 0.5f, 1f);
			((TurretBossAI)k.ai).BackupWaves = new[] { backup, backup, backup };
		}
		return Done(k);
	}

	// Gladiators: hide behind the pillars of their chapter, peek out to attack, run between pillars, fly up and strike
	// (GladiatorAI); a death without a weapon's hit makes a ragdoll of them (RagdollEffect).
	static GameObject Gladiator(int stage)
	{
		Kit k = New<global::Gladiator, GladiatorAI>("Gladiator", EnemyID.Gladiator, stage, 1f, null, typeof(GladiatorAdjustment));
		global::Gladiator gladiator = (global::Gladiator)k.creature;
		gladiator.ShortFlightCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		gladiator.ThrustersParticles = Prefabs.Add<ParticleSystem>("ThrustersParticles", k.go).gameObject;
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		GladiatorAI ai = (GladiatorAI)k.ai;
		ai._canFlyUp = true;
		RagdollEffect ragdoll = k.go.AddComponent<RagdollEffect>();
		ragdoll.RigidTime = 1f;
		Prefabs.Fill(ragdoll, 0);
		return Done(k);
	}

	// A pillar of the gladiators' chapter, with the hiding and attack radiuses of its two slots; it falls down into place
	// (FalldownEffect).
	static GameObject Pillar()
	{
		Pillar pillar = Prefabs.Build<global::Pillar>("Pillar");
		FalldownEffect fall = pillar.gameObject.AddComponent<FalldownEffect>();
		fall.curve = Rise();
		fall.time = 1f;
		Prefabs.Fill(fall, 0);
		pillar.Radiuses = new[] { 0.4f, 0.5f };
		pillar.AttackRadiuses = new[] { 0.6f, 0.7f };
		pillar.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.3f, 1f, 0.3f);
		return pillar.gameObject;
	}

	// The gladiator boss: hovers and wanders by forces, fires, rams the player, and teleports away when hit
	// (GladiatorBossAI).
	static GameObject GladiatorBoss(int stage)
	{
		Kit k = New<global::GladiatorBoss, GladiatorBossAI>("GladiatorBoss", EnemyID.GladiatorBoss, stage, 1f, null, typeof(GladiatorAdjustment));
		GladiatorBossAI ai = (GladiatorBossAI)k.ai;
		ai.rigid = Flying(k);
		ai.boostParticles = new ParticleSystem[0];
		Prefabs.Add<PShadow>("Shadow", k.go);
		Attack<AttackScriptAnimated>(k, 1, Bullet());
		k.go.AddComponent<SlowMotionDeath>();
		return Done(k);
	}

	// The gem robot: circles the board carrying gems, drops them when hit and runs away after enough hits (RobotGemAI).
	static GameObject RobotGem(int stage)
	{
		Kit k = New<Bot, RobotGemAI>("RobotGem", EnemyID.RobotGem, stage, 0.5f, null, null, typeof(WalkingSim.Components.PhysicalMovement));
		Robot(k);
		((RobotGemAI)k.ai).radius = 1f;
		GemDropper gems = k.go.AddComponent<GemDropper>();
		gems.ByHits = 3;
		Prefabs.Fill(gems, 0);
		return Done(k);
	}
}
