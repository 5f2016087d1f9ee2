/*
 * A cooldown-gated weapon that fires pooled projectiles. Callers call Shooting repeatedly while
 * firing and Stop when done. The first Shooting call raises OnShootingStart, and each call fires
 * through OnShoot only when CanShoot allows. Subclasses change the behavior by overriding the
 * virtual hooks.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A new version of Weapon
/// </summary>
public class KWeapon : MonoBehaviour
{
    public Transform origin;
    public Damager bullet;
    public float speed;
    public Side side;
    public float cooldown;
    public bool shooting;

    /// <summary>
    /// Starting at MinValue lets the very first call fire.
    /// </summary>
    float lastShot = float.MinValue;


    public void Shooting()
    {
        if (!shooting)
        {
            shooting = true;
            OnShootingStart();
        }
        if (CanShoot())
        {
            lastShot = Time.time;
            OnShoot();
        }
    }

    public void Stop()
    {
        shooting = false;
        // Runs even when not shooting.
        OnShootingEnd();
    }

    public virtual void OnShootingStart()
    {
    }

    public virtual void OnShootingEnd()
    {
    }

    public virtual bool CanShoot()
    {
        // The comparison is strict. With cooldown 0.5 and a last shot at 2.0, the next shot needs
        // a time above 2.5.
        return lastShot + cooldown < Time.time;
    }

    public virtual void OnShoot()
    {
        Shoot();
    }

    public void Shoot()
    {
        Shoot(origin.position, origin.forward);
    }

    public void Shoot(Vector3 direction)
    {
        Shoot(origin.position, direction);
    }

    public virtual void Shoot(Vector3 position, Vector3 direction)
    {
        var obj = PoolManager.Create(bullet) as Damager;
        obj.side = side;
        // Pooled bullets without a Rigidbody get one with gravity off, so the force below moves
        // them in a straight line.
        if (obj.GetComponent<Rigidbody>() == null)
        {
            obj.gameObject.AddComponent<Rigidbody>();
            obj.GetComponent<Rigidbody>().useGravity = false;
        }
        obj.transform.position = origin.position;
        obj.transform.LookAt(origin.position + (direction * 10));
        // Direction is not normalized, so the force scales with its length.
        obj.GetComponent<Rigidbody>().AddForce(direction * speed);
    }
}
