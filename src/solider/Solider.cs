/*
 * Drives a supporting soldier through one scripted run. Hidden until the battle starts, it
 * registers with the player and runs toward the board until within a distance set by the board's
 * scale. It then fires for about ten seconds at randomly chosen live enemies, and finally turns
 * round and leaves, destroyed six seconds after firing ends. Hits are ignored while starting,
 * fatal damage switches to Dead, which stops Attack, and destruction unregisters it from the
 * player.
 */
using System.Collections;
using UnityEngine;

public class Solider : Destroyable {
    public Animator animator;
    public AttackScript attack;
    public MovementScript move;
    public Transform Turrent;
    public EntityState State;

    public void Start() {
        // Started by name because Dead stops it with StopCoroutine("Attack"), which only matches
        // coroutines started by that string.
        StartCoroutine("Attack");
    }

    public IEnumerator Attack() {
        State = EntityState.Starting;
        Extender.DisableRenderers(gameObject);
        while (GameManager.State != GameState.Battle)
            yield return 0;

        GameManager.Instance.Player.AddSupporter(this);
        Extender.EnableRenderers(gameObject);

        animator.SetBool("Run", true);

        // For an unrotated board scaled by 2, TransformVector(1,1,1) is (2,2,2), so the soldier
        // stops 3.8 units from the board's centre.
        Vector3 dist = Board.Current.transform.TransformVector(Vector3.one);
        float stopDist = dist.x * 1.9f;

        while (Vector3.Distance(transform.position, Board.Current.transform.position) > stopDist) {
            yield return StartCoroutine(move.Movement());
        }
        animator.SetBool("Run", false);
        animator.SetBool("LayFire", true);
        yield return new WaitForSeconds(2);
        float t = Time.time;
        State = EntityState.Idle;
        // A random wait of up to half a second staggers soldiers that arrive together.
        yield return new WaitForSeconds(Random.value * 0.5f);
        while (Time.time - t < 10 && GameManager.State == GameState.Battle) {
            if (Chapter.Current != null && Chapter.Current.Enemies.Count > 0) {
                var target = Chapter.Current.Enemies[Random.Range(0, Chapter.Current.Enemies.Count)];
                if (target && target.HP > 0 && target.State != EntityState.Starting && target.State != EntityState.Dead) {
                    float s = 0;
                    while (!attack.canShoot && target && target.HP > 0) {
                        Vector3 look = target.transform.position;
                        look.y = Turrent.position.y;
                        Quaternion targetRot = Quaternion.LookRotation(look - Turrent.position);
                        // s grows by the frame time each frame, so the slerp fraction rises and
                        // the turret closes on the target faster the longer canShoot stays false.
                        Turrent.transform.rotation = Quaternion.Slerp(Turrent.transform.rotation, targetRot, s);
                        s += Time.deltaTime;
                        yield return 0;
                    }
                    if (target) StartCoroutine(attack.Attack(((target.transform.position - attack.origin.position).normalized + Vector3.up * 0.1f)));
                } else yield return 0;
            }
            yield return 0;
        }
        Destroy(gameObject, 6);
        animator.SetBool("LayFire", false);
        yield return new WaitForSeconds(2);
        animator.SetBool("Run", true);
        transform.Rotate(0, 180, 0);
        yield return StartCoroutine(move.Movement(transform.forward, false));
    }

    public IEnumerator Dead() {
        if (State == EntityState.Dying || State == EntityState.Dead) yield break;
        State = EntityState.Dying;
        StopCoroutine("Attack");
        animator.SetBool("Dead", true);
        yield return new WaitForSeconds(2f);
        State = EntityState.Dead;
        Destroy(gameObject);
    }

    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true) {
        if (State == EntityState.Starting) return;
        // Passes false for destroy and handles zero HP here through Dead, which plays the death
        // animation and destroys the object two seconds later.
        base.OnHit(weapon, collision, false);
        if (HP <= 0) StartCoroutine(Dead());
    }
    public void OnDestory() {
        GameManager.Instance.Player.RemoveSupporter(this);
    }

    void OnDestroy() {
        OnDestory();
    }


}
