/*
 * On destruction, calls Clear on the creature's death handler and swaps the destroyable's death
 * and collision events for empty delegates, which drops every earlier subscriber.
 */
using UnityEngine;

public class PoolClearer : MonoBehaviour
{
    private Creature creature;

    private Destroyable dest;

    public void Awake()
    {
        dest = GetComponent<Destroyable>();
        creature = GetComponent<Creature>();
    }

    public void OnDestroy()
    {
        if (creature)
        {
            creature.deathHandler.Clear();
        }

        if (dest)
        {
            dest.DeathEvent = dest.DeathEvent = (_, __) => {};
            dest.CollisionEvent = (_, __) => {};
        }
    }
}
