/*
 * Turns a chasing enemy into a flying one. Start registers a chase that speeds up over time and is
 * tied to Run, then registers Morph. Morph spawns the fly ahead, passes on this creature's HP, and
 * removes both objects after set delays. Update calls Tick every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SuicideAI : AI
{
	public Enemy flyPrefab;

	public float time = 0;
	public float attackTime = 1;
	public bool attacked = false;

	public void Start()
	{
		attacked = false;
		ClearAndStop();
		Awake();
		Add(While(Run(), Parallel(Accelerate(), While(creature.Follow(Player.Instance.transform), creature.LookAt(Player.Instance.transform)))), false);
		Add(Morph(), false);
	}

	public IEnumerator Accelerate()
	{
		// Stops once this object is destroyed. Speed grows by 5 per second.
		while (gameObject) {
			creature.move.speed += Time.deltaTime * 5;
			yield return 0;
		}
	}

	public IEnumerator Run()
	{
		// Ends at 0.7 units from the parent origin. For example, (0.5, 0.5, 0) gives 0.5, which is
		// not below 0.49.
		while(transform.localPosition.sqrMagnitude < 0.7f * 0.7f)
			yield return 0;
	}

	public IEnumerator Morph()
	{
		attacked = true;
		var morph = gameObject.AddComponent<Morph>();

		var fly = Extender.InstantiateChild(this, flyPrefab, Chapter.Current.transform, false) as Enemy;

		// The forward offset is converted into the parent's local space to match localPosition.
		fly.transform.localPosition = transform.localPosition + transform.parent.InverseTransformDirection(transform.forward) * 0.5f;
		fly.transform.LookAt(Player.Instance.transform);
		morph.Target = fly.gameObject;
		morph.MorphTime = 0.3f;
		morph.Particle = flyParticle;
		fly.gameObject.AddComponent<FlyToPlayer>();

		Extender.DelayAction(this, 0.3f, () => {
			creature.dest.HP = 0;
		});
		// This runs just after HP is zeroed at 0.3 seconds, which matches MorphTime.
		Extender.DelayAction(this, 0.31f, () => {
			Destroy(gameObject);
		});
		// The HP is copied here, before the delayed action zeroes it.
		fly.HP = creature.dest.HP;
		GameManager.Instance.CurrentLevel.AddEnemy(fly);
		Extender.GlobalDelayAction(this, 2, () => {
			if (fly != null) {
				Destroy(fly.gameObject);
			}
		});
		yield return 0;
	}

	public void Update()
	{
		Tick();
	}
}
