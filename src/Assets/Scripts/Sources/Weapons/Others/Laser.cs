/*
 * Grows a particle renderer's length scale over time seconds until it spans the distance to Target
 * in particle start sizes; for example, distance 10 and start size 2 give 5. Once t is clamped to
 * exactly 1, neither branch runs, so the length then stays fixed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Laser : MonoBehaviour
{
	public ParticleSystem particleSystem;
	public ParticleSystemRenderer particleRenderer;

	public Transform Target;

	public void Awake()
    {
		t = 0f;
	}

	public float time;
	public float t;

	private void Update ()
	{
		if (t < 1)
		{
            float dist = Vector3.Distance(transform.position, Target.transform.position);
            float spriteSize = dist / particleSystem.startSize;

            particleRenderer.lengthScale = t * spriteSize;
			t += Time.deltaTime / time;
		}

        if (t > 1)
        {
            float dist = Vector3.Distance(transform.position, Target.transform.position);
            float spriteSize = dist / particleSystem.startSize;

            particleRenderer.lengthScale = spriteSize;
            t = 1f;
        }
    }
}
