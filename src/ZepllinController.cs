/*
 * Hides the object until a battle has at least one enemy. It then places itself 400 units above
 * the first enemy, turned toward the board about the vertical axis only, and sweeps sideways. As a
 * weapon, its Create ignores the given position and direction and fires the assigned weapon along
 * -transform.up from its current spot.
 */
using UnityEngine;

public class ZepllinController : NormalWeapon {
    Vector3 Center;
    Vector3 dir;
    Vector3 start;

    public Destroyable    zepplin;
    public Weapon         weapon;

    public bool           spawned = false;
    private float         t = 0f;
   
    public void Awake() {
        Extender.DisableRenderers(gameObject);
    }

    public void Update() {
        if (!spawned) {
            if (GameManager.State == GameState.Battle) {
                if (Chapter.Current.Enemies.Count > 0) {
                    transform.position = Chapter.Current.Enemies[0].transform.position;
                    transform.position += Vector3.up * 400;
                    Center = transform.position;
                    transform.LookAt(Board.Current.transform.position);
                    Quaternion quadRot = transform.rotation;
                    quadRot.x = 0;
                    quadRot.z = 0;
                    transform.rotation = quadRot;
                    dir = transform.right;
                    start = transform.position;
                    spawned = true;
                    Extender.EnableRenderers(gameObject);
                }
            } else Extender.DisableRenderers(gameObject);
        } else {
            // Each leg lasts one second. The first runs from Center to 200 units along dir; later
            // legs swing 400 units between the two ends as dir flips.
            transform.position = Vector3.Lerp(start, Center + dir*200, t);
            t += Time.deltaTime / 1;
            if (t >= 1) {
                dir = -dir;
                t = 0;
                start = transform.position;
                transform.Rotate(0, 180, 0);
            }
        }
    }

    public override GameObject Create(Vector3 position, Vector3 dir) {
        return weapon.Create(transform.position, -transform.up);
    }
}
