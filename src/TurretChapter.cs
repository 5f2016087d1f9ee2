/*
 * Runs turret waves: it spawns each entry after its delay, then loops until no enemies are alive
 * and the extra lives are used up, spending one life to refill a dead slot. InternalSpawn builds
 * the slot array on a wave's first spawn and fixes a direction from the player toward the board.
 * Surprise boxes go to the local origin, while AI enemies are placed on an arc at TargetRadius
 * around that direction.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TurretChapter : Chapter {
	Enemy[] enemies;

	public override IEnumerator MainWaveLogic(Wave w) {
		var wave = w as TurretWave;
		var extraLives = wave.ExtraLives;

		// Cleared so the next InternalSpawn rebuilds the slot array at this wave's spawn count.
		enemies = null;

		int i = 0;
		for (; i < w.Spawns.Count; i++) {
			yield return new WaitForSeconds(w.Spawns[i].Delay);
			Spawn(w, i);
		}

		int lastUsedIndex = 0;
		while (EnemiesAlive() > 0 || extraLives > 0) {
			if (extraLives > 0) {
				for (int j = 0; j < enemies.Length; j++) {
					var enemy = enemies[j];
					if ((enemy == null || enemy.dead)) {
						// The slot at lastUsedIndex is preferred when it is also dead, so refills
						// rotate. For example, with three slots, lastUsedIndex 0 and slot 0 alive,
						// a dead slot 1 is refilled and lastUsedIndex becomes 2.
						if (enemies[lastUsedIndex] == null || enemies[lastUsedIndex].dead) {
							j = lastUsedIndex;
						}
						extraLives--;
						if (enemies.Length == 1) {
							yield return new WaitForSeconds(w.Spawns[0].Delay);
							Spawn(w, j);
						} else {
							yield return new WaitForSeconds(w.Spawns[1].Delay);
							Spawn(w, j);
						}
						lastUsedIndex = (j + 1) % enemies.Length;
						break;
					}
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public override GameObject InternalSpawn(Wave w, int entityIndex) {
		if (enemies == null) {
			randDir = Extender.ZeroY(transform.parent.InverseTransformVector(Board.Current.transform.position - Player.Instance.transform.position)).normalized;
			enemies = new Enemy[w.Spawns.Count];
		}
		
		GameObject res = base.InternalSpawn(w, entityIndex);

		if (res.GetComponent<SupriseBox>()) {
			res.transform.localPosition = Vector3.zero;
			return res;
		}

		AI ai = res.GetComponent<AI>();
		if (ai) {
			enemies[entityIndex] = ai.creature.dest as Enemy;
		}

		TurretWave wave = w as TurretWave;

		if (ai) {
			var angle = wave.Angle;
			var moveDir = randDir;

			// Spreads spawns evenly around the centre direction. With Angle 30, AddAngle 0 and
			// three spawns, indices 0, 1 and 2 get -30, 0 and 30 degrees; a single spawn gets
			// Angle itself.
			var addAngle = wave.AddAngle + angle * entityIndex - angle * (w.Spawns.Count - 1) * 0.5f;
			if (w.Spawns.Count == 1) {
				addAngle = (angle);
			}

			Vector3 target = transform.TransformDirection(Quaternion.Euler(0, addAngle, 0) * moveDir).normalized;
			Vector3 pos = target * wave.TargetRadius;
			res.transform.localPosition = pos;
		}

		return res;
	}

	public override Wave CreateWave() {
		return ScriptableObject.CreateInstance<TurretWave>();
	}
}
