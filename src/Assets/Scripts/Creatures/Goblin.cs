/*
 * Goblin enemy that shows hit feedback, switches between sitting and standing through the
 * animator, and may drop a barrel group when it dies. Each hit that arrives while HP is positive
 * records a point behind the weapon, and Dead later uses that point as the origin of the barrels'
 * explosion force. The static counter caps released barrels at three across all goblins, and a
 * restart handler resets that counter.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class Goblin : Creature {
    public GameObject Barrels;
    Vector3 lastHitPosition;
    public Renderer GoblinRenderer;
    public AudioClip LaserSound;

    public static int barrelsCount;
    public static bool barrelsCountReseter = true;
    public override void Start() {
        base.Start();
        // The handler runs only while HP is above zero. It stores a point 50 units back along the
        // weapon's forward axis for Dead to use.
        dest.HitEvent += delegate (Weapon w, Collision c) {
            if (dest.HP > 0) {
                lastHitPosition = w.transform.position - w.transform.forward * 50;
                StartCoroutine(Hit(w.transform.position, w.Damage));
            }
        };
        // The flag lets one goblin register the restart handler. The handler zeroes the counter
        // and sets the flag again, so the next goblin to start after a restart registers it again.
        if (barrelsCountReseter) {
            barrelsCountReseter = false;
            GameManager.OnGameRestart += () => {
                barrelsCountReseter = true;
                barrelsCount = 0;
            };
        }
    }

    /// <summary>
    /// Passes the base wake-up, with 0.5 s added to its time and 0.2 s to its collider time, to
    /// ai.Parallel together with turning toward the current stage.
    /// </summary>
    public override IEnumerator WakeUp(float time, float colliderTime = 0) { return ai.Parallel(base.WakeUp(time+0.5f, colliderTime+0.2f), RotateTo(Stage.Current.transform)); }

    public override IEnumerator Stand(){
        // Returns at once when the animator already stands, so no parameter is set again.
        if (animator.GetInteger("Sit") == 0)
            yield break;
        animator.SetInteger("Sit", 0);
        yield return new WaitForSeconds(0);
    }

    public override IEnumerator Hit(Vector3 position, float damage, int type = 1) {
        yield return 0;
        dest.ShowHitPoints(damage, position);
        if (!dest.dead) StartCoroutine(FlashHit(0.1f, 0f, 0.2f));
        if (hitAnimations > 0) {
            // An out-of-range type falls back to 1. For example, with hitAnimations 2, type 3
            // plays animation 1.
            if (type > hitAnimations)
                type = 1;
            // The "Hit" value is held for one frame and then cleared, so it works as a one-shot
            // trigger.
            animator.SetInteger("Hit", type);
            yield return 0;
            animator.SetInteger("Hit", 0);
        }
    }

    public override IEnumerator Sit(){
        if (animator.GetInteger("Sit") == 1)
            yield break;
        animator.SetInteger("Sit", 1);
        yield return new WaitForSeconds(0);
    }

    public override IEnumerator Dead(float time){
        // A fourth goblin death releases no barrels. The barrels move under the stage first, so
        // Destroy(gameObject) below does not remove them.
        if (Barrels && barrelsCount < 3) {
            barrelsCount++;
            Barrels.transform.parent = Stage.Current.transform;
            Barrels.SetActive(true);
            var rigidbodies = Barrels.GetComponentsInChildren<Rigidbody>();
            foreach (var r in rigidbodies) {
                r.AddForce(0f, -3.90625f, 0f);
                r.AddExplosionForce(39.0625f, lastHitPosition, 0.78125f);
            }
        }
        Destroy(gameObject);
        yield return 0;
    }

    private void UNetVersion() {
    }
    public override bool OnSerialize(NetworkWriter writer, bool forceAll) {
        bool flag = false;bool result = base.OnSerialize(writer, forceAll);
        return flag || result;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState) {
        base.OnDeserialize(reader, initialState);
    }
}
