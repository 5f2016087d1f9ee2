// The enemies' prefabs, as the stages' waves hold them: each built from the game's own classes. On the root the
// animator (its controller's clips carry the animation events the code waits for), the hit points (Enemy), the
// Creature subclass, its movement, its AI and its balance (PowerAdjustment: HP and damage from PowerManager by stage
// and difficulty); a body with its collider and placeholder renderer; one child per attack (its AttackScript, origin
// and weapon prefab); every other unset reference filled by the prefab builder. Art stays a blank placeholder.
using System;
using System.Collections.Generic;
using UnityEngine;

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
		{ "GolemBoss", GolemBoss },
		{ "ExplosiveBarrel", s => ExplosiveBarrel() }
	};

	static readonly Dictionary<string, GameObject> built = new Dictionary<string, GameObject>();

	public static IEnumerable<string> Names
	{
		get { return builders.Keys; }
	}

	// Forgets the prefabs of the last world and registers what the creatures load from Resources (their grid-out death).
	public static void Register()
	{
		built.Clear();
		foreach (string path in new[] { "GridOut", "GridOutRed" })
		{
			GridOutEffect grid = Prefabs.Build<GridOutEffect>(path);
			grid.GridOutMaterial = new Material(Shader.Find("Standard"));
			grid.Effect.SetActive(false);
			EngineHost.RegisterResource(path, grid.gameObject);
		}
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

	// The parts every enemy prefab has; the caller adds its attacks and own lines, then Fill.
	class Kit
	{
		public GameObject go;
		public Creature creature;
		public AI ai;
		public Enemy enemy;
		public RuntimeAnimatorController controller;
	}

	static Kit New<TCreature, TAI>(string name, EnemyID id, int stage, float speed = 1f, Type enemy = null, Type adjustment = null)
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
		k.creature.move = k.go.AddComponent<MovementScript>();
		k.creature.move.speed = speed;
		GameObject body = Prefabs.Child("Body", k.go);
		body.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		body.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 0.5f);
		body.AddComponent<MeshRenderer>();
		k.creature.center = Prefabs.Child("center", k.go).transform;
		k.creature.center.localPosition = new Vector3(0f, 0.5f, 0f);
		PowerAdjustment power = (PowerAdjustment)k.go.AddComponent(adjustment ?? typeof(PowerAdjustment));
		power.id = id;
		power.stage = stage;
		power.game = GameID.Robots;
		return k;
	}

	// The builder fills what the kit and the caller left unset.
	static GameObject Done(Kit k)
	{
		foreach (Component c in new Component[] { k.enemy, k.creature, k.ai })
		{
			Prefabs.Fill(c, 0);
		}
		return k.go;
	}

	// An attack: its script on a child at the creature's hand, a weapon prefab; an animated one is fired by its clip's
	// AttackEvent (Creature.AttackEvent) when its trigger "Attack<index>" is set.
	static T Attack<T>(Kit k, int index, Weapon weapon, float damage = 10f) where T : AttackScript
	{
		T attack = Prefabs.Add<T>("Attack" + index, k.go);
		attack.transform.localPosition = new Vector3(0f, 0.6f, 0.4f);
		attack.origin = attack.transform;
		attack.weapon = weapon;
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

	// Goblin and mummy: run to an explosive barrel and set it off (GoblinAI); a hand attack.
	static GameObject Goblin<T>(string name, EnemyID id, int stage) where T : Creature
	{
		Kit k = New<T, GoblinAI>(name, id, stage);
		Attack<AttackScriptAnimated>(k, 1, Bullet());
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
}
