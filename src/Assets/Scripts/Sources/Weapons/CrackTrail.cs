/*
 * Watches the _Mask float on this object's material, and whenever it changes, emits two particles
 * along a curve. One is at the mask height and one is 0.05 higher, each shifted sideways by
 * path.Evaluate.
 */
using UnityEngine;

public partial class CrackTrail : MonoBehaviour
{
    public ParticleSystem particle;
    public AnimationCurve path;

    private float lastMask;

    public void Awake()
    {
        lastMask = -1;
    }

    public void Update()
    {
        float mask = gameObject.GetComponent<Renderer>().material.GetFloat("_Mask");
        if (lastMask != mask)
        {
            lastMask = mask;
            particle.transform.localPosition = startPosition + Vector3.up * mask + Vector3.left * path.Evaluate(mask);
            particle.Emit(1);

            particle.transform.localPosition = startPosition + Vector3.up * (mask + 0.05f) + Vector3.left * path.Evaluate(mask + 0.05f);
            particle.Emit(1);
        }
    }
}
