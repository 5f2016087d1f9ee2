// The player's support units and the battle's pickups, as the main scene and the stages held them: the battle HUD's
// forces panel (ForcesGUI) with the paid calls its buttons send (CallHelicopter, CallSquad, CallTanks, CallAirstrike:
// gems for a gunship, a squad, two tanks or an airstrike) and the allies they bring; the mech the mech call brings
// (SupportAI); each chapter's spawn manager that floats power-up bubbles (health, freeze, HP drain) over the board and
// the main scene's drop manager that drops health bubbles in the campaign's stages (both collect what is left on a
// win); the gem hints; the prize wheel window. Art stays a blank placeholder.
using System.Linq;
using UnityEngine;

public static class Supports
{
	public const int SquadCost = 100, TanksCost = 200, GunshipCost = 300, AirstrikeCost = 150;

	public static void Register()
	{
		WheelGUI wheel = Prefabs.Build<WheelGUI>("WheelGUI");
		wheel.gameObject.AddComponent<AudioSource>();
		wheel.WheelSides = 6;
		wheel.Speed = 720f;
		wheel.minRounds = 1;
		wheel.maxRounds = 3;
		wheel.Rewards = new[] { 5, 10, 20, 50, 100, 200 };
		wheel.RewardsLabels = wheel.Rewards.Select(r => Prefabs.Add<UILabel>("Reward" + r, wheel.Wheel.gameObject)).ToArray();
		EngineHost.RegisterResource("GUI/Tablet/WheelGUI", wheel);

		// Each chapter's stage floats its power-ups over the board while it lasts.
		Spawnable[] powerUps = new[] { Spawn(HealthBubble(), 3f, 100), Spawn(Bubble(Freeze()), 8f, 30), Spawn(Bubble(Drain()), 8f, 30) }.Concat(Props.Spawns()).ToArray();
		foreach (var chapter in Weapons.ChapterPrefabs())
		{
			chapter.prefab.gameObject.AddComponent<SpawnManager>().Spawns = powerUps;
		}
	}

	public static void AddTo(GameManager game, GUIManager gui)
	{
		Forces(gui.GameGUINormal);
		Forces(gui.GameGUIVR);
		// The gem hints over the GUI, which show a gain ("+N") or a spend of gems for a few seconds; they block no input.
		foreach (bool up in new[] { true, false })
		{
			GemHintGUI hint = Prefabs.Add<GemHintGUI>(up ? "GemHintUp" : "GemHintDown", gui.GuiParent);
			hint.gameObject.AddComponent<InOutWindowGUI>().SwitchBlock = false;
			hint.Up = up;
			hint.GemLabel = Prefabs.Add<UILabel>("Gems", hint.gameObject);
		}

		DropManager drops = game.gameObject.AddComponent<DropManager>();
		drops.gameManager = game;
		Bubble drop = HealthBubble();
		for (int stage = 1; stage <= Stages.Count; stage++)
		{
			drops.Add(drop.gameObject, stage, 1);
			DropRule rule = drops.GetLevel(stage, 1).Drops[0].Rule;
			rule.Amount = 2;
			rule.DelayMin = 5f;
			rule.DelayMax = 10f;
			rule.RadiusMin = 1.5f;
			rule.RadiusMax = 2.5f;
		}
	}

	// The forces panel and its paid calls, one button each.
	static void Forces(GameGUI hud)
	{
		ForcesGUI forces = Prefabs.Add<ForcesGUI>("Forces", hud.gameObject);
		Prefabs.Fill(forces, 0);
		CallSquad squad = Call<CallSquad>("Squad", forces, SquadCost, 10f);
		squad.Prefab = Squad();
		CallTanks tanks = Call<CallTanks>("Tanks", forces, TanksCost, 20f);
		tanks.Prefab = Tank();
		CallHelicopter gunship = Call<CallHelicopter>("Gunship", forces, GunshipCost, 30f);
		gunship.Prefab = Gunship();
		gunship.callSound = new AudioClip("Gunship", 1f);
		Airstrike(Call<CallAirstrike>("Airstrike", forces, AirstrikeCost, 20f), Bomb());
	}

	// An airstrike: its two planes pass over the board's centre, where they drop their bombs (the weapon's Create).
	public static void Airstrike(CallAirstrike airstrike, Weapon weapon)
	{
		airstrike.callSound = new AudioClip("Airstrike", 1f);
		airstrike.planePrefab = EngineHost.MakePrefab(new GameObject("Plane"));
		airstrike.plane2Prefab = EngineHost.MakePrefab(new GameObject("Plane2"));
		airstrike.planePrefab.transform.position = airstrike.plane2Prefab.transform.position = Vector3.up * 2f;
		airstrike.weapon = weapon;
	}

	static T Call<T>(string name, ForcesGUI forces, int cost, float cooldown) where T : PaidActionScript
	{
		T call = Prefabs.Add<T>(name, forces.gameObject);
		call.Currency = cost;
		call.Cooldown = cooldown;
		return call;
	}

	// The mech ally (CallMech), with the game's ally creature (which answers the AI's Ready): good side, no animations,
	// one gun; it runs to its post, guards it with a countdown, shoots the enemies it sees, then leaves.
	public static GameObject Mech()
	{
		Creature creature = Allies.Unit<KChopper>("SupportMech", 1f);
		creature.dest.FullHP = 150f;
		creature.attack.Add(Gun(creature.gameObject, 10f, 0.5f));
		creature.gameObject.AddComponent<SupportAI>().textMesh = Prefabs.Add<TextMesh>("Countdown", creature.gameObject);
		return creature.gameObject;
	}

	// The squad (CallSquad): runs in, lies down and fires at the enemies for a while.
	static GameObject Squad()
	{
		Solider soldier = Unit<Solider>("Squad");
		soldier.Turrent = soldier.transform;
		soldier.animator = soldier.gameObject.AddComponent<Animator>();
		soldier.move = soldier.gameObject.AddComponent<MovementScript>();
		soldier.move.speed = 1f;
		soldier.attack = Gun(soldier.gameObject, 10f, 0.5f);
		return soldier.gameObject;
	}

	// The tanks (CallTanks): drive to the board and fire their turrets.
	static GameObject Tank()
	{
		Tank tank = Unit<Tank>("Tank");
		tank.Turrent = Prefabs.Child("Turret", tank.gameObject).transform;
		tank.move = tank.gameObject.AddComponent<MovementScript>();
		tank.move.speed = 1f;
		tank.attack = Gun(tank.Turrent.gameObject, 20f, 1f);
		return tank.gameObject;
	}

	// The gunship (CallHelicopter): hovers over the board, fires twice at it and flies away.
	public static GameObject Gunship()
	{
		Helicopter gunship = Unit<Helicopter>("Gunship");
		gunship.gameObject.AddComponent<Animation>();
		gunship.attack = Gun(gunship.gameObject, 30f, 1f);
		gunship.attack.origin.localPosition = new Vector3(0f, 1.2f, -1.5f);
		return gunship.gameObject;
	}

	static T Unit<T>(string name) where T : Destroyable
	{
		T unit = Prefabs.Asset<T>(name);
		unit.FullHP = 100f;
		unit.side = Side.Good;
		unit.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
		Prefabs.Add<MeshRenderer>("Body", unit.gameObject);
		return unit;
	}

	// A gun firing from a muzzle above its owner's feet.
	static AttackScript Gun(GameObject owner, float damage, float cooldown)
	{
		AttackScript attack = owner.AddComponent<AttackScript>();
		attack.weapon = Bullet(damage, 300f);
		attack.Cooldown = attack.MaxCooldown = cooldown;
		attack.origin = Prefabs.Child("Muzzle", owner).transform;
		attack.origin.localPosition = Vector3.up * 0.25f;
		return attack;
	}

	// An ally's shot (not the player's: no report to the Grader).
	static NormalWeapon Bullet(float damage, float speed)
	{
		NormalWeapon bullet = Prefabs.Asset<NormalWeapon>("AllyBullet");
		bullet.Side = Side.Good;
		bullet.Damage = damage;
		bullet.Speed = speed;
		bullet.gameObject.AddComponent<Rigidbody>().useGravity = false;
		bullet.gameObject.AddComponent<SphereCollider>().radius = 0.05f;
		bullet.gameObject.AddComponent<AutoDestory>().Seconds = 3f;
		return bullet;
	}

	// The airstrike's bomb: falls with gravity and damages the enemies around where it lands.
	public static Granade Bomb()
	{
		Granade bomb = Prefabs.Asset<Granade>("Bomb");
		bomb.Side = Side.Good;
		bomb.Damage = 1f;
		bomb.AreaDamage = 40f;
		bomb.MinDistance = bomb.MaxDistance = 1f;
		bomb.Speed = 100f;
		bomb.gameObject.AddComponent<Rigidbody>();
		bomb.gameObject.AddComponent<SphereCollider>().radius = 0.1f;
		bomb.gameObject.AddComponent<AutoDestory>().Seconds = 5f;
		return bomb;
	}

	// A power-up the spawn manager floats over the board now and then, away from its centre, in any stage.
	static Spawnable Spawn(Bubble bubble, float delay, int chance)
	{
		Spawnable spawn = bubble.gameObject.AddComponent<Spawnable>();
		spawn.MinLevel = spawn.MaxLevel = -1;
		spawn.StartDelay = delay;
		spawn.MaxDelay = delay * 2f;
		spawn.Delay = 10f;
		spawn.MaxSpawns = 2;
		spawn.RandomSpawn = chance < 100;
		spawn.Chance = chance;
		spawn.Min = new Vector3(-1f, 0f, -1f);
		spawn.Max = new Vector3(1f, 0f, 1f);
		spawn.FarFromCenter = 0.6f;
		return spawn;
	}

	// A bubble floating over the board with a health pickup inside: shooting it lets the pickup out to the player.
	public static Bubble HealthBubble()
	{
		Health health = Prefabs.Asset<Health>("Health");
		health.HP = 25;
		return Bubble(health);
	}

	// A bubble holding a pickup.
	public static Bubble Bubble(Pickable pickable)
	{
		Bubble bubble = Prefabs.Asset<Bubble>(pickable.name + "Bubble");
		bubble.FullHP = 10f;
		bubble.side = Side.Neutral;
		SphereCollider ball = bubble.gameObject.AddComponent<SphereCollider>();
		ball.radius = 0.12f;
		ball.center = Vector3.up * 0.3f;
		GameObject body = Prefabs.Child("Body", bubble.gameObject);
		body.AddComponent<MeshRenderer>();
		bubble.gameObject.AddComponent<DestroyOnDeath>().Target = body;
		pickable.transform.SetParent(bubble.transform, false);
		pickable.transform.localPosition = Vector3.up * 0.3f;
		bubble.pickable = pickable;
		bubble.gameObject.AddComponent<AutoDestory>().Seconds = 20f;
		return bubble;
	}

	// The freeze power-up: everything but the player stands still for five seconds.
	static Special Freeze()
	{
		Special special = Prefabs.Asset<Special>("Freeze");
		special.Ability = Prefabs.Asset<Freeze>("FreezeAbility");
		special.Ability.gameObject.AddComponent<AudioSource>();
		return special;
	}

	// The drain power-up: the wave's hit points run down over four seconds.
	public static Special Drain()
	{
		Special special = Prefabs.Asset<Special>("Drain");
		SpecialAbillity drain = Prefabs.Asset<SpecialAbillity>("DrainAbility");
		drain.Damage = 0.5f;
		drain.StopTime = 4f;
		drain.Prefab = EngineHost.MakePrefab(new GameObject("DrainEffect"));
		special.Ability = drain;
		return special;
	}
}
