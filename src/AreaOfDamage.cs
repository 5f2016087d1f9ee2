using UnityEngine;

// Area damage carried by a shot (grenade-like shots, artillery bombs, a thrown AirFighter). When the
// shot's Weapon hits, after the hit is resolved (a Shield that catches the shot turns shouldExplode
// off), every Destroyable or Hittable of another side within Radius of the impact takes Damage, as
// Granade does, and the rigidbody of each gets an explosion push of `force`.
public class AreaOfDamage : MonoBehaviour
{
    public float Damage;
    public float Radius = 1f;
    public float force;
    public bool shouldExplode = true;

    Weapon weapon;
    bool hit;

    public void Start()
    {
        weapon = GetComponent<Weapon>();
        if (weapon && weapon.hitHandler != null)
        {
            weapon.hitHandler.AddHandle(OnWeaponHit, -10);
        }
    }

    bool OnWeaponHit(Destroyable dest, Collision collision)
    {
        hit = enabled;
        return false;
    }

    public void LateUpdate()
    {
        if (hit)
        {
            Explode();
        }
    }

    public void OnDisable()
    {
        if (hit)
        {
            Explode();
        }
    }

    void Explode()
    {
        hit = false;
        if (!shouldExplode)
        {
            return;
        }
        shouldExplode = false;
        Vector3 center = transform.position;
        Side side = weapon ? weapon.Side : Side.Good;
        if (Stage.Current)
        {
            foreach (Destroyable dest in Stage.Current.GetComponentsInChildren<Destroyable>())
            {
                Hurt(dest, center, side);
            }
            foreach (Hittable hittable in Stage.Current.GetComponentsInChildren<Hittable>())
            {
                if (hittable.side != side && !hittable.dead && Vector3.Distance(hittable.transform.position, center) <= Radius)
                {
                    hittable.Hit(this, Damage, null, true);
                    Push(hittable.GetComponent<Rigidbody>(), center);
                }
            }
        }
        if (Player.Instance)
        {
            Hurt(Player.Instance, center, side);
        }
    }

    void Hurt(Destroyable dest, Vector3 center, Side side)
    {
        if (!dest || dest.dead || !dest.enabled || dest.side == side || dest.gameObject == gameObject)
        {
            return;
        }
        Enemy enemy = dest as Enemy;
        Vector3 at = enemy && enemy.creature ? enemy.creature.center.position : dest.transform.position;
        if (Vector3.Distance(at, center) > Radius)
        {
            return;
        }
        dest.TakeDamage(weapon, Damage, null, false);
        Push(dest.GetComponent<Rigidbody>(), center);
    }

    void Push(Rigidbody body, Vector3 center)
    {
        if (body && force > 0f)
        {
            body.AddExplosionForce(force, center, Radius);
        }
    }
}
