/*
 * A pickup that, on collection, plays its sound, spawns its particle and creates its Ability
 * weapon at the origin with no direction before removing itself.
 */
using UnityEngine;

public class Special : Pickable
{
    public GameObject CollectParticle;

    public Weapon Ability;
    public AudioClip CollectSound;

    public override void Collect()
    {
        base.Collect();

        if (CollectSound != null)
        {
            GameManager.Instance.EffectsSource.clip = CollectSound;
            GameManager.Instance.EffectsSource.Play();
        }

        if (CollectParticle != null)
        {
            Instantiate(CollectParticle, transform.position, Quaternion.identity);
        }

        Ability.Create(Vector3.zero, Vector3.zero);

        Destroy(gameObject);
    }
}
