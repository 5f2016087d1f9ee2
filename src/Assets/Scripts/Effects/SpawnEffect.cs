/*
 * Spawns the Effect prefab when the object appears. Without a Creature it spawns immediately in
 * Awake. With one, Spawn waits for the creature's OnWakeUp event instead. IsBoard places the
 * effect at the stage origin and leaves it under the stage; otherwise it sits at this object and
 * ends up as its child.
 */
using UnityEngine;


public partial class SpawnEffect : MonoBehaviour {
    public bool IsBoard;
    public float Scaler = 1;

    private Creature creature;


    public void Awake() {
        creature = gameObject.GetComponent<Creature>();
        if (creature == null) {
            float time = 0f;
            // Spawn needs a ref argument to match OnWakeUp; this local only satisfies it.
            Spawn(ref time);
        }
        else {
            creature.OnWakeUp += Spawn;
        }
    }

    public void Spawn(ref float colliderTime) {
        GameObject go;
        if (IsBoard) {
            go = (GameObject) Instantiate(Effect, Stage.Current.transform.position, Quaternion.identity);
        }
        else {
            go = (GameObject) Instantiate(Effect, transform.position, Quaternion.identity);
        }
        go.transform.parent = Stage.Current.transform;
        // Scale is set while the effect is under the stage, so it is relative to the stage's
        // scale. Reparenting afterwards keeps the world size, because Transform.parent preserves
        // world transforms.
        go.transform.localScale = Effect.transform.localScale*Scaler;
        if (!IsBoard) {
            go.transform.parent = transform;
        }
    }
}
