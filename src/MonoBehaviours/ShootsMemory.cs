/*
 * Keeps a static per-side registry of live weapons: a weapon is added in Awake and removed in
 * OnDestroy, keyed by its Side at each moment.
 */
using System.Collections.Generic;

using UnityEngine;

public class ShootsMemory : MonoBehaviour
{
    /// <summary>
    /// Only the Bad, Good and Neutral keys exist, so a weapon on any other side would throw on
    /// lookup.
    /// </summary>
    public static Dictionary<Side, HashSet<Weapon>> Shoots = new Dictionary<Side, HashSet<Weapon>>
    {
        { Side.Bad, new HashSet<Weapon>() },
        { Side.Good, new HashSet<Weapon>()},
        { Side.Neutral, new HashSet<Weapon>()}
    };

    public void Awake()
    {
        var w = GetComponent<Weapon>();
        if (w)
            Shoots[w.Side].Add(w);
    }

    public void OnDestroy()
    {
        var w = GetComponent<Weapon>();
        if (w)
            Shoots[w.Side].Remove(w);
    }
}
