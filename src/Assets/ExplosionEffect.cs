/*
 * Replaces a creature's normal death with an explosion when the killing weapon is a Granade,
 * carries an AreaOfDamage, or Always is set. Start registers DeathHandle with the creature. On a
 * match, DeathHandle recycles the creature, spawns Effect and the BodyParts pieces, and returns
 * true; otherwise it returns false and does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Creature))]
public partial class ExplosionEffect : MonoBehaviour {
    public BodyPartsExplosion BodyParts;
    public bool Always = false;
    Creature creature;
    // --------------------------------------------------------------------
    public void Start() {
        creature = gameObject.GetComponent<Creature>();
        if (creature != null) {
            creature.AddDeathHandle(DeathHandle, 0);
        }
    }
    // --------------------------------------------------------------------
    public bool DeathHandle(Weapon w, Collision c) {
        if (w is Granade || Always || w.GetComponent<AreaOfDamage>()) {
            PoolManager.Recycle(gameObject, true);
            creature.dest.DieParticle = null;
            if (Effect) {
                Instantiate(Effect, creature.center.position, Quaternion.LookRotation(Vector3.up));
            }
            if (BodyParts) {
                // While a PartyTime effect exists, no pieces spawn, but the death still counts as
                // handled.
                if (GameEffect.Exists<PartyTime>()) {
                    return true;
                }
                var exp = Instantiate(BodyParts, transform.position, transform.rotation);
                // Parenting to the creature and setting localScale to one gives the pieces the
                // creature's scale. Reassigning the parent to the stage keeps that world scale
                // while detaching the pieces from the recycled creature.
                exp.transform.parent = transform;
                exp.transform.localScale = Vector3.one;
                exp.transform.parent = Stage.Current.transform;
                exp.Init();
            }
            return true;
        }
        return false;
    }
}
