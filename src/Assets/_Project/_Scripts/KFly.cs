/*
 * Flying creature that damages the player on contact, at most once per cooldown, and dies through
 * its own Dead coroutine.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Custom creatures controller, it requires specific animations.
/// </summary>
public class KFly : Creature
{
    public float Damage;
    private float lastHitTime;
    private float damageCooldown = 1f;

    public void Start()
    {
        base.Start();
        // Starting one cooldown in the past lets the first contact hit at once.
        lastHitTime = -damageCooldown; // allow immediate attack first time
        dest.CollisionEvent += (cr, cs) =>
        {
            if (cr.GetComponent<Collider>() == Player.Instance.GetComponent<Collider>())
            {
                if (Time.time > lastHitTime + damageCooldown)
                {
                    lastHitTime = Time.time;
                    Player.Instance.TakeDamage(attack[0].weapon, Damage, null);
                }
            }
        };
    }

    /// <summary>
    /// fly dead
    /// </summary>
    public override bool DefaultDeathHandle(Weapon w, Collision c)
    {
        // Returning true reports the death as handled after starting Dead.
        StartCoroutine(Dead(0));
        return true;
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool dirty = false;
        dirty |= base.OnSerialize(writer, forceAll);

        return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
        base.OnDeserialize(reader, initialState);
    }
}
