/*
 * A pickup that, when collected, creates MagicPrefab at its own position with no direction, then
 * removes itself.
 */
using UnityEngine;

public class MagicSpawn : Pickable
{

    public Weapon MagicPrefab;

    public override void Collect()
    {
        base.Collect();

        MagicPrefab.Create(transform.position, Vector3.zero);

        Destroy(this.gameObject);
    }

}
