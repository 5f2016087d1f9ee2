// The stage props that each chapter's spawn manager (host/Supports.cs) puts on the board now and then, as their prefabs
// held them: the breakables (a chest that may hold a gun that shoots at the player, a pumpkin holding gems, a poison
// flask that poisons the wave, a rock that never breaks) and the bubbles of the other pickups (a skull that costs hit
// points and time, a grenade, an explosive that blasts the stage, a magic that drains the wave); and the turret chapter's
// surprise box. Which stage has them (the fifth), their delays and numbers are stand-ins; art stays a blank placeholder.
using System.Linq;
using UnityEngine;

public static class Props
{
	public static Spawnable[] Spawns()
	{
		return new[] { Spawn(Chest(), 10f), Spawn(Pumpkin(), 15f), Spawn(Poison(), 20f), Spawn(Rock(), 5f) }.Concat(Bubbles()).ToArray();
	}

	// Once in a stage-5 chapter, somewhere on the board's far half.
	static Spawnable Spawn(Component prop, float delay)
	{
		Spawnable spawn = prop.gameObject.AddComponent<Spawnable>();
		spawn.MinLevel = spawn.MaxLevel = 5;
		spawn.StartDelay = spawn.MaxDelay = delay;
		spawn.MaxSpawns = 1;
		spawn.Min = new Vector3(-1f, 0f, 0.6f);
		spawn.Max = new Vector3(1f, 0f, 1f);
		return spawn;
	}

	// A breakable of the neutral side on the board, with its collider and placeholder body.
	static T Breakable<T>(string name, float hp) where T : Breakable
	{
		T prop = Prefabs.Asset<T>(name);
		prop.FullHP = hp;
		prop.side = Side.Neutral;
		BoxCollider box = prop.gameObject.AddComponent<BoxCollider>();
		box.size = Vector3.one * 0.25f;
		box.center = Vector3.up * 0.125f;
		return prop;
	}

	// A rock that takes the shots at it and never breaks.
	static Unbreakable Rock()
	{
		Unbreakable rock = Breakable<Unbreakable>("Rock", 100f);
		Prefabs.Add<MeshRenderer>("Body", rock.gameObject);
		return rock;
	}

	// The chest: opens after three hits (its "open" clip), and may hold a gun that fires at the player as it opens.
	static Chest Chest()
	{
		Chest chest = Breakable<Chest>("Chest", 3f);
		chest.gameObject.AddComponent<Animation>();
		Prefabs.Add<MeshRenderer>("Body", chest.gameObject);
		HandWeapon gun = Prefabs.Add<HandWeapon>("Gun", chest.gameObject);
		gun.transform.localPosition = Vector3.up * 0.2f;
		gun.gameObject.AddComponent<Animation>();
		gun.gameObject.AddComponent<AudioSource>();
		gun.Speed = 100f;
		gun.Particle = EngineHost.MakePrefab(new GameObject("Muzzle"));
		gun.Particle.AddComponent<ParticleSystem>();
		NormalWeapon bullet = Prefabs.Asset<NormalWeapon>("ChestBullet");
		bullet.Side = Side.Bad;
		bullet.Damage = 10f;
		bullet.gameObject.AddComponent<Rigidbody>().useGravity = false;
		SphereCollider ball = bullet.gameObject.AddComponent<SphereCollider>();
		ball.radius = 0.05f;
		ball.isTrigger = true;
		bullet.gameObject.AddComponent<AutoDestory>().Seconds = 3f;
		gun.Bullet = bullet.gameObject;
		chest.Penalty = gun;
		return chest;
	}

	// The model a pumpkin or flask breaks into: a whole body and two pieces let loose when it breaks.
	static BreakableObject Model(Breakable prop)
	{
		BreakableObject model = Prefabs.Add<BreakableObject>("Model", prop.gameObject);
		model.gameObject.AddComponent<MeshRenderer>();
		for (int i = 0; i < 2; i++)
		{
			GameObject piece = Prefabs.Child("Piece" + i, model.gameObject);
			piece.AddComponent<Rigidbody>().isKinematic = true;
			piece.SetActive(false);
		}
		return model;
	}

	// The pumpkin: breaks into pieces and leaves a gem or a big gem, which collects itself.
	static Pumpkin Pumpkin()
	{
		Pumpkin pumpkin = Breakable<Pumpkin>("Pumpkin", 20f);
		pumpkin.Breakable = Model(pumpkin);
		pumpkin.Spawns = new[] { Gem("PumpkinGem", 20), Gem("PumpkinBigGem", 50) };
		return pumpkin;
	}

	static GameObject Gem(string name, int currency)
	{
		Coin gem = Prefabs.Asset<Coin>(name);
		gem.objTransform = gem.transform;
		gem.Currency = currency;
		return gem.gameObject;
	}

	// The poison flask: breaks with an announcement, then the wave loses hit points four times.
	static Poision Poison()
	{
		Poision flask = Breakable<Poision>("Poison", 10f);
		flask.Breakable = Model(flask);
		flask.PoisionAnnounce = new AudioClip("Poison", 1f);
		return flask;
	}

	// The turret chapter's surprise box (TurretChapter puts it at the centre): shootable a second after it lands, it grids
	// out after seven seconds unless shot first.
	public static SupriseBox SurpriseBox()
	{
		SupriseBox box = Prefabs.Asset<SupriseBox>("SupriseBox");
		box.FullHP = 20f;
		box.side = Side.Neutral;
		box.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.25f;
		Prefabs.Add<MeshRenderer>("Body", box.gameObject);
		box.gridOut = box.gameObject.AddComponent<GridEffectNew>();
		box.gridOut.enabled = false;
		box.destroyParticle = EngineHost.MakePrefab(new GameObject("BoxPuff"));
		box.destroyParticle.AddComponent<ParticleSystem>();
		return box;
	}

	// The pickups in bubbles: a skull that costs 10 hit points and 5 seconds, a grenade (its spark), an explosive that blasts
	// the stage's destroyables within 3 units for 100, a magic that drains the wave (as the drain power-up does).
	static Spawnable[] Bubbles()
	{
		Skull skull = Prefabs.Asset<Skull>("Skull");
		skull.DamagePenalty = 10f;
		skull.TimePenalty = 5f;
		GranadeItem grenade = Prefabs.Asset<GranadeItem>("Granade");
		grenade.CollectParticle = EngineHost.MakePrefab(new GameObject("GranadeSpark"));
		grenade.CollectParticle.AddComponent<ParticleSystem>();
		Explosive explosive = Prefabs.Asset<Explosive>("Explosive");
		explosive.Damage = 100f;
		explosive.MaxDistance = 3f;
		MagicSpawn magic = Prefabs.Asset<MagicSpawn>("Magic");
		magic.MagicPrefab = Supports.Drain().Ability;
		// Only one magic on the board at a time.
		Spawnable once = Spawn(Supports.Bubble(magic), 30f);
		once.tag = "Magic";
		return new[] { Spawn(Supports.Bubble(skull), 12f), Spawn(Supports.Bubble(grenade), 18f), Spawn(Supports.Bubble(explosive), 25f), once };
	}
}
