/*
 * A pickup that explodes when picked: it damages every enabled Destroyable under the current stage
 * within MaxDistance, spawns its particle with sounds, and removes itself.
 */
using UnityEngine;

public class Explosive : Pickable
{
    public GameObject Particle;

    public AudioClip[] ParticleSounds;
    public float Damage = 100, MaxDistance = 300;

    public override void OnPickStart()
    {
        DamageObject(GameManager.Instance.CurrentStage.gameObject);

        if (Particle != null)
        {
            Instantiate(Particle, transform.position, Quaternion.identity);


            // Sounds play only when a particle is set.
            foreach (var item in ParticleSounds)
            {
                Extender.Play(item, 0.8f, 0f, 1f);
            }
        }

        Destroy(gameObject);
    }

    public void DamageObject(GameObject parent)
    {
        // The explosive is moved onto each target for its damage call and put back here on every
        // path, so distances are measured from its real spot.
        Vector3 prevPos = transform.position;

        Destroyable[] destroyables = parent.GetComponentsInChildren<Destroyable>();

        foreach (Destroyable breakable in destroyables)
        {
            if (breakable && breakable.gameObject != gameObject && breakable.enabled)
            {
                float distance = Vector3.Distance(breakable.transform.position, transform.position);

                if (distance <= MaxDistance)
                {
                    if (breakable.GetComponent<Collider>() != null)
                    {
                        // Placed half the collider's height above the target's pivot.
                        transform.position = breakable.transform.position + Vector3.up * (breakable.GetComponent<Collider>().bounds.size.y / 2);
                    }
                    else
                    {
                        transform.position = breakable.transform.position;
                    }

                    Bubble b = breakable as Bubble;

                    if (b != null)
                    {
                        // Bubbles holding another explosive are skipped, not damaged; other
                        // bubbles are flagged to destroy their pickable as they break.
                        if (b.pickable is Explosive)
                        {
                            transform.position = prevPos;
                            continue;
                        }

                        b.destroyPickable = true;
                    }

                    breakable.TakeDamage(null, Damage, null, true);
                    transform.position = prevPos;
                }
            }
        }
    }
}
