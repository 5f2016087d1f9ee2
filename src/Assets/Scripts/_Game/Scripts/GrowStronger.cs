/*
 * Strengthens a creature's weapons in timed steps. Start runs as a coroutine: it waits
 * nextLevelTime, then for each level raises every attack weapon's Damage and Speed to that level's
 * entry, waits again and moves up one level. It stops once level passes the end of both arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GrowStronger : MonoBehaviour {

    public float[] speedModifiers;
    public float[] damageModifiers;
    public float nextLevelTime = 3;


    public IEnumerator Start() {
        Creature creature = GetComponent<Creature>();

        int level = 0;
        yield return new WaitForSeconds(nextLevelTime);

        while (speedModifiers.Length > level || damageModifiers.Length > level) {
            foreach (var c in creature.attack) {
                // Stats are only raised, never lowered. An array shorter than the other simply
                // stops contributing once level reaches its length.
                if (damageModifiers.Length > level && c.weapon.Damage < damageModifiers[level]) {
                    c.weapon.Damage = damageModifiers[level];
                }
                if (speedModifiers.Length > level && c.weapon.Speed < speedModifiers[level]) {
                    c.weapon.Speed = speedModifiers[level];
                }
            }
            yield return new WaitForSeconds(nextLevelTime);
            level += 1;
        }
    }
}
