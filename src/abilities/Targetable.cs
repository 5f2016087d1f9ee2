/*
 * Wraps an object as an aim target: GetTarget prefers an attached Creature's center, and IsAlive
 * prefers an attached Destroyable's dead flag. GetTargetable returns the existing component, adds
 * one, or returns null.
 */
using UnityEngine;

public class Targetable : MonoBehaviour {
    public int             count;
    public Destroyable     dest;
    public Creature        creature;


    public void Awake() {
        dest = GetComponent<Destroyable>();
        creature = GetComponent<Creature>();
    }



    public Transform GetTarget() {
        if (creature) return creature.center;
        return transform;
    }

    public bool IsAlive() {
        if (dest) return !dest.dead;
        return this != null;
    }

    public static Targetable GetTargetable(GameObject obj, bool create = true) {
        if (obj) {
            Targetable target = obj.GetComponent<Targetable>();
            if (target) return target;
            if (create) return obj.AddComponent<Targetable>();
        }
        return null;
    }
}
