/*
 * A hit collider on part of a larger creature. Awake finds the main creature through MainTarget
 * and, if either reference is missing, fills it from the other. On a hit, the base logic runs
 * without destroying the object. If the part is then dead, it can become a detached physics piece,
 * destroy linked objects, start a grid-out effect and pass a hit to its creature. The hit is then
 * forwarded to the main creature's dest unless that is this component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyBone : Enemy
{
	Creature mainCreature;

	public float explosionForce = 10;
	public bool forwardDamage = true;
	public bool turnToRagdoll;
	
	public void Awake()
	{
		var mt = GetComponent<MainTarget>();
		if (mt)
		{
			mainCreature = mt.MainObject.GetComponent<Creature>();
		}

		if (!mainCreature)
		{
			mainCreature = creature;
		}
		else if (!creature)
		{
			creature = mainCreature;
		}
	}

	public override void OnHit(Weapon weapon, Collision collision, bool destroy = true)
	{
		// Passing false keeps the base handling from destroying this object, since the steps below
		// still use it.
		base.OnHit(weapon, collision, false);
		if (dead)
		{
			if (turnToRagdoll)
			{
				var rigid = GetComponent<Rigidbody>();
				if (rigid)
				{
					rigid.isKinematic = false;
					transform.parent = Chapter.Current.transform;
					gameObject.SetActive(false);
					gameObject.SetActive(true);
					var dir = -transform.forward;
					if (weapon)
					{
						dir = weapon.transform.forward;
					}
					// Forcing at least 0.3 upward before normalising always lifts the piece:
					// (1,0,0) becomes about (0.958,0.287,0).
					dir.y = Mathf.Max(0.3f, dir.y);
					dir.Normalize();
					rigid.AddForce(dir * explosionForce);
				}
			}

			if (destroyOnDeath.Length > 0)
			{
				foreach (var g in destroyOnDeath)
				{
					Destroy(g);
				}
			}

			if (gridOutObject)
			{
				StartCoroutine(GridOut(1, true));
			}
			
			if (creature)
			{
				if (weapon)
				{
					creature.StartCoroutine(creature.Hit(weapon.transform.position, weapon.Damage));
				}
				else
				{
					creature.StartCoroutine(creature.Hit(transform.position, 0));
				}
			}
		}
		// The check on this stops the hit from being forwarded back into the same component.
		if (forwardDamage && mainCreature.dest != this)
		{
			mainCreature.dest.OnHit(weapon, collision);
		}
	}


	public IEnumerator GridOut(float speed = 1, bool sound = true)
	{
		yield return new WaitForSeconds(2);
		GridOutEffect def = (Resources.Load("GridOut") as GameObject).GetComponent<GridOutEffect>();
		var gri = gridOutObject.AddComponent<GridEffectNew>();
		GameObject g = null;
		if (!GameManager.Instance.IsArcade)
		{
			g = def.Effect;
		}
		gri.Reverse = true;
		gri.material = Resources.Load("GridOutMat") as Material;
		// Both durations are divided by speed, so speed 2 halves them.
		gri.GridOutTime = def.GridOutTime * 1  / speed;
		gri.GridInTime = def.GridInTime * 1 / speed;

		if (sound) gri.Sound = def.Sound;
		if (gridOutObject) iTween.Stop(gridOutObject);
		var time = 0f;
		gri.StartGrinIn(ref time);
		
		// The effect prefab is spawned only after the grid animation's total time, and outside
		// arcade mode only.
		yield return new WaitForSeconds(gri.TotalTime());
		
		if (g)
		{
			Instantiate(g, transform.position, Quaternion.identity);
		}

	}
}
