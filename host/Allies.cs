// The allies the player's special calls bring (host/Weapons.cs puts the calls in the loadouts), as their prefabs held
// them: the drone (CallChopper: ChopperAI flies it out, it floats and fires hitting trails at the enemies it faces), the
// two soldiers (CallSupport: HumanAI walks them along a curve, they shoot what they see, then leave), the jeep
// (CallSupportJeep: JeepAI steers it round the board, its turret fires particle shots and its bumper rams), and the
// artillery's bombs. Each is of the good side with a placeholder body; art stays a blank placeholder. Speeds and
// damages are stand-ins.
using UnityEngine;

public static class Allies
{
	// The drone: a chopper creature with its three flight sounds and a gun that hits what it aims at at once.
	public static GameObject Drone()
	{
		Creature creature = Unit<KChopper>("Drone", 300f);
		ChopperAI ai = creature.gameObject.AddComponent<ChopperAI>();
		creature.gameObject.AddComponent<AudioSource>();
		ai.startFlySound = new AudioClip("DroneStart", 1f);
		ai.flySound = new AudioClip("DroneFly", 1f);
		ai.endflySound = new AudioClip("DroneEnd", 1f);
		TrailWeapon trail = Shot<TrailWeapon>("Trail", 15f, 0f);
		trail.GetComponent<Rigidbody>().isKinematic = true;
		Gun<AttackScript>(creature, trail, 0.5f);
		return creature.gameObject;
	}

	// A soldier: a human with its walk and a rifle fired by its clip's AttackEvent ("Attack1").
	public static GameObject Soldier(string name)
	{
		Human human = Unit<Human>(name, 1f);
		human.gameObject.AddComponent<HumanAI>();
		var controller = new RuntimeAnimatorController();
		human.animator.runtimeAnimatorController = controller;
		var clip = new AnimationClip { length = 0.5f };
		clip.AddEvent(new AnimationEvent { time = 0.3f, functionName = "AttackEvent", intParameter = 1 });
		controller.AddState("Attack1", 1, clip);
		Gun<AttackScriptAnimated>(human, Shot<NormalWeapon>("Rifle", 10f, 300f), 0.5f);
		return human.gameObject;
	}

	// The jeep: driven by forces on its rigidbody, its wheels and turret turned by Jeep, a turret that fires particle
	// shots (which go on through what they hit) and a bumper that hits what it runs into, once in a while.
	public static GameObject Jeep()
	{
		global::Jeep jeep = Unit<global::Jeep>("Jeep", 1f);
		Rigidbody body = jeep.gameObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		JeepAI ai = jeep.gameObject.AddComponent<JeepAI>();
		ai.FowardForce = 2f;
		ai.TorqueForce = 2f;
		ai.SteeringForce = 4f;
		ai.MaxVelocity = 1f;
		jeep.frontWheels = new[] { Prefabs.Child("FrontWheel", jeep.gameObject).transform };
		jeep.backWheels = new[] { Prefabs.Child("BackWheel", jeep.gameObject).transform };
		jeep.Pitcher = Prefabs.Child("Turret", jeep.gameObject).transform;
		jeep.PitcherLookAt = jeep.Pitcher;
		ParticleWeapon shot = Shot<ParticleWeapon>("Flak", 10f, 300f);
		shot.gameObject.AddComponent<ParticleSystem>();
		Gun<AttackScript>(jeep, shot, 0.5f).transform.SetParent(jeep.Pitcher, false);

		TriggerWeapon bumper = Prefabs.Add<TriggerWeapon>("Bumper", jeep.gameObject);
		bumper.Side = Side.Good;
		bumper.Damage = 20f;
		BoxCollider ram = bumper.gameObject.AddComponent<BoxCollider>();
		ram.size = Vector3.one * 0.35f;
		ram.isTrigger = true;
		return jeep.gameObject;
	}

	// The artillery's bomb: flies straight at its spot on the board and blasts the enemies around where it hits.
	public static ArtilleryBomb Bomb()
	{
		ArtilleryBomb bomb = Shot<ArtilleryBomb>("ArtilleryBomb", 1f, 0f);
		AreaOfDamage blast = bomb.gameObject.AddComponent<AreaOfDamage>();
		blast.Damage = 30f;
		blast.Radius = 0.6f;
		return bomb;
	}

	// A unit of the good side: hit points, a body and a placeholder renderer, its creature (no animations but its own).
	// The mech ally (host/Supports.cs) is one too.
	public static T Unit<T>(string name, float speed) where T : Creature
	{
		GameObject go = EngineHost.MakePrefab(new GameObject(name));
		Destroyable dest = go.AddComponent<Destroyable>();
		dest.FullHP = 100f;
		dest.side = Side.Good;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = Vector3.one * 0.3f;
		box.center = Vector3.up * 0.15f;
		Prefabs.Add<MeshRenderer>("Body", go);
		T creature = go.AddComponent<T>();
		creature.dest = dest;
		creature.animator = go.AddComponent<Animator>();
		creature.animatorRoot = go.transform;
		creature.move = go.AddComponent<MovementScript>();
		creature.move.speed = speed;
		creature.hitAnimations = creature.deadAnimations = creature.wakeAnimations = 0;
		return creature;
	}

	// A gun on a muzzle above the unit's feet.
	static T Gun<T>(Creature creature, Weapon shot, float cooldown) where T : AttackScript
	{
		T attack = Prefabs.Add<T>("Muzzle", creature.gameObject);
		attack.transform.localPosition = Vector3.up * 0.25f;
		attack.origin = attack.transform;
		attack.weapon = shot;
		attack.Cooldown = attack.MaxCooldown = cooldown;
		creature.attack.Add(attack);
		return attack;
	}

	// An ally's shot (not the player's: no report to the Grader): a trigger on a rigidbody without gravity that ends itself.
	static T Shot<T>(string name, float damage, float speed) where T : Weapon
	{
		T shot = Weapons.Projectile<T>(name, speed, 3f);
		shot.Damage = damage;
		return shot;
	}
}
