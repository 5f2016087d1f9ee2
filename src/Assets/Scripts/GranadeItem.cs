/*
 * A grenade pickup that, on collection, reports the pick, plays its sound through the shared
 * effects source, spawns its particle and removes the item.
 */
using UnityEngine;

public class GranadeItem : Pickable
{
    public GameObject CollectParticle;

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

        Destroy(this.gameObject);
    }
}
