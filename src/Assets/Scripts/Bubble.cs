/*
 * When the bubble breaks, unless destroyPickable is set, its pickable gets FakeGravity, moves to
 * the bubble's parent so it outlives the bubble, and is picked before the normal Breakable death.
 */
using UnityEngine;

public class Bubble : Breakable {
    public Pickable pickable;
    public bool destroyPickable;

    public override void OnDeath() {
        if (!destroyPickable)
        {
            var fake = pickable.gameObject.AddComponent<FakeGravity>();
            pickable.transform.parent = transform.parent;
            pickable.Pick();
        }
        base.OnDeath();
      
    }

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true) {
        base.OnHit(weapon, collision, destroy);
    }
}
