/*
 * A weapon that spends two seconds catching every living enemy of the current chapter, then hits
 * them all. Update freezes each newly seen enemy's animator and AI, enables its non-trigger
 * colliders, and gives it a gravity-free Rigidbody. FixedUpdate makes those bodies bob around
 * local height 0.4. When Start's delay ends it sets boom, which stops both loops. It then adds
 * WeaponForce and EMP, removes each caught enemy's Rigidbody, re-enables the enemy and hits it
 * directly with float.MaxValue Damage, and destroys the weapon.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class GodWeapon : Weapon {
	public HashSet<Enemy> enemies = new HashSet<Enemy>();
	public List<Rigidbody> rigids = new List<Rigidbody>();

	bool boom = false;

	public IEnumerator Start() {
		yield return new WaitForSeconds(2f);

		boom = true;

		rigids.Clear();

		gameObject.AddComponent<WeaponForce>().Force = 5f;
		gameObject.AddComponent<EMP>();

		foreach (var enemy in enemies) {
			var rig = enemy.GetComponent<Rigidbody>();
			Destroy(rig);
			Damage = float.MaxValue;
			enemy.enabled = true;
			enemy.OnHitDirect(this, null);
		}

		Destroy(gameObject);
	}

	public void FixedUpdate() {
		if(boom)
			return;
		foreach (var rig in rigids) {
			if(!rig)
				continue;
			if(rig.transform.localPosition.y < .4f) {
				rig.AddForce(0, 2, 0);
			}
			else {
				rig.AddForce(0, -2, 0);
			}
			Vector3 vel = rig.velocity;
			float yVel = vel.y;
			// Clamps vertical speed to the range -0.5 to 0.5, so an upward speed of 0.8 becomes
			// 0.5 while horizontal speed is untouched.
			vel.y = Mathf.Min(yVel, .5f);
			vel.y = Mathf.Max(vel.y, -.5f);
			rig.velocity = vel;
		}
	}

	public void Update() {
		if(boom)
			return;
		foreach (var enemy in Chapter.Current.Enemies) {
			if(enemy.Alive && !enemies.Contains(enemy)) {
				enemies.Add(enemy);
				enemy.creature.animator.speed = 0;
				enemy.creature.animator.enabled = false;
				enemy.creature.ai.enabled = false;
				var cls = enemy.GetComponentsInChildren<Collider>();
				foreach (var cl in cls) {
					if(!cl.isTrigger) {
						cl.enabled = true;
					}
				}
				var rigid = enemy.gameObject.GetComponent<Rigidbody>();
				if(!rigid) {
					rigid = enemy.gameObject.AddComponent<Rigidbody>();
				}
				rigid.useGravity = false;
				rigids.Add(rigid);
			}
		}
	}
}
