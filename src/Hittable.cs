/*
 * Keeps hit points for an object and turns incoming damage into a death and hit notification. The
 * HP, FullHP and Dead setters throw, so these values change only through Hit or the public fields.
 * Awake routes both events to the virtual OnHit and OnDeath handlers for subclasses to override.
 * OnDestroy swaps them for no-op lambdas so later calls never hit a null delegate.
 */
using System;
using PathologicalGames;
using UnityEngine;


public class Hittable : MonoBehaviour, Life
{
    public delegate void HitEvent(MonoBehaviour source, float damage, Collision collision);

    public event HitEvent OnHitEvent;
    public event HitEvent OnDeathEvent;
    public float fullHP;
    public float hp;
    public bool dead;
    public Side side;

    public PESR hitPesr;
    public PESR deathPesr;

    public float HP
    {
        get { return hp; }
        set { throw new Exception("Cannot modify hp directly"); }
    }

    public float FullHP
    {
        get { return fullHP; }
        set { throw new Exception("Cannot modify full hp directly"); }
    }

    public bool Dead
    {
        get { return dead; }
        set { throw new Exception("Cannot modify dead directly"); }
    }

    public Side Side
    {
        get { return side; }
        set { side = value; }
    }

    public void Awake()
    {
        // Plain assignment replaces any subscribers added before Awake.
        OnHitEvent = OnHit;
        OnDeathEvent = OnDeath;
    }

    public void OnDestroy()
    {
        OnHitEvent = (a, b, c) => { };
        OnDeathEvent = (a, b, c) => { };
    }

    public virtual void OnHit(MonoBehaviour source, float damage, Collision collision)
    {
    }

    public virtual void OnDeath(MonoBehaviour source, float damage, Collision collision)
    {
    }

    public void PlayPESR(Vector3 position, bool deathPESR)
    {
        if (deathPESR)
            deathPesr.Play(position);
        else
            hitPesr.Play(position);
    }

    public void Hit(MonoBehaviour source, float damage, Collision collision = null, bool playPESR = true)
    {
        // This uses Unity's overloaded check, so a destroyed object takes no damage.
        if (!gameObject)
            return;
        if (!dead)
        {
            hp -= damage;
            // Death fires only on the call that first takes hp to 0 or below. Example: hp 10 and
            // damage 15 leave hp at -5, fire the death effect and event, and then fire the hit
            // effect and event.
            if (hp <= 0 && !dead)
            {
                dead = true;
                if (playPESR)
                {
                    // The effect position is the first contact point when there is a collision,
                    // and the source's position otherwise.
                    if (collision != null)
                        PlayPESR(collision.contacts[0].point, true);
                    else
                        PlayPESR(source.transform.position, true);
                }

                OnDeathEvent(source, damage, collision);
            }
        }


        // This runs even when the object is already dead, so dead objects keep receiving hit
        // effects and hit events.
        if (playPESR)
        {
            if (collision != null)
                PlayPESR(collision.contacts[0].point, false);
            else
                PlayPESR(source.transform.position, false);
        }

        OnHitEvent(source, damage, collision);
    }
}
