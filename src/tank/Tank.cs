/*
 * Runs a supporting tank through one scripted sortie. It stays hidden until battle, registers with
 * the player, faces the board and drives in until within 1.7 times the x of the board's
 * transformed unit vector. For about ten seconds it then aims its turret at random live enemies
 * and fires along the turret's facing. Afterwards it reverses away and is destroyed four seconds
 * later; fatal hits go through a short Dead coroutine, and destruction unregisters it from the
 * player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tank : Destroyable {

    public AttackScript attack;
    public MovementScript move;
    public Transform Turrent;
    public EntityState State;

    public void Start() {
        StartCoroutine(Attack());
    }

    public IEnumerator Attack() {
        State = EntityState.Starting;
        Extender.DisableRenderers(gameObject);
        while (GameManager.State != GameState.Battle)
            yield return 0;

        Extender.EnableRenderers(gameObject);
        GameManager.Instance.Player.AddSupporter(this);
        transform.LookAt(Board.Current.transform.position);

        // For an unrotated board scaled by 3, this gives a stop distance of 5.1 units.
        Vector3 dist = Board.Current.transform.TransformVector(Vector3.one);
        float stopDist = dist.x * 1.7f;

        while (Vector3.Distance(transform.position, Board.Current.transform.position) > stopDist) {
            yield return StartCoroutine(move.Movement());
        }
        State = EntityState.Idle;
        float t = Time.time;
        while (Time.time - t < 10 && GameManager.State == GameState.Battle) {
            if (Chapter.Current != null && Chapter.Current.Enemies.Count > 0) {
                var target = Chapter.Current.Enemies[Random.Range(0, Chapter.Current.Enemies.Count)];
                if (target.HP > 0 && target && target.State != EntityState.Starting && target.State != EntityState.Dead) {
                    float s = 0;
                    while (s < 1 && target && target.HP > 0) {
                        while (!attack.canShoot && target && target.HP > 0) {
                            Vector3 look = target.transform.position;
                            look.y = Turrent.position.y;
                            Quaternion targetRot = Quaternion.LookRotation(look - Turrent.position);
                            Turrent.transform.rotation = Quaternion.Slerp(Turrent.transform.rotation, targetRot, s);
                            s += Time.deltaTime;
                            yield return 0;
                        }
                        // Fires along the turret's current facing, not straight at the target, so
                        // shots go wherever the slerp has turned it.
                        StartCoroutine(attack.Attack((Turrent.transform.forward)));
                    }
                } else yield return 0;
            }
            yield return 0;
        }
        Destroy(gameObject, 4f);
        yield return StartCoroutine(move.Movement(-transform.forward, false));
    }

    public IEnumerator Dead() {
        if (State == EntityState.Dying || State == EntityState.Dead) yield break;
        State = EntityState.Dying;

        // No animation plays here: the tank is removed 0.2 seconds after dying, and until then its
        // Dying state stops a second Dead from starting.
        yield return new WaitForSeconds(0.2f);
        State = EntityState.Dead;
        Destroy(gameObject);
    }

    /// <summary>
    /// Hits are ignored while Starting, and zero HP starts Dead instead of letting the base handler
    /// destroy the object.
    /// </summary>
    public override void OnHit(Weapon weapon, Collision collision, bool destroy = true) {
        if (State == EntityState.Starting) return;
        base.OnHit(weapon, collision, false);
        if (HP <= 0) StartCoroutine(Dead());
    }

    public void OnDestroy() {
        GameManager.Instance.Player.RemoveSupporter(this);
    }
}
