/*
 * Sets off a chain detonation that ends the level. Each point registers in the static Points list
 * in Start and hooks Explode to the death event of its child Destroyable. Explode spawns the
 * Particle effect at each point still registered and destroys this point's Destroyable. It then
 * kills the player after a short delay, kills the supporters, and hits every living enemy with a
 * temporary Good-side weapon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class ExplosivePoint : MonoBehaviour
{
    public static List<ExplosivePoint> Points = new List<ExplosivePoint>();
    public float Radius;


    /// <summary>
    /// True from Start until the point unregisters; it guards against Explode running twice.
    /// </summary>
    private bool inList;

    public void Awake()
    {
        gameObject.GetComponentInChildren<Destroyable>().DeathEvent += (w, c) => Explode();

    }

    public void Start()
    {
        Points.Add(this);
        inList = true;
    }

    /// <summary>
    /// Switches off the Destroyable and unregisters, so a later Explode call returns at once.
    /// </summary>
    public void Disable()
    {
        GetComponentInChildren<Destroyable>().enabled = false;
        OnDestroy();
    }

    public void OnDestroy()
    {
        if (inList) Points.Remove(this);
        inList = false;
    }

    public void Explode()
    {
        // The self-damage below can raise the death event again, and this guard stops that
        // re-entry.
        if (!inList) return;
        // Unregistering first means particles spawn only at the other points.
        OnDestroy();
        foreach (var point in Points) Instantiate(Particle, point.transform.position, Particle.transform.localRotation);
        GetComponentInChildren<Destroyable>().TakeDamage(null, 10000, null, false);

        var wep = new GameObject().AddComponent<Weapon>();
        wep.transform.parent = transform;
        wep.transform.localPosition = Vector3.zero;

        wep.Side = Side.Good;

        Player.Instance.GodMode = false;
        // God mode is cleared above so that this delayed hit can kill the player.
        Extender.DelayAction(this, 0.5f, () =>
        {
            GameManager.Instance.Player.TakeDamage(null, 10000, null, false);
        });
        foreach (var supporter in Player.Instance.Supporters)
        {
            if (supporter && !supporter.dead)
                supporter.TakeDamage(null, 10000, null, false);
        }

        foreach (var enemy in Chapter.Current.Enemies)
        {
            if (enemy && !enemy.dead)
            {
                // Aims the weapon at each enemy before it deals damage, so the hit comes from this
                // point's direction.
                wep.transform.LookAt(enemy.creature.center.position);
                enemy.TakeDamage(wep, 10000, null, false);
            }
        }
    }
}
